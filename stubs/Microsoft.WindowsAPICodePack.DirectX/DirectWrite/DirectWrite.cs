// A stand-in for the Windows API Code Pack DirectX library (DirectWrite): the system font
// families are the installed ones that System.Drawing lists; a font face keeps the family,
// weight, stretch and style it was made for. No glyphs are rendered.
namespace Microsoft.WindowsAPICodePack.DirectX.DirectWrite
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public enum FontWeight { Normal = 400, Bold = 700 }
	public enum FontStretch { Normal = 5 }
	public enum FontStyle { Normal = 0, Italic = 2 }

	public sealed class DWriteFactory : DirectObject
	{
		FontCollection systemFonts;

		DWriteFactory() { }

		public static DWriteFactory CreateFactory() { return new DWriteFactory(); }

		public FontCollection SystemFontFamilyCollection
		{
			get
			{
				if (this.systemFonts == null)
				{
					using (var installed = new System.Drawing.Text.InstalledFontCollection())
						this.systemFonts = new FontCollection(installed.Families.Select(f => f.Name).ToArray());
				}
				return this.systemFonts;
			}
		}
	}

	public sealed class FontCollection : DirectObject
	{
		readonly string[] names;

		internal FontCollection(string[] names) { this.names = names; }

		public int IndexOf(string familyName)
		{
			return Array.FindIndex(this.names, n => string.Equals(n, familyName, StringComparison.OrdinalIgnoreCase));
		}

		public FontFamily this[int index] { get { return new FontFamily(this.names[index]); } }
	}

	public sealed class FontFamily : DirectObject
	{
		readonly string name;

		internal FontFamily(string name) { this.name = name; }

		public Font GetFirstMatchingFont(FontWeight weight, FontStretch stretch, FontStyle style)
		{
			return new Font(this.name, weight, stretch, style);
		}
	}

	public sealed class Font : DirectObject
	{
		readonly string familyName;
		readonly FontWeight weight;
		readonly FontStretch stretch;
		readonly FontStyle style;

		internal Font(string familyName, FontWeight weight, FontStretch stretch, FontStyle style)
		{
			this.familyName = familyName; this.weight = weight; this.stretch = stretch; this.style = style;
		}

		public FontFace CreateFontFace() { return new FontFace(this.familyName, this.weight, this.stretch, this.style); }
	}

	public sealed class FontFace : DirectObject
	{
		internal FontFace(string familyName, FontWeight weight, FontStretch stretch, FontStyle style)
		{
			this.FamilyName = familyName; this.Weight = weight; this.Stretch = stretch; this.Style = style;
		}

		internal string FamilyName { get; private set; }
		internal FontWeight Weight { get; private set; }
		internal FontStretch Stretch { get; private set; }
		internal FontStyle Style { get; private set; }
	}

	public struct GlyphOffset
	{
		public float AdvanceOffset, AscenderOffset;

		public GlyphOffset(float advanceOffset, float ascenderOffset) { this.AdvanceOffset = advanceOffset; this.AscenderOffset = ascenderOffset; }
	}

	/// <summary>Glyphs of one face and size, with their advances and offsets.</summary>
	public sealed class GlyphRun
	{
		public FontFace FontFace { get; set; }

		public float FontEmSize { get; set; }

		public IEnumerable<ushort> GlyphIndexes { get; set; }

		public IEnumerable<float> GlyphAdvances { get; set; }

		public IEnumerable<GlyphOffset> GlyphOffsets { get; set; }

		public bool IsSideways { get; set; }
	}
}
