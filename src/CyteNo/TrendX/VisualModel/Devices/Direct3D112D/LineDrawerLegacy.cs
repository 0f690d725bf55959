using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// ジオメトリ シェーダーのない機能レベル 9.x で、線分を線リストとして描画する描画クラスです。
	/// </summary>
	internal sealed class LineDrawerLegacy : PolylineDrawerLegacy, IGeometryDrawer
	{
		/// <summary>描画クラスの集合を指定して初期化します。</summary>
		public LineDrawerLegacy(GeometryDrawers drawers)
			: base(drawers)
		{
		}

		void IGeometryDrawer.Draw(ElementPenDirect3D112D pen, Line2D line)
		{
			this.DrawSegments(pen, new[] { line }, false);
		}

		void IGeometryDrawer.Draw(ElementPenDirect3D112D pen, Line2D[] lines, bool loops)
		{
			if (lines.Length == 0)
				return;

			this.DrawSegments(pen, lines, loops);
		}
	}
}
