using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 円と円弧を描画する描画クラスを表します。
	/// </summary>
	internal interface CircleEdgeDrawer
	{
		/// <summary>円弧をペンで描画します。</summary>
		void Draw(ElementPenDirect3D112D pen, Arc2D arc);

		/// <summary>円弧の形を描画し、始点と終点の間の分割点を頂点の列へ加えます。</summary>
		/// <param name="arc">円弧。</param>
		/// <param name="vertices">分割点を加える頂点の列。</param>
		void Draw(Arc2D arc, ICollection<Vector2> vertices);

		/// <summary>円をブラシで塗り、ペンで縁取ります。</summary>
		void Draw(ElementBrushAndPenDirect3D112D brushAndPen, Circle2D circle);
	}
}
