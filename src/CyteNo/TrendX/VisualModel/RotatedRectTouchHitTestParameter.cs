namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 回転した矩形に触れる (交わるか内側にある) 要素を調べる条件です。
	/// </summary>
	public class RotatedRectTouchHitTestParameter : HitTestParameter
	{
		/// <summary>矩形のない条件を初期化します。</summary>
		public RotatedRectTouchHitTestParameter()
		{
		}

		/// <summary>回転した矩形を指定して初期化します。</summary>
		public RotatedRectTouchHitTestParameter(RotatedRect2D rotatedRect)
		{
			this.RotatedRect = rotatedRect;
		}

		/// <summary>回転した矩形を取得または設定します。</summary>
		public RotatedRect2D RotatedRect { get; set; }

		public override Vector2[] GetPoints2D()
		{
			return this.RotatedRect.Points;
		}
	}
}
