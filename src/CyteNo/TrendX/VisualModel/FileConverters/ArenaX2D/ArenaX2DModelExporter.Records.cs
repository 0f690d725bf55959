/*
 * Helper types for the ArenaX2D exporter, in three groups. Small holder classes keep one geometry
 * object, table or exporter reference and expose a single lookup: transformed bounds, cell glyphs,
 * a text index or a pen code. Value structs fix binary record layouts through their field order
 * and fixed-size MarshalAs arrays. Code enums fill fields of those records. Each holder class has
 * an empty constructor and public fields, so callers must assign every field a method reads before
 * calling it. ElementOperationRunner, outside the namespace, runs an operation on an element,
 * optionally with a modifier taken from its iterator.
 */
#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	public sealed partial class ArenaX2DModelExporter
	{
		private sealed partial class CodePointReader
		{
			/// <summary>
			/// Returns the Unicode code point at index in Text, merging a high and low surrogate
			/// pair into one value. If ConvertToUtf32 throws, for example on a lone surrogate, an
			/// index past the end or a null Text, the method returns 9632 instead.
			/// </summary>
			public int GetCodePoint(int index)
			{
				int codePoint;
				try
				{
					codePoint = char.ConvertToUtf32(Text, index);
				}
				catch
				{
					codePoint = 9632;
				}
				return codePoint;
			}
		}

		/// <summary>
		/// Pairs a table with a glyph array so cell glyph lookups and glyph range to text
		/// conversion can be handed around as methods of one object.
		/// </summary>
		private sealed class CellGlyphSource
		{
			public TextUtility.Glyph[] Glyphs;

			public Table2DElement Table;

			public CellGlyphSource()
			{
			}

			/// <summary>
			/// Only index selects the glyphs, through Table.GetGlyphs. The item argument is not
			/// read.
			/// </summary>
			public TextUtility.Glyph[] GetCellGlyphs(Table2DElement.CellItem item, int index)
			{
				return Table.GetGlyphs(index);
			}

			/// <summary>
			/// Converts the given range of the stored Glyphs array through the exporter's static
			/// GlyphsToText, so Glyphs must be assigned first.
			/// </summary>
			public string GetRangeText(TextUtility.GlyphRange range)
			{
				return ArenaX2DModelExporter.GlyphsToText(Glyphs, range);
			}
		}

		/// <summary>
		/// Holds a polygon so its transformed-bounds query has the BoundsGetter signature. The
		/// circle, ellipse, rectangle, rotated-rectangle, Bezier-area and curve-area holders below
		/// follow the same pattern.
		/// </summary>
		private sealed class PolygonBoundsSource
		{
			public Polygon2D Polygon;

			public PolygonBoundsSource()
			{
			}

			public Rect2D GetBounds(Matrix2D transform)
			{
				return Polygon.GetTransformedBounds(transform);
			}
		}

		private sealed class CircleBoundsSource
		{
			public Circle2D Circle;

			public CircleBoundsSource()
			{
			}

			public Rect2D GetBounds(Matrix2D transform)
			{
				return Circle.GetTransformedBounds(transform);
			}
		}

		private sealed class EllipseBoundsSource
		{
			public Ellipse2DElement Ellipse;

			public EllipseBoundsSource()
			{
			}

			public Rect2D GetBounds(Matrix2D transform)
			{
				// Bounds come from the geometry inside the element (Ellipse.Ellipse), not from the
				// element itself.
				return this.Ellipse.Ellipse.GetTransformedBounds(transform);
			}
		}

		private sealed class ElementState
		{
			public Rect2D Rect;

			public ElementState()
			{
			}

			public Rect2D GetBounds(Matrix2D transform)
			{
				return Rect.GetTransformedBounds(transform);
			}
		}

		private sealed class RotatedRectBoundsSource
		{
			public RotatedRect2DElement RotatedRect;

			public RotatedRectBoundsSource()
			{
			}

			public Rect2D GetBounds(Matrix2D transform)
			{
				// As with the ellipse, this reads the RotatedRect geometry held by the element.
				return this.RotatedRect.RotatedRect.GetTransformedBounds(transform);
			}
		}

		/// <summary>
		/// Lets a multiline-text row be turned into an exporter text index without passing the
		/// glyph array and exporter separately.
		/// </summary>
		private sealed class RowIndexSource
		{
			public TextUtility.Glyph[] Glyphs;

			public ArenaX2DModelExporter Exporter;

			public RowIndexSource()
			{
			}

			/// <summary>
			/// Asks the exporter for the text index of this row's glyph range within Glyphs. Both
			/// Glyphs and Exporter must be set, or a null reference is dereferenced.
			/// </summary>
			public ushort GetRowIndex(MultilineTextUtility.RowSource rowSource)
			{
				return Exporter.GetTextIndex(Glyphs, rowSource.GlyphRange);
			}
		}

		private sealed class BezierBoundsSource
		{
			public PolyBezierArea2D Area;

			public BezierBoundsSource()
			{
			}

			public Rect2D GetBounds(Matrix2D transform)
			{
				return Area.GetTransformedBounds(transform);
			}
		}

		private sealed class CurveBoundsSource
		{
			public PolyCurveArea2D Area;

			public CurveBoundsSource()
			{
			}

			public Rect2D GetBounds(Matrix2D transform)
			{
				return Area.GetTransformedBounds(transform);
			}
		}

		/// <summary>
		/// Turns a hole pen of a holed poly-curve element into ushort codes, resolving each against
		/// the element's Material through the exporter.
		/// </summary>
		private sealed class HolePenEncoder
		{
			public HoledPolyCurveArea2DElement Element;

			public HoledPolyCurveArea2D Area;

			public ArenaX2DModelExporter Exporter;

			public HolePenEncoder()
			{
			}

			public ushort GetThicknessCode(HoledPolyCurveArea2DElement.HolePen holePen)
			{
				// An invisible pen short-circuits to 65535, the largest ushort. The dash and
				// colour getters return the same value for invisible pens, and no exporter call is
				// made in that case.
				if (!holePen.IsVisible)
				{
					return 65535;
				}
				return Exporter.GetPenIndex(holePen.Thickness, Element.Material);
			}

			/// <summary>
			/// Resolution goes through the exporter's cached colour-index lookup with the pen's
			/// DashStyle and the element's Material.
			/// </summary>
			public ushort GetDashCode(HoledPolyCurveArea2DElement.HolePen holePen)
			{
				if (!holePen.IsVisible)
				{
					return 65535;
				}
				return Exporter.ResolveColorIndexFromCache(holePen.DashStyle, Element.Material);
			}

			public ushort GetColorCode(HoledPolyCurveArea2DElement.HolePen holePen)
			{
				if (!holePen.IsVisible)
				{
					return 65535;
				}
				return Exporter.ResolveColorIndex(holePen.Color, Element.Material);
			}

			/// <summary>
			/// Bounds come from Area, not from Element, so the two fields are set independently and
			/// must describe the same shape.
			/// </summary>
			public Rect2D GetBounds(Matrix2D transform)
			{
				return Area.GetTransformedBounds(transform);
			}
		}

		/// <summary>
		/// Lays out table cell text using a shared font and derives a flat glyph index from cell
		/// coordinates.
		/// </summary>
		private sealed class CellTextLayout
		{
			public Table2DElement Table;

			public Font Font;

			public int ColumnCount;

			public ArenaX2DModelExporter Exporter;

			public CellTextLayout()
			{
			}

			public RotatedRect2D GetTextRect2(Table2DElement.CellItem item)
			{
				// Measures the cell text with Font, then positions that size inside the cell's
				// content rectangle according to the cell's alignment.
				return TextUtility.GetTextRect(new RotatedRect2D(item.ContentRect), TextUtility.GetTextSize(this.Font, item.Cell.Text), item.Cell.Alignment);
			}

			public TextUtility.Glyph[] GetCellGlyphs(Table2DElement.CellItem item)
			{
				// Flattens the cell position row by row. With ColumnCount 4, the cell at IndexX 1
				// and IndexY 2 maps to 4 * 2 + 1 = 9. ColumnCount must match the table's column
				// count, or the index lands on another cell's glyphs.
				return this.Table.GetGlyphs(this.ColumnCount * item.IndexY + item.IndexX);
			}
		}

		/// <summary>
		/// When marshalled, the four byte arrays take 64, 32, 64 and 64 bytes, followed by the
		/// 4-byte Contents value, for 228 bytes in all.
		/// </summary>
		private struct DescriptionFormat
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public byte[] ApplicationName;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] ApplicationVersion;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public byte[] Author;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public byte[] Organization;

			public ContentKind Contents;
		}

		/// <summary>
		/// Marshalled size is 32 tag bytes, two 4-byte version fields and 88 bytes of padding, 128
		/// bytes in total.
		/// </summary>
		private struct HeaderFormat
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] Tag;

			public uint FormatVersion;

			public uint FormatVersion01000103;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 88)]
			private byte[] pad0;
		}

		/// <summary>
		/// Fields follow one another with no gaps. Points take 8 bytes and segments 16, which puts
		/// the final 4-byte Payload at offset 136 and gives a 140-byte record.
		/// </summary>
		private struct LineDimensionRecord
		{
			public ArenaPoint StartPoint;

			public ArenaPoint EndPoint;

			public float Left;

			public float Top;

			public float Right;

			public float Bottom;

			public float Rotation;

			public float Opacity;

			public ArenaPoint Control1;

			public ArenaPoint Control2;

			public ArenaPoint Control3;

			public ArenaPoint Control4;

			public ArenaPoint Handle1;

			public ArenaPoint Handle2;

			public Segment2F Outline;

			public float Weight;

			public ArenaPoint Anchor;

			public ushort Flags;

			public ushort Width;

			public ushort Height;

			public ushort Depth;

			public ushort Level;

			public ushort Order;

			public ushort Index;

			public byte Kind;

			public byte Style;

			public ushort Count;

			public ushort Extra;

			public TerminalFlags Payload;
		}

		/// <summary>
		/// The three pad bytes after Mode round the record up from 21 to 24 bytes, keeping its size
		/// a multiple of four.
		/// </summary>
		private struct ColorHeader
		{
			public uint Id;

			public Segment2F Segment;

			public byte Mode;

			private byte pad0;

			private byte pad1;

			private byte pad2;
		}

		private struct UShortQuad
		{
			public ushort A;

			public ushort B;

			public ushort C;

			public ushort D;
		}

		/// <summary>
		/// Bits 0 to 6 are independent flags. Bits 12 and 13 hold a two-bit dash value (0, 4096,
		/// 8192 or 12288), and bits 14 and 15 hold a two-bit style value. For example, Visible |
		/// Dashed8192 | Bold = 1 + 8192 + 16384 = 24577. Solid and Plain equal None, and DashedAlt
		/// equals Dashed12288.
		/// </summary>
		[Flags]
		private enum AlignmentCode : ushort
		{
			None = 0,

			Visible = 1,

			Locked = 2,

			Selected = 4,

			Hidden = 8,

			Printable = 16,

			Filled = 32,

			Stroked = 64,

			Solid = 0,

			Dashed4096 = 4096,

			Dashed8192 = 8192,

			Dashed12288 = 12288,

			DashedAlt = 12288,

			Plain = 0,

			Bold = 16384,

			Italic = 32768,

			BoldItalic = 49152
		}

		/// <summary>
		/// Two 32-bit floats, 8 bytes, used as the point type in every record here.
		/// </summary>
		private struct ArenaPoint
		{
			public float X;

			public float Y;
		}

		private struct QuadRecord
		{
			public ArenaPoint P1;

			public ArenaPoint P2;

			public ArenaPoint P3;

			public ArenaPoint P4;

			public ushort Flags1;

			public ushort Flags2;

			public ushort Flags3;

			private ushort pad0;
		}

		private struct EllipseRecord
		{
			public ArenaPoint Origin;

			public ArenaPoint Size;

			public float Angle;

			public ushort Kind;

			public ushort Layer;

			public ushort Group;

			private ushort pad0;
		}

		private struct IndexQuad
		{
			public ushort First;

			public ushort Second;

			public ushort Third;

			public ushort Fourth;
		}

		/// <summary>
		/// The explicit pad keeps this record 4 bytes long. IndexSingle, FileHeader,
		/// PenTableHeader, HoledHeader, SpanRecord and IndexRecord share this layout.
		/// </summary>
		private struct IndexPair
		{
			public ushort Index;

			private ushort pad0;
		}

		private struct IndexQuad4
		{
			public ushort First;

			public ushort Second;

			public ushort Third;

			public ushort Fourth;
		}

		private struct IndexSingle
		{
			public ushort Index;

			private ushort pad0;
		}

		private struct ColorRecord
		{
			public uint Color;

			public EdgeKind Brush;

			private byte pad0;

			private byte pad1;

			private byte pad2;
		}

		private struct BrushRecord
		{
			public Segment2F Brush;

			public float Width;

			public float Height;

			public ushort Left;

			public ushort Top;

			public ushort Right;

			public byte Cap;

			public byte Join;

			public ushort Dash;

			public ushort Gap;

			public ushort Offset;

			public ushort Pattern;

			public FillFlags Fill;

			private byte pad0;

			private byte pad1;

			private byte pad2;
		}

		private struct FileHeader
		{
			public ushort Value;

			private ushort pad0;
		}

		[Flags]
		private enum ContentKind : uint
		{
			None = 0u,

			Contents2 = 1u
		}

		/// <summary>
		/// Although marked Flags, the values run from 0 to 23 rather than being single bits, so
		/// each is a whole code. OR-ing Bold (1) and Italic (2) gives 3, the value of Underline.
		/// </summary>
		[Flags]
		private enum PatternCode : byte
		{
			None = 0,

			Plain = 0,

			Bold = 1,

			Italic = 2,

			Underline = 3,

			Strike = 4,

			Outline = 5,

			Shadow = 6,

			Center = 7,

			Right = 8,

			Justify = 9,

			Top = 10,

			Middle = 11,

			Bottom = 12,

			Rotated = 13,

			Mirrored = 14,

			Hidden = 15,

			Locked = 16,

			Selected = 17,

			Grouped = 18,

			Linked = 19,

			Printable = 20,

			Exported = 21,

			Embedded = 22,

			Reserved = 23
		}

		private struct LinesRecord
		{
			public ArenaPoint Point;

			public byte Mode;

			private byte pad0;

			private byte pad1;

			private byte pad2;
		}

		private struct PolygonHeader
		{
			public ushort Left;

			public ushort Top;

			public ushort Right;

			public ushort Bottom;

			public SegmentFlags Style;

			private byte pad0;

			private byte pad1;

			private byte pad2;
		}

		/// <summary>
		/// Values 0 to 6 are distinct codes, not combinable bits.
		/// </summary>
		[Flags]
		private enum LineFlags : byte
		{
			None = 0,

			Solid = 1,

			Dotted = 2,

			Dashed = 3,

			DashDot = 4,

			LongDash = 5,

			Custom = 6
		}

		private struct GlyphRecord
		{
			public Segment2F Brush;

			public float Size;

			public ushort Index;

			public BitmapFlags Style;

			private byte Flags;
		}

		private struct PenTableHeader
		{
			public ushort First;

			private ushort pad0;
		}

		private struct SolidColorRecord
		{
			public uint Value;
		}

		/// <summary>
		/// Each named value is a single bit, so fills can be combined. For example, Solid |
		/// Transparent = 33.
		/// </summary>
		[Flags]
		private enum FillFlags : byte
		{
			None = 0,

			Solid = 1,

			Hatched = 2,

			Gradient = 4,

			Pattern = 8,

			Image = 16,

			Transparent = 32
		}

		private struct RectRecord
		{
			public ArenaPoint Origin;

			public float Width;

			public float Height;

			public ushort Kind;

			public ushort Layer;
		}

		private struct ArcRecord
		{
			public ArenaPoint Center;

			public float Radius;

			public ArenaPoint End;

			public ushort Start;

			public ushort Sweep;

			public ushort Flags;

			private ushort pad0;
		}

		private struct PathRecord
		{
			public Segment2F Start;

			public float Length;

			public ArenaPoint Anchor;

			public byte Kind;

			public byte Closed;

			public ushort Count;

			public ushort Extra;

			public AlignmentCode Flags;
		}

		private struct CurveRecord
		{
			public ArenaPoint Start;

			public ArenaPoint End;

			public float Weight;

			public ArenaPoint Control;

			public ushort Left;

			public ushort Right;

			public ushort Top;

			private ushort pad0;
		}

		private struct CircleRecord
		{
			public ArenaPoint Origin;

			public float Scale;

			public ushort Left;

			public ushort Top;

			public ushort Right;

			private ushort pad0;
		}

		/// <summary>
		/// Matches the GetBounds(Matrix2D) methods of the holder classes above, so any of them can
		/// be bound to it as a method group.
		/// </summary>
		private delegate Rect2D BoundsGetter(Matrix2D transform);

		private struct PatternRecord
		{
			public ArenaPoint Origin;

			public float Width;

			public float Height;

			public float Angle;

			public float Skew;

			public float Scale;

			public float Opacity;

			public ushort Left;

			public ushort Top;

			public ushort Right;

			public ushort Bottom;

			public ushort Layer;

			public ushort Group;

			public PatternCode Flags;

			private byte pad0;

			private byte pad1;

			private byte pad2;
		}

		private struct FileHeader2
		{
			public ushort Vertex;

			public ushort Face;

			public uint Id;

			public ushort Kind;

			private ushort pad0;
		}

		private struct LinkRecord
		{
			public ArenaPoint Origin;

			public float Width;

			public float Height;

			public ushort Target;

			public LineFlags Kind;

			private byte pad0;
		}

		private struct ArcDimensionRecord
		{
			public ArenaPoint Origin;

			public ArenaPoint Size;

			public float Angle;

			public ArenaPoint Anchor;

			public float Left;

			public float Top;

			public float Right;

			public float Bottom;

			public float Margin;

			public float Padding;

			public ArenaPoint Corner;

			public ArenaPoint Edge;

			public ArenaPoint Inner;

			public ArenaPoint Outer;

			public ArenaPoint Shadow;

			public ArenaPoint Glow;

			public Segment2F Mesh;

			public float Weight;

			public ArenaPoint Tint;

			public ushort Cols;

			public ushort Rows;

			public ushort Depth;

			public ushort Level;

			public ushort Order;

			public ushort Index;

			public ushort Kind;

			public byte Style;

			public byte Extra;

			public ushort Count;

			public ushort Flags;

			public TerminalFlags Payload;
		}

		private struct PolygonRecord
		{
			public ushort First;

			public ushort Second;

			public ushort Third;

			public ushort Fourth;
		}

		private struct GradientRecord2
		{
			public ArenaPoint Origin;

			public ArenaPoint Size;

			public uint Start;

			public uint Length;

			public GradientKind Kind;

			private byte pad0;

			private byte pad1;

			private byte pad2;
		}

		/// <summary>
		/// Many names share a value. Visible and Filled are both 1, Locked and Stroked both 2, and
		/// None, Empty and Zero all 0. Reserved26 and Reserved27 are both 805306368, which is
		/// Reserved24 | Reserved25, and Reserved31 is Reserved29 | Reserved30. AllFlags (31) covers
		/// only the five low bits Visible to Printable. Formatting such a value as text may show
		/// any of its names.
		/// </summary>
		[Flags]
		private enum TerminalFlags : uint
		{
			None = 0u,

			Visible = 1u,

			Locked = 2u,

			Selected = 4u,

			Hidden = 8u,

			Printable = 16u,

			Filled = 1u,

			Stroked = 2u,

			Solid = 3u,

			Dashed = 4u,

			Bold = 5u,

			Italic = 6u,

			Underline = 7u,

			Strike = 8u,

			Shadow = 9u,

			Glow = 10u,

			Mesh = 11u,

			Frame = 12u,

			Group = 13u,

			Link = 14u,

			Mark = 15u,

			Tag2 = 16u,

			Layer = 17u,

			Lock = 18u,

			Hint = 19u,

			Mask = 20u,

			AllFlags = 31u,

			Reserved16 = 65536u,

			Reserved17 = 131072u,

			Reserved18 = 262144u,

			Reserved19 = 524288u,

			Reserved20 = 1048576u,

			Reserved21 = 2097152u,

			Reserved22 = 4194304u,

			Empty = 0u,

			Reserved24 = 268435456u,

			Reserved25 = 536870912u,

			Reserved26 = 805306368u,

			Reserved27 = 805306368u,

			Zero = 0u,

			Reserved29 = 1073741824u,

			Reserved30 = 2147483648u,

			Reserved31 = 3221225472u
		}

		private struct ImagePreview
		{
			public uint Flags;

			public float Scale;
		}

		private struct HoledHeader
		{
			public ushort First;

			private ushort pad0;
		}

		/// <summary>
		/// Pad fields place Id at offset 4 and make the whole record 12 bytes.
		/// </summary>
		private struct ItemRange
		{
			public ushort Row;

			private ushort pad0;

			public uint Id;

			public ushort Column;

			private ushort pad1;
		}

		private struct LabelRecord
		{
			public Segment2F Brush;

			public float Size;

			public ArenaPoint Origin;

			public byte Align;

			public byte Valign;

			public ushort Left;

			public ushort Top;

			public AlignmentCode Flags;
		}

		private struct RotatedRectRecord
		{
			public Segment2F Brush;

			public float Size;

			public ushort Left;

			public ushort Top;

			public ushort Right;

			private ushort pad0;
		}

		private struct ClassRecord
		{
			public ushort Id;

			public LayerFlags Kind;

			private byte pad0;
		}

		/// <summary>
		/// Two points, 16 bytes, embedded in several records as a start and end pair.
		/// </summary>
		private struct Segment2F
		{
			public ArenaPoint Start;

			public ArenaPoint End;
		}

		private struct PolyCurveRecord
		{
			public ushort First;

			public ushort Second;

			public ushort Third;

			public ushort Fourth;
		}

		/// <summary>
		/// Values cluster by their high four bits: 16 and 17, 32 and 33, then 48, 64, 80 and so on.
		/// Line, Bezier and Polyline are aliases of Dotted (32), DottedAlt (33) and Hatch (80), so
		/// they compare equal to those members.
		/// </summary>
		private enum ExportResult : byte
		{
			None = 0,

			Solid = 16,

			SolidAlt = 17,

			Dotted = 32,

			DottedAlt = 33,

			Dashed = 48,

			DashedAlt = 49,

			DashDot = 64,

			DashDotAlt = 65,

			DashDotDot = 66,

			Custom = 67,

			Hatch = 80,

			HatchAlt = 81,

			Cross = 82,

			CrossAlt = 83,

			Diagonal = 84,

			DiagonalAlt = 85,

			Fine = 86,

			Coarse = 96,

			Wide = 97,

			Narrow = 98,

			Round = 112,

			RoundAlt = 113,

			Square = 114,

			Flat = 128,

			Tapered = 160,

			Line = Dotted,

			Bezier = DottedAlt,

			Polyline = Hatch
		}

		/// <summary>
		/// Bold and Italic are bits, and BoldItalic (3) is their union. Underline (4) and Strike
		/// (8) are bits, and Outline (12) is their union. BoldItalicAlt repeats 3, and Plain and
		/// Regular repeat 0.
		/// </summary>
		[Flags]
		private enum TextAlignmentCode : byte
		{
			None = 0,

			Plain = 0,

			Bold = 1,

			Italic = 2,

			BoldItalic = 3,

			BoldItalicAlt = 3,

			Regular = 0,

			Underline = 4,

			Strike = 8,

			Outline = 12
		}

		private struct GradientRecord
		{
			public ArenaPoint Start;

			public ArenaPoint End;

			public ushort Left;

			public ushort Top;

			public ushort Right;

			private ushort pad0;
		}

		[Flags]
		private enum GradientKind : byte
		{
			None = 0,

			Plain = 0,

			Marked = 1
		}

		private struct FontRecord
		{
			public float Size;

			public float Ascent;

			public float Descent;

			public ArenaPoint Name;

			public ArenaPoint Style;

			public ArenaPoint Weight;

			public float Leading;

			public Segment2F Brush;

			public float Spacing;

			public ArenaPoint Origin;

			public ushort Cols;

			public ushort Rows;

			public ushort Depth;

			public ushort Level;

			public ushort Order;

			public ushort Index;

			public byte Kind;

			public byte Extra;

			public ushort Count;

			public ushort Offset;

			private ushort Reserved;

			public TerminalFlags Payload;
		}

		private struct SpanRecord
		{
			public ushort Start;

			private ushort pad0;
		}

		[Flags]
		private enum FillKind : byte
		{
			None = 0,

			Plain = 0,

			Solid = 1,

			Hatched = 2,

			Gradient = 3,

			Image = 4,

			Pattern = 8
		}

		/// <summary>
		/// Five named words plus 27 reserved words make 32 uints, a 128-byte block when marshalled.
		/// </summary>
		private struct HeaderBlock
		{
			public uint A;

			public uint B;

			public uint C;

			public uint D;

			public uint E;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 27)]
			private uint[] Reserved;
		}

		/// <summary>
		/// Byte codes grouped like ExportResult, with no Flags attribute, so each value is used on
		/// its own.
		/// </summary>
		private enum EdgeKind : byte
		{
			None = 0,

			Single = 16,

			SingleAlt = 17,

			Double = 32,

			DoubleAlt = 33,

			Triple = 34,

			Quad = 48
		}

		private struct IndexRecord
		{
			public ushort Index;

			private ushort pad0;
		}

		[Flags]
		private enum BitmapFlags : byte
		{
			None = 0,

			Round = 1
		}

		/// <summary>
		/// Pen is stored as a one-byte ExportResult code, so Kind and Pen together occupy 2 bytes
		/// before the 2-byte Count.
		/// </summary>
		private struct ElementRecord
		{
			public uint Id;

			public byte Kind;

			public ExportResult Pen;

			public ushort Count;

			public Segment2F Brush;
		}

		private struct RectRecord2
		{
			public Segment2F Brush;

			public ushort Left;

			public ushort Top;

			public ushort Right;

			private ushort pad0;
		}

		/// <summary>
		/// Values are not contiguous (64, 80 to 82, 128, 132, 136), so casting an arbitrary byte
		/// may produce an unnamed ElementId.
		/// </summary>
		private enum ElementId : byte
		{
			Circle = 64,

			Square = 80,

			SquareAlt = 81,

			Triangle = 82,

			Diamond = 128,

			Cross = 132,

			Star = 136
		}

		[Flags]
		private enum LayerFlags : byte
		{
			None = 0,

			Visible = 1
		}

		[Flags]
		private enum SegmentFlags : byte
		{
			None = 0,

			Visible = 1
		}

		private struct SkewRecord
		{
			public ArenaPoint Origin;

			public float Width;

			public float Height;

			public ArenaPoint Anchor;

			public float Angle;

			public ushort Kind;

			private ushort pad0;
		}

		/// <summary>
		/// Left, Center, Right and Justify step by 16. The Alt members add 1 to their base value.
		/// </summary>
		private enum AlignKind : byte
		{
			None = 0,

			Left = 16,

			Center = 32,

			CenterAlt = 33,

			Right = 48,

			RightAlt = 49,

			Justify = 64
		}

		private struct DashRecord
		{
			public ArenaPoint Start;

			public ArenaPoint End;

			public float Length;

			public ushort Count;

			public byte Kind;

			public FillKind Flags;
		}

		private struct MarkerRecord
		{
			public ArenaPoint Brush;

			public ushort Width;

			public LineFlags Kind;

			private byte Reserved;
		}
	}
}

/// <summary>
/// Applies one ElementOperation to a single element at a time, drawing the optional modifier from
/// the iterator it was created with.
/// </summary>
internal sealed class ElementOperationRunner
{
	public readonly ElementIterator Iterator;

	/// <summary>
	/// Must be assigned before Run is called, since Run dereferences it directly.
	/// </summary>
	public Element CurrentElement;

	internal ElementOperationRunner(ElementIterator iterator)
	{
		Iterator = iterator;
	}

	/// <summary>
	/// Returns whatever the element's Operate reports for this operation.
	/// </summary>
	public bool Run(ElementOperation operation, bool useModifier)
	{
		// A modifier is requested from the iterator on every call where useModifier is true.
		// Otherwise null is passed, and Operate receives no modifier.
		OperationElementModifier modifier = useModifier ? Iterator.GetOperationModifier() : null;
		return CurrentElement.Operate(operation, modifier);
	}
}
