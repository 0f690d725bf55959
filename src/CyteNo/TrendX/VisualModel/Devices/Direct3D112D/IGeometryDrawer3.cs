using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 長方形と回転した長方形を描画する描画クラスを表します。
	/// </summary>
	internal interface IGeometryDrawer3
	{
		/// <summary>長方形をブラシで塗ります。</summary>
		void Draw(ElementBrushDirect3D112D brush, Rect2D rect);

		/// <summary>原点を中心に回転した長方形をペンで描画します。</summary>
		/// <param name="pen">ペン。</param>
		/// <param name="rect">回転前の長方形。</param>
		/// <param name="angle">回転角（ラジアン）。</param>
		void Draw(ElementPenDirect3D112D pen, Rect2D rect, double angle);

		/// <summary>原点を中心に回転した長方形をブラシで塗ります。</summary>
		void Draw(ElementBrushDirect3D112D brush, Rect2D rect, double angle);

		/// <summary>原点を中心に回転した長方形をブラシで塗り、ペンで縁取ります。</summary>
		void Draw(ElementBrushAndPenDirect3D112D brushAndPen, Rect2D rect, double angle);
	}
}
