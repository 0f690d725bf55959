using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using MicrosoftWinAPI_Direct2D1 = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using MicrosoftWinAPI_DirectWrite = Microsoft.WindowsAPICodePack.DirectX.DirectWrite;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	internal sealed partial class Direct2DGeometryRenderer
	{
		/// <summary>
		/// Direct2D で描く前に、描画クラスの集合を Direct2D の段階にします。既に Direct2D で描いている間は、
		/// 許された Direct2D の描画を一つ使い、現在の座標変換だけを設定し直します。
		/// </summary>
		private void EnsureDxInitialized()
		{
			// DrawsNatively is false without dumb drawing only while earlier Direct2D draws keep
			// the drawers in the Direct2D stage; switching again there would grant the draws anew
			// and the drawers would never return to Direct3D 11.
			if (!this.DrawerSet.DrawsNatively && !this.FragmentContext.DrawsDumbly && GeometryDrawers.OptimizesDrawCall)
			{
				this.DrawerSet.UpdateDraws();
				this.FragmentContext.ApplyDirect2DState(this.RenderTargetContext);
				return;
			}

			this.DrawerSet.SetDirect2DGeometryMode();
		}

		/// <summary>
		/// グリフの並びを、グリフ ランの座標の原点から基準線に沿って描画します。主の書体と代替の書体が続く所ごとに一つの
		/// グリフ ランにまとめ、各グリフは幅と文字の間隔だけ進みます。描画は文字の黒枠の中に切り抜きます。
		/// </summary>
		/// <param name="renderTarget">描画先。</param>
		/// <param name="brush">文字を塗るブラシ。</param>
		/// <param name="font">フォント。</param>
		/// <param name="typefaces">主の書体。</param>
		/// <param name="fallbackTypefaces">代替の書体。</param>
		/// <param name="spacing">文字の間隔。</param>
		/// <param name="glyphs">グリフの並び。</param>
		/// <param name="blackBoxTransform">黒枠の座標からグリフ ランの座標への変換。</param>
		/// <param name="blackBox">文字の黒枠。</param>
		/// <param name="width">黒枠のデバイス上の幅（ピクセル）。</param>
		/// <param name="height">黒枠のデバイス上の高さ（ピクセル）。</param>
		internal void DrawGlyphRun(MicrosoftWinAPI_Direct2D1.RenderTarget renderTarget, MicrosoftWinAPI_Direct2D1.Brush brush, Font font, Font.Typefaces typefaces, Font.Typefaces fallbackTypefaces, double spacing, IEnumerable<TextUtility.Glyph> glyphs, Matrix2D blackBoxTransform, Rect2D blackBox, uint width, uint height)
		{
			// A black box smaller than a pixel shows nothing.
			if (width == 0 || height == 0)
				return;

			Rect2D clip = TextUtility.Transform(blackBox, blackBoxTransform);
			renderTarget.PushAxisAlignedClip(GeometryConverter.ToDirect2D(clip), MicrosoftWinAPI_Direct2D1.AntiAliasMode.Aliased);
			try
			{
				float origin = 0f;
				var run = new List<TextUtility.Glyph>();
				foreach (TextUtility.Glyph glyph in glyphs)
				{
					if (run.Count != 0 && run[0].IsFallback != glyph.IsFallback)
					{
						origin = this.DrawGlyphs(renderTarget, brush, font, run[0].IsFallback ? fallbackTypefaces : typefaces, spacing, run, origin);
						run.Clear();
					}

					run.Add(glyph);
				}

				if (run.Count != 0)
					this.DrawGlyphs(renderTarget, brush, font, run[0].IsFallback ? fallbackTypefaces : typefaces, spacing, run, origin);
			}
			finally
			{
				renderTarget.PopAxisAlignedClip();
			}
		}

		/// <summary>一つの書体のグリフを描き、次のグリフの位置を返します。書体の見つからないグリフは描かずに進みます。</summary>
		private float DrawGlyphs(MicrosoftWinAPI_Direct2D1.RenderTarget renderTarget, MicrosoftWinAPI_Direct2D1.Brush brush, Font font, Font.Typefaces typefaces, double spacing, List<TextUtility.Glyph> run, float origin)
		{
			float[] advances = run.Select(glyph => (float)(glyph.Width + spacing)).ToArray();
			CachedFontFace fontFace = this.GetFontFace(font, typefaces);
			if (fontFace != null)
			{
				var glyphRun = new MicrosoftWinAPI_DirectWrite.GlyphRun
				{
					FontFace = fontFace.FontFace,
					FontEmSize = (float)font.Size,
					GlyphIndexes = run.Select(glyph => glyph.Index).ToArray(),
					GlyphAdvances = advances,
				};
				renderTarget.DrawGlyphRun(new MicrosoftWinAPI_Direct2D1.Point2F(origin, 0f), glyphRun, brush);
			}

			return origin + advances.Sum();
		}
	}
}
