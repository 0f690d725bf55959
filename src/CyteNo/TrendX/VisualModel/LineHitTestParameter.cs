namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 線分に交わる要素を調べる条件です。
	/// </summary>
	public class LineHitTestParameter : HitTestParameter
	{
		/// <summary>線分のない条件を初期化します。</summary>
		public LineHitTestParameter()
		{
		}

		/// <summary>線分を指定して初期化します。</summary>
		public LineHitTestParameter(Line2D line)
		{
			this.Line = line;
		}

		/// <summary>線分を取得または設定します。</summary>
		public Line2D Line { get; set; }

		public override Vector2[] GetPoints2D()
		{
			return new Vector2[] { this.Line.Start, this.Line.End };
		}
	}
}
