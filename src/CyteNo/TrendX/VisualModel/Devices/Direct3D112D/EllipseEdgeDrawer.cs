using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 楕円と楕円弧を描画する描画クラスを表します。
	/// </summary>
	internal interface EllipseEdgeDrawer
	{
		/// <summary>楕円弧をペンで描画します。</summary>
		void Draw(ElementPenDirect3D112D pen, EllipticalArc2D ellipticalArc);

		/// <summary>楕円弧の形を描画し、始点と終点の間の分割点を頂点の列へ加えます。</summary>
		/// <param name="ellipticalArc">楕円弧。</param>
		/// <param name="vertices">分割点を加える頂点の列。</param>
		void Draw(EllipticalArc2D ellipticalArc, ICollection<Vector2> vertices);

		/// <summary>楕円をブラシで塗り、ペンで縁取ります。</summary>
		void Draw(ElementBrushAndPenDirect3D112D brushAndPen, Ellipse2D ellipse);
	}
}
