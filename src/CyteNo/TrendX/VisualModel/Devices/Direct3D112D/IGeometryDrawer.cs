using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 線分をペンで描画する描画クラスを表します。
	/// </summary>
	internal interface IGeometryDrawer
	{
		/// <summary>線分を描画します。</summary>
		/// <param name="pen">ペン。</param>
		/// <param name="line">線分。</param>
		void Draw(ElementPenDirect3D112D pen, Line2D line);

		/// <summary>線分の列を描画します。</summary>
		/// <param name="pen">ペン。</param>
		/// <param name="lines">線分の列。</param>
		/// <param name="loops">点線の位相を線分をまたいで続けるかどうか。</param>
		void Draw(ElementPenDirect3D112D pen, Line2D[] lines, bool loops);
	}
}
