using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using CyteNo.TrendX.VisualModel.FileConverters.ArenaXUtility;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	/// <summary>
	/// The exporter's state and the helpers that write its records: fields set up for one export, the
	/// tables' index maps, the cached selectors, and the conversions to the file's single-precision values.
	/// </summary>
	public sealed partial class ArenaX2DModelExporter
	{
		/// <summary>
		/// The record format version written into the header; <see cref="ArenaX2DUtility"/> reads it back.
		/// </summary>
		private const uint formatVersion = ArenaX2DUtility.formatVersion;

		/// <summary>The name of the file type in a file dialog's filter.</summary>
		public static readonly string FileFilterName = "ArenaX2D file format";

		/// <summary>The extension of an exported file, without the dot.</summary>
		public static readonly string FileExtension = "a2d";

		private static readonly string commandName = "ArenaX2DModelExport";

		/// <summary>The pattern code of each pattern type, in the order <see cref="Pattern2DMaterialTypes.Values"/> lists them.</summary>
		private static readonly Dictionary<Pattern2DMaterialType, PatternCode> patternCodes =
			Pattern2DMaterialTypes.Values.Select((type, index) => new KeyValuePair<Pattern2DMaterialType, PatternCode>(type, (PatternCode)index)).ToDictionary(pair => pair.Key, pair => pair.Value);

		/// <summary>
		/// The code of each point type of a poly-curve: the high four bits name the edge the point starts
		/// (line, arc, elliptical arc, Bézier), the low bit the other direction; a control point has none.
		/// </summary>
		private static readonly Dictionary<PolyCurvePointType2D, AlignKind> pointCodeMap = new Dictionary<PolyCurvePointType2D, AlignKind>
		{
			{ PolyCurvePointType2D.Control, AlignKind.None },
			{ PolyCurvePointType2D.Line, AlignKind.Left },
			{ PolyCurvePointType2D.NegativeArc, AlignKind.Center },
			{ PolyCurvePointType2D.PositiveArc, AlignKind.CenterAlt },
			{ PolyCurvePointType2D.NegativeEllipticalArc, AlignKind.Right },
			{ PolyCurvePointType2D.PositiveEllipticalArc, AlignKind.RightAlt },
			{ PolyCurvePointType2D.Bezier, AlignKind.Justify },
		};

		private readonly string author;
		private readonly string organization;
		private Section section;
		private ElementRenderOrder elementRenderOrder;

		/// <summary>The file being written.</summary>
		private BinaryWriter writer3;

		/// <summary>One element's record, written into <see cref="buffer"/> before its header is known.</summary>
		private MemoryStream buffer;
		private BinaryWriter writer;

		/// <summary>One material's record, written into <see cref="materialStream"/> behind its header.</summary>
		private MemoryStream materialStream;
		private BinaryWriter writer2;

		/// <summary>The sheet rectangle; infinite lines are clipped to it, and elements outside it are left out.</summary>
		private Rect2D bounds;

		private GetBoundsElementOperation boundsOperation;
		private ChangeCoordinateSystem2DElementOperation changeCoordinateSystemOperation;
		private GetMaterial2DElementOperation materialOperation;

		/// <summary>Whether a pen colour missing from the palette leaves the element without a colour (the section's elements) rather than taking the first.</summary>
		private bool isPrepared;

		/// <summary>The record of no material; the writers compare against this very array.</summary>
		private byte[] blankBytes;

		/// <summary>Layer key to the index of its layer record.</summary>
		private ColorIndexMap context;

		private Dictionary<uint, ushort> penColorIndices;
		private Dictionary<uint, ushort> diagramPenIndicesDictionary;
		private Dictionary<uint, ushort> diagramPenWidthIndicesDictionary;
		private Dictionary<uint, ushort> symbolIndices;
		private Dictionary<string, ushort> textIndices;

		/// <summary>Image key of the model's image map to the slot of its data.</summary>
		private Dictionary<uint, int> indexByKey;

		/// <summary>Order of an image element to the slot of its data.</summary>
		private Dictionary<int, int> indexByImageKey;

		/// <summary>Slot of image data to its index in the file's image table.</summary>
		private Dictionary<int, ushort> shortIndexByInt;
		private int imageCount;
		private int imageCursor;

		private static Func<ElementIterator, uint?> orderKeyGetterFirst;
		private static Func<ElementIterator, uint?> orderKeyGetterSecond;
		private static Func<ElementIterator, uint?> orderKeyGetterThird;
		private static Func<ElementId, int, IndexedItem<ElementId, int>> selectKeyFunc;
		private static Func<IndexedItem<ElementId, int>, ElementId> keySelectorFunc;
		private static Func<IndexedItem<ElementId, int>, int> valueSelectorFunc;
		private static Func<ElementId, byte> byteSelectorFunc;
		private static Func<Vector2, ArenaPoint> pointConverter;
		private static Func<Vector2, ArenaPoint> pointSelector;
		private static Func<Vector2, ArenaPoint> vectorItemSelector;
		private static Func<Material, bool> materialFilter2;
		private static Func<LineRecord, ArenaPoint> lineDescriptorSelector;
		private static Func<LineRecord, float> lineOffsetSelector;
		private static Func<LineRecord, float> linePitchSelector;
		private static Func<LineRecord, ushort> penThicknessSelector;
		private static Func<LineRecord, ushort> dashStyleSelector;
		private static Func<LineRecord, ushort> penColorSelector;
		private static Func<Table2DElement.CellItem, bool> cellItemFilter;
		private static Func<Table2DElement.CellItem, uint> cellItemCodeSelector;
		private static Func<uint, uint> codeTransform;
		private static Func<RotatedRect2D, ArenaPoint> rectItemSelector;
		private static Func<Table2DElement.CellItem, ushort> cellItemShortSelector;
		private static Func<uint, bool> uintPredicate;
		private static Func<ushort, bool> ushortPredicate;
		private static Func<double, float> rowHeightConverter;
		private static Func<double, float> columnWidthConverter;
		private static Func<Table2DElement.CellItem, ushort> cellItemKeySelector;
		private static Func<Table2DElement.CellItem, ushort> cellItemIdSelector;
		private static Func<Table2DElement.CellItem, byte> cellItemByteSelector;

		private readonly List<string> warnings = new List<string>();

		/// <summary>
		/// The warnings of the last <see cref="Export"/>: each limit of the format that the export passed and went on
		/// (a count or an index beyond its field), the element's or material's name in place of <c>{0}</c>.
		/// </summary>
		public IList<string> Warnings
		{
			get { return this.warnings.AsReadOnly(); }
		}

		/// <summary>Records a warning in <see cref="Warnings"/>; the export goes on.</summary>
		private void ReportWarning(string message, object source)
		{
			this.warnings.Add(string.Format(message, source));
		}

		/// <summary>Stops the export with a <see cref="FileFormatException"/>; an exception given as the source is kept as its cause.</summary>
		private static void ReportError(string message, object source)
		{
			Exception exception = source as Exception;
			if (exception != null)
				throw new FileFormatException(message, exception);
			ThrowFormatError(message, source);
		}

		/// <summary>The marshalled bytes of a record.</summary>
		private static byte[] ToBytes<T>(T item)
		{
			byte[] data = new byte[Marshal.SizeOf(typeof(T))];
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				Marshal.StructureToPtr(item, handle.AddrOfPinnedObject(), false);
			}
			finally
			{
				handle.Free();
			}
			return data;
		}

		/// <summary>Writes a record.</summary>
		private static void Write<T>(BinaryWriter output, T item)
		{
			output.Write(ToBytes(item));
		}

		/// <summary>
		/// Writes an array of records, padded with zeros to a multiple of four bytes; null or empty writes nothing.
		/// </summary>
		/// <returns>The bytes written, padding included.</returns>
		private static uint Write<T>(BinaryWriter output, T[] items)
		{
			if (items == null || items.Length == 0)
				return 0;
			int size = Marshal.SizeOf(typeof(T)) * items.Length;
			byte[] data = new byte[(size + 3) / 4 * 4];
			GCHandle handle = GCHandle.Alloc(items, GCHandleType.Pinned);
			try
			{
				Marshal.Copy(handle.AddrOfPinnedObject(), data, 0, size);
			}
			finally
			{
				handle.Free();
			}
			output.Write(data);
			return (uint)data.Length;
		}

		/// <summary>
		/// The UTF-8 bytes of a text in a fixed-length field of a record (the field's SizeConst), cut or padded with zeros.
		/// </summary>
		private static void ConvertStringToByteArray(string value, Type structType, string fieldName, out byte[] bytes)
		{
			FieldInfo field = structType.GetField(fieldName);
			var marshalAs = (MarshalAsAttribute)Attribute.GetCustomAttribute(field, typeof(MarshalAsAttribute));
			bytes = new byte[marshalAs.SizeConst];
			if (value == null)
				return;
			byte[] valueBytes = Encoding.UTF8.GetBytes(value);
			Array.Copy(valueBytes, bytes, System.Math.Min(valueBytes.Length, bytes.Length));
		}

		private static float ToFloat(double value)
		{
			return (float)value;
		}

		private static ArenaPoint ToArenaPoint(Vector2 value)
		{
			ArenaPoint point = default(ArenaPoint);
			point.X = (float)value.X;
			point.Y = (float)value.Y;
			return point;
		}

		/// <summary>An angle range (an arc's trim) as its start and its size.</summary>
		private static ArenaPoint ToArenaPoint(AngleRange value)
		{
			ArenaPoint point = default(ArenaPoint);
			point.X = (float)value.Start;
			point.Y = (float)value.Size;
			return point;
		}

		/// <summary>A rectangle as its origin and its size (not its far corner).</summary>
		private Segment2F ConvertRect(Rect2D rect)
		{
			Segment2F segment = default(Segment2F);
			segment.Start = ToArenaPoint(rect.Origin);
			segment.End = ToArenaPoint(rect.Size);
			return segment;
		}

		/// <summary>
		/// The vertices of a poly-curve and their point codes; false when the curve has fewer than two points.
		/// </summary>
		private bool ConvertCurvePoints(Element element, PolyCurvePoint2D[] curvePoints, out ArenaPoint[] points, out byte[] pointTypes)
		{
			points = null;
			pointTypes = null;
			if (curvePoints == null || curvePoints.Length < 2)
				return false;
			if (curvePoints.Length > ushort.MaxValue)
				ReportError("M:CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D.ArenaX2DModelExporter.Ignored", element);
			points = curvePoints.Select(GetCurvePosition).ToArray();
			pointTypes = curvePoints.Select(GetCurveType).ToArray();
			return true;
		}
	}
}
