using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 複合曲線とその囲む領域を描画する描画クラスを表します。
	/// </summary>
	internal interface IPolyCurveDrawer
	{
		/// <summary>複合曲線をペンで描画します。</summary>
		/// <param name="pen">ペン。</param>
		/// <param name="points">複合曲線の頂点の列。</param>
		/// <param name="closes">最後の頂点から最初の頂点へ閉じるかどうか。</param>
		void Draw(ElementPenDirect3D112D pen, PolyCurvePoint2D[] points, bool closes);

		/// <summary>複合曲線の囲む領域をブラシで塗ります。</summary>
		void DrawArea(ElementBrushDirect3D112D brush, PolyCurveArea2D area);

		/// <summary>穴の空いた複合曲線の領域をブラシで塗ります。</summary>
		void DrawHoledArea(ElementBrushDirect3D112D brush, HoledPolyCurveArea2D area);
	}
}
