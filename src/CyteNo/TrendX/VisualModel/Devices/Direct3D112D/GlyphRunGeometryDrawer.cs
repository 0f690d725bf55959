using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 文字の並び（グリフ ラン）を描画する描画クラスを表します。
	/// </summary>
	internal interface GlyphRunGeometryDrawer
	{
		/// <summary>グリフの並びを描画します。</summary>
		/// <param name="color">文字の色（ARGB）。</param>
		/// <param name="font">フォント。</param>
		/// <param name="typefaces">書体。</param>
		/// <param name="fallbackTypefaces">代替の書体。</param>
		/// <param name="spacing">文字の間隔。</param>
		/// <param name="glyphs">描画するグリフ。</param>
		/// <param name="textRect">文字列の矩形。</param>
		/// <param name="blackBoxTransform">文字の黒枠からグリフ ランの座標への変換。</param>
		/// <param name="blackBox">文字の黒枠。</param>
		/// <param name="width">黒枠のデバイス上の幅（ピクセル）。</param>
		/// <param name="height">黒枠のデバイス上の高さ（ピクセル）。</param>
		void Draw(uint color, Font font, Font.Typefaces typefaces, Font.Typefaces fallbackTypefaces, double spacing, IEnumerable<TextUtility.Glyph> glyphs, RotatedRect2D textRect, Matrix2D blackBoxTransform, Rect2D blackBox, uint width, uint height);
	}
}
