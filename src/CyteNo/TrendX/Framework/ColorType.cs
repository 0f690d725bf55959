using System;
using System.Globalization;
using System.Windows.Media;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// 色と、0xAARRGGBB 形式の整数、"#AARRGGBB" 形式の文字列の間の変換を提供します。
	/// </summary>
	public static class ColorType
	{
		/// <summary>0xAARRGGBB 形式の整数を色に変換します。</summary>
		/// <param name="argb">0xAARRGGBB 形式の色。</param>
		public static Color ArgbToColor(uint argb)
		{
			return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
		}

		/// <summary>0xAARRGGBB 形式の整数を色に変換します。</summary>
		/// <param name="argb">0xAARRGGBB 形式の色。</param>
		public static Color FromArgb(uint argb)
		{
			return ArgbToColor(argb);
		}

		/// <summary>0xRRGGBB 形式の整数を不透明な色に変換します。</summary>
		/// <param name="rgb">0xRRGGBB 形式の色。上位 8 ビットは無視します。</param>
		public static Color RgbToColor(uint rgb)
		{
			return ArgbToColor(rgb | 0xFF000000u);
		}

		/// <summary>色を 0xAARRGGBB 形式の整数に変換します。</summary>
		/// <param name="color">色。</param>
		public static uint ToArgb(this Color color)
		{
			return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
		}

		/// <summary>0xAARRGGBB 形式の整数を "#AARRGGBB" 形式の文字列にします。</summary>
		/// <param name="argb">0xAARRGGBB 形式の色。</param>
		public static string ArgbToString(uint argb)
		{
			return "#" + argb.ToString("X8", CultureInfo.InvariantCulture);
		}

		/// <summary>色を "#AARRGGBB" 形式の文字列にします。</summary>
		/// <param name="color">色。</param>
		public static string ToString(Color color)
		{
			return ArgbToString(ToArgb(color));
		}

		/// <summary>"#AARRGGBB" または "#RRGGBB"（不透明）形式の文字列を 0xAARRGGBB 形式の整数に変換します。失敗した場合は 0。</summary>
		static bool TryParseCore(string source, out uint argb)
		{
			argb = 0;
			if (string.IsNullOrEmpty(source))
				return false;

			var text = source.Trim();
			if (text.StartsWith("#", StringComparison.Ordinal))
				text = text.Substring(1);
			if (text.Length != 6 && text.Length != 8)
				return false;

			uint value;
			if (!uint.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
				return false;

			argb = text.Length == 6 ? value | 0xFF000000u : value;
			return true;
		}

		/// <summary>"#AARRGGBB" または "#RRGGBB" 形式の文字列を 0xAARRGGBB 形式の整数に変換します。失敗した場合は値を変えません。</summary>
		/// <param name="source">文字列。</param>
		/// <param name="argb">変換した色。</param>
		/// <returns>変換できた場合は <see langword="true"/>。</returns>
		public static bool ArgbTryParse(string source, ref uint argb)
		{
			uint value;
			if (!TryParseCore(source, out value))
				return false;
			argb = value;
			return true;
		}

		/// <summary>"#AARRGGBB" または "#RRGGBB" 形式の文字列を色に変換します。</summary>
		/// <param name="source">文字列。</param>
		/// <param name="color">変換した色。</param>
		/// <returns>変換できた場合は <see langword="true"/>。</returns>
		public static bool TryParse(string source, out Color color)
		{
			uint argb;
			var result = TryParseCore(source, out argb);
			color = ArgbToColor(argb);
			return result;
		}
	}
}
