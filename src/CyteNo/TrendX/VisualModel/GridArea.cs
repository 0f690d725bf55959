using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// グリッドの 1 つの領域（原点、向き、範囲と目盛り）を表します。
	/// </summary>
	public class GridArea
	{
		readonly List<GridGraduation> graduations = new List<GridGraduation>();

		/// <summary>断面全体を覆う、原点 (0, 0)・角度 0 の領域を初期化します。</summary>
		public GridArea()
		{
			this.IsActive = true;
		}

		/// <summary>領域が有効かどうかを取得または設定します。</summary>
		public bool IsActive { get; set; }

		/// <summary>領域の範囲（断面座標系）を取得または設定します。空の多角形は断面全体を表します。</summary>
		public Polygon2D Area { get; set; }

		/// <summary>領域の原点（断面座標系）を取得または設定します。</summary>
		public Vector2 Origin { get; set; }

		/// <summary>領域の座標系の角度（ラジアン）を取得または設定します。</summary>
		public double Angle { get; set; }

		/// <summary>領域の目盛りを取得します。</summary>
		public IList<GridGraduation> Graduations
		{
			get { return this.graduations; }
		}

		/// <summary>指定された点（断面座標系）が領域に含まれるかどうかを調べます。</summary>
		/// <param name="point">調べる点。</param>
		public bool Contains(Vector2 point)
		{
			return this.Area.IsEmpty || this.Area.Contains(point);
		}

		/// <summary>領域の複製を作成します。</summary>
		public GridArea Clone()
		{
			var area = new GridArea
			{
				IsActive = this.IsActive,
				Area = this.Area.IsEmpty ? this.Area : this.Area.Clone(),
				Origin = this.Origin,
				Angle = this.Angle,
			};
			area.graduations.AddRange(this.graduations.Select(graduation => graduation.Clone()));
			return area;
		}
	}
}
