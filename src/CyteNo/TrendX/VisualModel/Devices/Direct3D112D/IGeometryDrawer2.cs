using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 折れ線と多角形を描画する描画クラスを表します。
	/// </summary>
	internal interface IGeometryDrawer2
	{
		/// <summary>折れ線をペンで描画します。</summary>
		/// <param name="pen">ペン。</param>
		/// <param name="points">頂点の列。</param>
		/// <param name="closes">最後の頂点から最初の頂点へ閉じるかどうか。</param>
		void Draw(ElementPenDirect3D112D pen, Vector2[] points, bool closes);

		/// <summary>多角形をブラシで塗り、ペンで縁取ります。</summary>
		/// <param name="brushAndPen">ブラシとペン。</param>
		/// <param name="points">多角形の頂点の列。</param>
		void Draw(ElementBrushAndPenDirect3D112D brushAndPen, Vector2[] points);

		/// <summary>多角形の形だけを描画します（切り抜きの形を作るときに使います）。</summary>
		/// <param name="points">多角形の頂点の列。</param>
		void Draw(Vector2[] points);
	}
}
