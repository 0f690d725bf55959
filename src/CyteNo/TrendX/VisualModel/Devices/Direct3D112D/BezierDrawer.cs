using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// ベジエ曲線を描画する描画クラスを表します。
	/// </summary>
	internal interface BezierDrawer
	{
		/// <summary>ベジエ曲線をペンで描画します。</summary>
		void Draw(ElementPenDirect3D112D pen, Bezier2D bezier);

		/// <summary>ベジエ曲線の形を描画し、始点と終点の間の分割点を頂点の列へ加えます。</summary>
		/// <param name="bezier">ベジエ曲線。</param>
		/// <param name="vertices">分割点を加える頂点の列。</param>
		void Draw(Bezier2D bezier, ICollection<Vector2> vertices);
	}
}
