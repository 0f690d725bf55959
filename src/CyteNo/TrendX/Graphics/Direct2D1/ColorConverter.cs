/*
 * Converts WPF Colors and packed 32-bit values to Direct2D ColorF values, scaling each channel
 * from 0–255 to 0–1.
 */
namespace CyteNo.TrendX.Graphics.Direct2D1
{
	using System.Windows.Media;
	using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

	/// <summary>ColorFとColorを相互変換する機能を提供します。</summary>
	public static class ColorConverter
	{
		/// <summary>指定されたColorの値をDirect2DのＲＧＢＡ値に変換します。</summary>
		/// <param name="value">変換元となるColorの値。</param>
		/// <returns>Colorからの値に対応するColorF。</returns>
		public static ColorF ToDirect2D(this Color value)
		{
			return ToDirect2D(value.R, value.G, value.B, value.A);
		}

		/// <summary>等価な０～２５５までの値をDirect2DのＲＧＢＡ値に変換します。</summary>
		public static ColorF ToDirect2DColor(this uint value)
		{
			// The value is read as 0xAARRGGBB; 0x80FF0000 gives r=255, g=0, b=0, a=128, so
			// ColorF(1, 0, 0, about 0.502).
			return ToDirect2D((byte)((value >> 16) & 0xFF), (byte)((value >> 08) & 0xFF), (byte)((value) & 0xFF), (byte)((value >> 24) & 0xFF));
		}

		private static ColorF ToDirect2D(byte r, byte g, byte b, byte a)
		{
			// Dividing by 255f maps 0 to 0.0 and 255 to 1.0.
			return new ColorF(r / 255f, g / 255f, b / 255f, a / 255f);
		}
	}
}
