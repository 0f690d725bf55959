/*
 * Writes a section's symbol definitions and text strings into the binary stream held in writer3,
 * as part of an exporter whose other members live in further partial declarations. Both tables use
 * the same layout: a count header, a block of uint offsets reserved in advance, the entries
 * themselves, then a seek back to fill in the offsets and a seek forward to the end. Texts from
 * text, dimension, multiline and table elements are gathered into textIndices, and GetTextIndex
 * then turns glyph runs into indexes into that table. GetTextIndex therefore needs WriteTexts,
 * which builds the table, to have run first.
 */
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	using System;
	using System.IO;
	using System.Text;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Linq;
	using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;
	using TextUtility = CyteNo.TrendX.VisualModel.Base2D.TextUtility;
	using Glyph = CyteNo.TrendX.VisualModel.Base2D.TextUtility.Glyph;
	using GlyphRange = CyteNo.TrendX.VisualModel.Base2D.TextUtility.GlyphRange;
	using Text2DElement = TrendX.VisualModel.Elements.Standard2D.Text2DElement;
	using MultilineText2DElement = TrendX.VisualModel.Elements.Standard2D.MultilineText2DElement;
	using LineDimension2DElement = TrendX.VisualModel.Elements.Standard2D.LineDimension2DElement;
	using Table2DElement = TrendX.VisualModel.Elements.Standard2D.Table2DElement;
	using ArcDimension2DElement = TrendX.VisualModel.Elements.Standard2D.ArcDimension2DElement;
	using LeaderDimension2DElement = TrendX.VisualModel.Elements.Standard2D.LeaderDimension2DElement;


	/// <summary>
	/// Provides an exporter for a model section with a format suited for Arena X2D.
	/// </summary>
	public sealed partial class ArenaX2DModelExporter
	{

		/// <summary>
		/// Initializes an exporter for the provided author and organization.
		/// </summary>
		/// <param name="author">The author name.</param>
		/// <param name="organization">The organization name.</param>
		public ArenaX2DModelExporter(string author, string organization)
		{
			this.author = author;
			this.organization = organization;
		}

		/// <summary>
		/// Gets or sets the section model to export.
		/// </summary>
		public Section Section
		{
			get
			{
				return section;
			}

			set
			{
				section = value;
			}
		}

		/// <summary>
		/// Gets the model for the current section.
		/// </summary>
		private Model Model
		{
			get
			{
				// Section must be set before this is read.
				return this.Section.Model;
			}
		}

		/// <summary>
		/// Gets or sets the order in which elements are to be rendered and hence placed within the resultant exported file.
		/// </summary>
		public ElementRenderOrder ElementRenderOrder
		{
			get
			{
				return elementRenderOrder;
			}
			set
			{
				elementRenderOrder = value;
			}
		}

		#region write

		/// <summary>
		/// Serialises the exportable elements of one symbol into a memory buffer first, then passes
		/// the whole buffer to Write on writer3 and returns Write's result.
		/// </summary>
		private uint WriteSymbol(uint id)
		{
			uint offset;

			MemoryStream stream = new MemoryStream();
			using(BinaryWriter writer = new BinaryWriter(stream))
			{
				ElementIterator it = this.Model.SymbolMap.GetElementsRoot(id);
				it.SetScope();
				while(it.SeekNext())
				{
					if(! SectionElements.IsExportable(it.Node))
						continue;

					this.WriteElement(writer, it, it.Element, false);
				}
				// ResetScope pairs with the SetScope call above it.
				it.ResetScope();

				writer.Flush();
				byte[] data = stream.ToArray();

				offset = Write(this.writer3, data);
			}
			return offset;
		}

		/// <summary>
		/// Symbols are written in the order of their index in symbolIndices, so a symbol's position
		/// in the size and offset arrays matches its index.
		/// </summary>
		private void WriteSymbols()
		{
			uint[] ids = null;

			this.BuildSymbolTable();

			var kvps = this.symbolIndices.OrderBy(GetKeyPairIndex);
			ids = kvps.Select(GetKeyPairKey).ToArray();

			IEnumerable<Vector2> bounds = ids.Select(key =>
			{
				return this.Model.SymbolMap[key].GetElementBounds(key).Size;
			});

			ArenaPoint[] sizes = bounds.Select(ToSize2).ToArray();

			// The symbol count is stored as a ushort.
			IndexSingle ds = new IndexSingle
			{
				Index = (ushort)sizes.Length
			};
			Write(this.writer3, ds);
			Write(this.writer3, sizes);

			this.writer3.Flush();

			// This position marks where the offset table starts. One uint per symbol is skipped
			// now and written once every symbol's offset is known.
			long position = this.writer3.BaseStream.Position;

			int count = ids.Length;
			int size = Marshal.SizeOf(typeof(uint));

			this.writer3.Seek((int)(size * count), SeekOrigin.Current);

			uint[] offsets = new uint[count];

			try
			{
				// ReleaseOperations runs in the finally block, so the operation setup is released
				// even if writing a symbol throws.
				this.ConfigureOperations(false, false);

				// WRITE SYMBOLS

				int j = 0;
				uint offset = 0;
				foreach(uint id in ids)
				{
					offset += this.WriteSymbol(id);

					// Each entry is the running sum of the values WriteSymbol has returned. For
					// example, returns of 10, 20 and 5 store 10, 30 and 35.
					offsets[j++] = offset;
				}
			}
			finally
			{
				this.ReleaseOperations();
			}

			this.writer3.Flush();
			long position2 = this.writer3.BaseStream.Position;

			// Seeks back to write the offset table into the reserved space, then returns to the
			// end so later writes append.
			this.writer3.Seek((int)position, SeekOrigin.Begin);
			Write(this.writer3, offsets);

			this.writer3.Seek((int)position2, SeekOrigin.Begin);
		}

		/// <summary>
		/// Converts code points to a string of at most 0x100 characters, clamping each one first.
		/// The fallback is returned for null or empty input. For example, 300 code points give a
		/// 256-character string.
		/// </summary>
		private static string ToText(IEnumerable<int> indexes, string fallback)
		{
			if(indexes == null)
				return fallback;

			char[] characters = indexes.Take(0x100).Select(ClampGlyphChar).Select(ToChar).ToArray();

			if(characters.Length == 0)
				return fallback;

			return new string(characters);
		}

		private static string ToText(string text, string fallback)
		{
			CodePointReader reader = new CodePointReader();
			reader.Text = text;

			if(string.IsNullOrEmpty(reader.Text))
				return fallback;

			// ParseCombiningCharacters gives the start index of each text element, so only one
			// code point per text element is kept.
			IEnumerable<int> indexes = System.Globalization.StringInfo.ParseCombiningCharacters(reader.Text).Select(reader.GetCodePoint);

			return ToText(indexes, fallback);
		}

		/// <summary>
		/// Returns null when there are no glyphs, or none in the range, because ToText receives a
		/// null fallback.
		/// </summary>
		private static string GlyphsToText(IEnumerable<Glyph> glyphs, GlyphRange? range = null)
		{
			if(glyphs == null)
				return null;

			glyphs = TextUtility.GetGlyphs(glyphs, range);

			if(! glyphs.Any())
				return null;

			IEnumerable<int> indexes = glyphs.Select(GetGlyphChar);

			return ToText(indexes, null);
		}

		/// <summary>
		/// Returns 0xFFFF as the marker for no text. Any other text must already be a key in
		/// textIndices, built by BuildTextTable, or the dictionary lookup throws.
		/// </summary>
		private ushort GetTextIndex(IEnumerable<Glyph> glyphs, GlyphRange? range = null)
		{
			string key = GlyphsToText(glyphs, range);
			if(key == null)
			{
				return 0xFFFF;
			}

			return this.textIndices[key];
		}

		/// <summary>
		/// Only text elements and line, arc and leader dimensions have a single text here. Any
		/// other element gives null.
		/// </summary>
		private static string GetElementText(Element element)
		{
			Glyph[] glyphs;
			switch(element)
			{
				case Text2DElement x: glyphs = x.GetGlyphs(); break;
				case LineDimension2DElement x1: glyphs = x1.Text.GetGlyphs(); break;
				case ArcDimension2DElement x3: glyphs = x3.Text.GetGlyphs(); break;
				case LeaderDimension2DElement x4: glyphs = x4.Text.GetGlyphs(); break;
				default: glyphs = null; break;
			}

			if(glyphs == null)
				return null;

			return GlyphsToText(glyphs);
		}

		/// <summary>
		/// Multiline text yields one string per glyph range, and a table yields one joined string
		/// per cell. Any other element gives null.
		/// </summary>
		private static IEnumerable<string> GetElementTexts(Element element)
		{
			Glyph[][] texts = null;
			GlyphRange[] ranges = null;

			CellGlyphSource source = new CellGlyphSource();
			source.Glyphs = null;

			MultilineText2DElement multiline = element as MultilineText2DElement;
			source.Table = element as Table2DElement;

			if(multiline != null)
			{
				source.Glyphs = multiline.GetGlyphs();
				ranges = multiline.GetGlyphRanges(null);
			}
			else if(source.Table != null)
			{
				var cells = source.Table.GetCellItems();
				texts = cells.Select<Table2DElement.CellItem, Glyph[]>(source.GetCellGlyphs).ToArray();
			}

			if(texts != null)
				return texts.Select(JoinGlyphs);

			if(ranges != null)
				return ranges.Select(source.GetRangeText);

			return null;
		}

		private void BuildTextTable()
		{
			SectionElements elements = new SectionElements(this.Section, true);
			// A HashSet is used so identical texts from different elements share one table entry.
			HashSet<string> texts = new HashSet<string>();

			foreach(ElementOperationRunner item in elements)
			{
				string text = GetElementText(item.CurrentElement);
				IEnumerable<string> gather = GetElementTexts(item.CurrentElement);

				if(text != null)
				{
					texts.Add(text);
				}

				if(gather != null)
				{
					var others = gather.Where(HasText);
					texts.UnionWith(others);
				}
			}

			this.textIndices = texts.Select<string, DualSpan<string, int>>(CreateNameIndex).ToDictionary(GetNameIndexName, GetNameIndexNumber);
			// The table is limited to 0xFFFE entries, which keeps it distinct from the 0xFFFF
			// no-text marker used by GetTextIndex.
			if(this.textIndices.Count > 0xFFFE)
			{
				ThrowFormatError("");
			}
		}

		private uint WriteString(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			// Growing the array by one adds a zero byte, so each string is stored null-terminated.
			// For example, 2 UTF-8 bytes become 3.
			Array.Resize(ref bytes, bytes.Length + 1);

			return Write(this.writer3, bytes);
		}

		private void WriteTexts()
		{
			string[] texts = null;

			this.BuildTextTable();

			// Texts are written in index order, so the nth offset belongs to the text whose index
			// is n.
			var kvp = this.textIndices.OrderBy(GetNamePairIndex);
			texts = kvp.Select(GetNamePairKey).ToArray();
			SpanRecord header = new SpanRecord
			{
				Start = (ushort)texts.Length
			};
			Write(this.writer3, header);

			this.writer3.Flush();
			long pos1 = this.writer3.BaseStream.Position;

			int count = texts.Length;
			int size = Marshal.SizeOf(typeof(uint));

			// Reserves one uint per text for the offset table, which is filled in after the
			// strings are written, as in WriteSymbols.
			this.writer3.Seek(size * count, SeekOrigin.Current);

			uint[] offsets = new uint[count];
			int j = 0;
			uint offset = 0;
			foreach(string value in texts)
			{
				offset += this.WriteString(value);

				// Each offset is the running sum of WriteString's return values, matching the
				// scheme used for symbols.
				offsets[j++] = offset;
			}

			this.writer3.Flush();
			long pos2 = this.writer3.BaseStream.Position;

			this.writer3.Seek((int)pos1, SeekOrigin.Begin);
			Write(this.writer3, offsets);

			this.writer3.Seek((int)pos2, SeekOrigin.Begin);
		}

		/// <summary>
		/// Always throws. When a source object is given, its type name is appended to the message.
		/// </summary>
		private static void ThrowFormatError(string message, object source = null)
		{
			message += Environment.NewLine;
			if(source != null)
			{
				string k = source.GetType().Name;
				message += ">  " + k + '"' + Environment.NewLine + "at ";
			}
			throw new FileFormatException(message);
		}
		#endregion
	}
}
