using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// グリッド領域の目盛り（一定の間隔の線または点）を表します。
	/// </summary>
	public class GridGraduation
	{
		/// <summary>間隔を指定して、線の目盛りを初期化します。</summary>
		/// <param name="interval">目盛りの間隔（グリッド領域の座標系）。</param>
		public GridGraduation(Vector2 interval)
		{
			this.Interval = interval;
			this.Color = Colors.LightGray;
		}

		/// <summary>目盛りの描き方を取得または設定します。</summary>
		public GridGraduationType Type { get; set; }

		/// <summary>目盛りの色を取得または設定します。</summary>
		public Color Color { get; set; }

		/// <summary>領域の原点からの目盛りのずれを取得または設定します。</summary>
		public Vector2 Offset { get; set; }

		/// <summary>目盛りの間隔を取得または設定します。</summary>
		public Vector2 Interval { get; set; }

		/// <summary>目盛りを原点を通る 1 組の軸だけとして（間隔を繰り返さずに）描くかどうかを取得または設定します。</summary>
		public bool IsInfinity { get; set; }

		/// <summary>目盛りの複製を作成します。</summary>
		public GridGraduation Clone()
		{
			return (GridGraduation)this.MemberwiseClone();
		}
	}
}
