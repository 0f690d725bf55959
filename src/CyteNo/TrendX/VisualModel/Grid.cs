using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ビューのグリッドを表します。グリッドは領域の並びで、後の領域が前の領域より優先されます。
	/// </summary>
	public class Grid
	{
		readonly ObservableValueList<GridArea> areas = new ObservableValueList<GridArea>();

		/// <summary>グリッドを表示するかどうかを取得または設定します。</summary>
		public bool IsActive { get; set; }

		/// <summary>グリッドの領域を取得します。</summary>
		public ObservableValueList<GridArea> Areas
		{
			get { return this.areas; }
		}

		/// <summary>指定された点（断面座標系）を含む領域のうち、最も優先される有効な領域を取得します。</summary>
		/// <param name="point">調べる点。</param>
		/// <returns>点を含む領域。ない場合は <see langword="null"/>。</returns>
		public GridArea GetAreaFromPoint(Vector2 point)
		{
			for (var i = this.areas.Count - 1; i >= 0; i--)
			{
				var area = this.areas[i];
				if (area.IsActive && area.Contains(point))
					return area;
			}
			return null;
		}

		/// <summary>グリッドとその領域の複製を作成します。</summary>
		public Grid Clone()
		{
			var grid = new Grid { IsActive = this.IsActive };
			foreach (var area in this.areas)
				grid.areas.Add(area.Clone());
			return grid;
		}
	}
}
