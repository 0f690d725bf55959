using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 連続したベジエ曲線とその囲む領域を描画する描画クラスを表します。
	/// </summary>
	internal interface IBezierGeometryDrawer
	{
		/// <summary>連続したベジエ曲線をペンで描画します。</summary>
		/// <param name="pen">ペン。</param>
		/// <param name="points">始点に続いて、曲線ごとに二つの制御点と終点を並べた点の列。</param>
		/// <param name="loops">最後の点から最初の点へ閉じるかどうか。</param>
		void DrawOutline(ElementPenDirect3D112D pen, Vector2[] points, bool loops);

		/// <summary>連続したベジエ曲線の囲む領域をブラシで塗ります。</summary>
		void DrawArea(ElementBrushDirect3D112D brush, PolyBezierArea2D area);
	}
}
