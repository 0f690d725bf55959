using System;
using System.Collections.Generic;
using System.Text;
using CyteNo.TrendX.DataConverter;

/// <summary>
/// The element converters of the native ElriZa drawing (the part of the mixed build whose bodies
/// were native): each reader turns one native element (its body, the header the iterator copied
/// into the converter, the nesting depth) into a dc element, each writer lays a dc element out as
/// a native body at the writer's +4 and its header at +4648. The body layouts are given in
/// NativeStructures.cs.
/// </summary>
internal partial class Module1
{
	/// <summary>Size of the body that a writer lays out at +4 of the writer.</summary>
	internal const uint WriterBodySize = 256;

	internal const int WriterHeaderOffset = 4648;

	#region Shared parts

	/// <summary>
	/// Fills the element header and depth and gives the pen: thickness, dash style and colour after
	/// the parameters' maps, with the high bits that the header keeps in its extension.
	/// </summary>
	private unsafe static void ReadHeader(aj* converter, uint depth, ᨾ* header, dcElement element, out uint thickness, out uint dashStyle, out uint color)
	{
		aj.ᜁ pen;
		ConvertHeader((aj.ᜀ*)converter, header, ref element.Header, &pen);
		element.ElementDepth = (int)depth;
		uint extension = *(uint*)((nint)(&pen) + 12);
		thickness = *(uint*)(&pen) + ((extension & 0xFFFF) >> 8) * 32;
		dashStyle = *(uint*)((nint)(&pen) + 4) + (extension >> 16) * 64;
		color = *(uint*)((nint)(&pen) + 8);
	}

	/// <summary>
	/// Lays out the header the way WritePolyline does: layer, user layer, colour, dash style and
	/// thickness, the high bits of the last two in the extension at +7.
	/// </summary>
	internal unsafe static void WriteHeader(bp* writer, dcElementHeader elementHeader, uint color, uint dashStyle, uint thickness)
	{
		ᨾ* header = (ᨾ*)((nint)writer + WriterHeaderOffset);
		*(short*)header = (short)elementHeader.Layer;
		*(short*)((nint)header + 2) = (short)elementHeader.UserLayer0;
		ᨾ* extension = (ᨾ*)((nint)header + 7);
		*(int*)extension = 0;
		*(sbyte*)((nint)header + 5) = (sbyte)ConvertDashStyle(dashStyle, (uint*)extension);
		*(sbyte*)((nint)header + 4) = (sbyte)color;
		byte value;
		if (thickness >= 32)
		{
			*(int*)extension += ((int)thickness >> 5) * 256;
			value = (byte)(thickness & 0x1F);
		}
		else
		{
			value = (byte)thickness;
		}
		*(byte*)((nint)header + 6) = value;
	}

	/// <summary>The body of the writer, cleared.</summary>
	private unsafe static byte* Body(bp* writer)
	{
		byte* body = (byte*)((nint)writer + 4);
		new Span<byte>(body, (int)WriterBodySize).Clear();
		return body;
	}

	/// <summary>A fill of four uints: type (3 when filled), pattern, peak and base colour.</summary>
	private unsafe static dcMaterial ReadMaterial(byte* fill)
	{
		if (*(uint*)fill != 3)
			return null;
		uint peak = ColorRefToArgb(*(uint*)(fill + 8));
		uint baseColor = *(uint*)(fill + 12);
		if (baseColor == 0)
			return new dcSolidMaterial(peak);
		return new dcGradient2DMaterial(dcGradient2DMaterialType.Linear, ColorRefToArgb(baseColor), peak, 0.5f, 0.0);
	}

	private unsafe static void WriteMaterial(bp* writer, byte* fill, dcMaterial material)
	{
		ConvertMaterial(writer, material, (uint*)fill, (uint*)(fill + 4), (uint*)(fill + 8), (uint*)(fill + 12));
	}

	/// <summary>An 8-bit string in native memory, as ConvertNamedGroup reads them.</summary>
	internal unsafe static int WriteString(string text)
	{
		if (text == null)
			return 0;
		byte[] bytes = Encoding.Default.GetBytes(text);
		byte* copy = (byte*)Allocate((uint)bytes.Length + 1);
		for (int i = 0; i < bytes.Length; i++)
			copy[i] = bytes[i];
		return (int)copy;
	}

	internal unsafe static string ReadString(int pointer)
	{
		return pointer == 0 ? null : new string((sbyte*)pointer);
	}

	private unsafe static void WriteVector(byte* target, dcVector2 vector)
	{
		*(double*)target = vector.X;
		*(double*)(target + 8) = vector.Y;
	}

	private unsafe static dcVector2 ReadVector(byte* source)
	{
		dcVector2 vector = default(dcVector2);
		vector.X = *(double*)source;
		vector.Y = *(double*)(source + 8);
		return vector;
	}

	private unsafe static void WriteLine(byte* target, dcLine2D line)
	{
		WriteVector(target, line.Origin);
		WriteVector(target + 16, line.Vector);
	}

	private unsafe static void WriteRotatedRect(byte* target, dcRotatedRect2D rect)
	{
		WriteVector(target, rect.Origin);
		WriteVector(target + 16, rect.Size);
		*(double*)(target + 32) = rect.Angle;
	}

	private unsafe static void WriteEllipse(byte* target, dcEllipse2D ellipse)
	{
		WriteVector(target, ellipse.Center);
		WriteVector(target + 16, ellipse.Radius);
		*(double*)(target + 32) = ellipse.Angle;
	}

	private unsafe static void WriteEllipticalArc(byte* target, dcEllipticalArc2D arc)
	{
		WriteVector(target, arc.Center);
		WriteVector(target + 16, arc.Radius);
		*(double*)(target + 32) = arc.Angle;
		*(double*)(target + 40) = arc.Trim.Origin;
		*(double*)(target + 48) = arc.Trim.Size;
	}

	/// <summary>Points as a count at +0 and a native buffer at +4.</summary>
	private unsafe static void WritePoints(byte* target, dcVector2[] points)
	{
		int count = points == null ? 0 : points.Length;
		*(int*)target = count;
		if (count > 0)
		{
			n* buffer = (n*)Allocate((uint)count * 16);
			ᜀ(points, buffer, (uint)count);
			*(int*)(target + 4) = (int)buffer;
		}
	}

	private unsafe static void WriteCurvePoints(byte* target, dcPolyCurvePoint2D[] points)
	{
		int count = points == null ? 0 : points.Length;
		*(int*)target = count;
		if (count > 0)
		{
			bn* buffer = (bn*)Allocate((uint)count * 17);
			ᜀ(points, buffer, (uint)count);
			*(int*)(target + 4) = (int)buffer;
		}
	}

	private unsafe static dcPolyCurveArea2D ReadCurveArea(byte* source)
	{
		return ToPolyCurveArea((bn*)*(int*)(source + 4), *(uint*)source);
	}

	private static dcElementUniform ToUniform(uint flags)
	{
		dcElementUniform uniform = dcElementUniform.None;
		if ((flags & 1) != 0)
			uniform |= dcElementUniform.PenColor;
		if ((flags & 2) != 0)
			uniform |= dcElementUniform.PenDashStyle;
		if ((flags & 4) != 0)
			uniform |= dcElementUniform.PenThickness;
		return uniform;
	}

	private static uint ToUniformFlags(dcElementUniform uniform)
	{
		return ((uniform & dcElementUniform.PenColor) != 0 ? 1u : 0u)
			| ((uniform & dcElementUniform.PenDashStyle) != 0 ? 2u : 0u)
			| ((uniform & dcElementUniform.PenThickness) != 0 ? 4u : 0u);
	}

	/// <summary>Bits of ToDimensionComponents for the components of a dc dimension.</summary>
	private static uint ToComponentFlags(dcDimensionComponents2D components)
	{
		uint flags = 0;
		if ((components & dcDimensionComponents2D.Reference0) != 0) flags |= 1;
		if ((components & dcDimensionComponents2D.Reference1) != 0) flags |= 2;
		if ((components & dcDimensionComponents2D.Terminal0) != 0) flags |= 4;
		if ((components & dcDimensionComponents2D.Terminal1) != 0) flags |= 8;
		if ((components & dcDimensionComponents2D.DimensionLine) != 0) flags |= 0x10;
		if ((components & dcDimensionComponents2D.Text) != 0) flags |= 0x80;
		if ((components & dcDimensionComponents2D.Leader) != 0) flags |= 0x1000;
		return flags;
	}

	/// <summary>The dimension text: a string at +0, its frame at +8 and the font size at +48.</summary>
	private unsafe static dcText2DElementComponent ReadDimensionText(byte* source)
	{
		dcText2DElementComponent text = default(dcText2DElementComponent);
		text.Text = ReadString(*(int*)source);
		text.AlignmentRect = ToRotatedRect((ᤁ*)(source + 8));
		text.Font.Size = *(double*)(source + 48);
		text.Alignment = dcTextAlignment.BottomCenter;
		return text;
	}

	private unsafe static void WriteDimensionText(byte* target, dcText2DElementComponent text)
	{
		*(int*)target = WriteString(text.Text);
		WriteRotatedRect(target + 8, text.AlignmentRect);
		*(double*)(target + 48) = text.Font.Size;
	}

	private unsafe static double StyleScale(aj* converter)
	{
		return GetParameters((ᡃ*)converter).Scaled;
	}

	#endregion

	#region Copies

	internal unsafe static void ᜀ(dcVector2[] points, n* buffer, uint count)
	{
		for (uint i = 0; i < count; i++)
			WriteVector((byte*)buffer + i * 16, points[i]);
	}

	internal unsafe static void ᜀ(dcVector2[] points, ឆ* buffer, uint count)
	{
		ᜀ(points, (n*)buffer, count);
	}

	/// <summary>Each point takes 17 bytes: its flag (ToNativePointFlags), then X and Y.</summary>
	internal unsafe static void ᜀ(dcPolyCurvePoint2D[] points, bn* buffer, uint count)
	{
		for (uint i = 0; i < count; i++)
		{
			byte* record = (byte*)buffer + i * 17;
			*record = ToNativePointFlags(points[i].Type);
			WriteVector(record + 1, points[i].Position);
		}
	}

	#endregion

	#region Readers

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, y* data)
	{
		var element = new dcDot2DElement();
		ReadHeader(converter, depth, header, element, out _, out _, out element.PenColor);
		element.Point = ReadVector((byte*)data);
		element.MarkerType = (dcMarkerType)(*(byte*)((nint)data + 16));
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, z* data, ᨶ* style)
	{
		var element = new dcLineDimension2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		byte* body = (byte*)data;
		element.Line = ToLine((l*)body);
		SetTerminal(ref element.Terminal0, *(ushort*)(body + 32), style, StyleScale(converter));
		SetTerminal(ref element.Terminal1, *(ushort*)(body + 34), style, StyleScale(converter));
		element.Component = ToDimensionComponents(*(uint*)(body + 36));
		element.Text = ReadDimensionText(body + 40);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, aa* data)
	{
		var element = new dcLine2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.Line = ToLine((l*)data);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ab* data, ᨶ* style)
	{
		var element = new dcArcDimension2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		byte* body = (byte*)data;
		element.EllipticalArc = ToEllipticalArc((bl*)body);
		SetTerminal(ref element.Terminal0, *(ushort*)(body + 56), style, StyleScale(converter));
		SetTerminal(ref element.Terminal1, *(ushort*)(body + 58), style, StyleScale(converter));
		element.Component = ToDimensionComponents(*(uint*)(body + 60));
		element.Text = ReadDimensionText(body + 64);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ac* data)
	{
		var element = new dcCircle2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.Circle = ToCircle((m*)data);
		element.Material = ReadMaterial((byte*)data + 24);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᡎ* data)
	{
		var element = new dcArc2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.Arc = ToArc((ᢨ*)data);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ae* data)
	{
		var element = new dcEllipse2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.Ellipse = ToEllipse((bk*)data);
		element.Material = ReadMaterial((byte*)data + 40);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᩄ* data)
	{
		var element = new dcEllipticalArc2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.EllipticalArc = ToEllipticalArc((bl*)data);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᢄ* data)
	{
		var element = new dcRect2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.Rect.Origin = ReadVector((byte*)data);
		element.Rect.Size = ReadVector((byte*)data + 16);
		element.Material = ReadMaterial((byte*)data + 32);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, s* data)
	{
		var element = new dcPolyline2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.Polyline = ToPolyline((n*)*(int*)((nint)data + 4), *(uint*)data);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ag* data)
	{
		var element = new dcPolygon2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.Polygon = ToPolygon((n*)*(int*)((nint)data + 4), *(uint*)data);
		element.Material = ReadMaterial((byte*)data + 8);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, t* data)
	{
		var element = new dcPolyBezier2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.PolyBezier = ToPolyBezier((ឆ*)*(int*)((nint)data + 4), *(uint*)data);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ah* data)
	{
		var element = new dcPolyBezierArea2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.PolyBezierArea = ToPolyBezierArea((ឆ*)*(int*)((nint)data + 4), *(uint*)data);
		element.Material = ReadMaterial((byte*)data + 8);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᨷ* data)
	{
		var element = new dcPolyCurve2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.PolyCurve = ToPolyCurve((bn*)*(int*)((nint)data + 4), *(uint*)data);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᜫ* data)
	{
		var element = new dcPolyCurveArea2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.PolyCurveArea = ReadCurveArea((byte*)data);
		element.Material = ReadMaterial((byte*)data + 8);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, bf* data)
	{
		var element = new dcRotatedRect2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.RotatedRect = ToRotatedRect((ᤁ*)data);
		element.Material = ReadMaterial((byte*)data + 40);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᩑ* data)
	{
		var element = new dcBezier2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.Bezier = ToBezier((bm*)data);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᡜ* data)
	{
		var element = new dcMarker2DElement();
		ReadHeader(converter, depth, header, element, out _, out _, out element.PenColor);
		element.Point = ReadVector((byte*)data);
		element.Size = *(double*)((nint)data + 16);
		element.Angle = *(double*)((nint)data + 24);
		element.MarkerType = (dcMarkerType)(*(byte*)((nint)data + 32));
		return element;
	}

	/// <summary>
	/// A text; <paramref name="fitsAll"/> (the converter's flag at +61) makes every text fit its
	/// frame.
	/// </summary>
	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ai* data, sbyte fitsAll)
	{
		var element = new dcText2DElement();
		ReadHeader(converter, depth, header, element, out _, out _, out element.Font.PenColor);
		byte* body = (byte*)data;
		element.AlignmentRect = ToRotatedRect((ᤁ*)body);
		element.Font.Size = *(double*)(body + 40);
		element.Font.Stretch = *(double*)(body + 48);
		element.Font.Spacing = *(double*)(body + 56);
		element.Font.LineSpacing = *(double*)(body + 64);
		element.Font.Orientation = *(double*)(body + 72);
		element.Text = ReadString(*(int*)(body + 80));
		element.Font.FamilyName = ReadString(*(int*)(body + 84));
		element.Font.Style = (dcFontStyle)body[88];
		element.Alignment = (dcTextAlignment)body[89];
		element.FitsAlignmentRect = body[90] != 0 || fitsAll != 0;
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᦁ* data)
	{
		var element = new dcLeaderDimension2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		byte* body = (byte*)data;
		element.Polyline = ToPolyline((n*)*(int*)(body + 4), *(uint*)body);
		element.Terminal.Type = ToTerminalType((ᨳ)(*(ushort*)(body + 8)));
		element.Component = ToDimensionComponents(*(uint*)(body + 12));
		element.Text = ReadDimensionText(body + 16);
		element.TextFrame.Ellipse = ToEllipse((bk*)(body + 72));
		element.TextFrame.PenThickness = *(uint*)(body + 112);
		element.TextFrame.PenDashStyle = *(uint*)(body + 116);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᥲ* data)
	{
		var element = new dcHoledPolyCurveArea2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		byte* body = (byte*)data;
		element.HoledPolyCurveArea.Frame = ReadCurveArea(body);
		int holeCount = *(int*)(body + 8);
		element.HoledPolyCurveArea.Holes = new dcPolyCurveArea2D[holeCount];
		element.HolePens = new dcHoledPolyCurveArea2DElement.HolePen[holeCount];
		for (int i = 0; i < holeCount; i++)
		{
			element.HoledPolyCurveArea.Holes[i] = ReadCurveArea((byte*)*(int*)(body + 12) + i * 8);
			element.HolePens[i].IsVisible = true;
			element.HolePens[i].Thickness = element.PenThickness;
			element.HolePens[i].DashStyle = element.PenDashStyle;
			element.HolePens[i].Color = element.PenColor;
		}
		element.Material = ReadMaterial(body + 16);
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᣚ* data)
	{
		var element = new dcClothoid2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		byte* body = (byte*)data;
		element.Clothoid.Origin = ReadVector(body);
		element.Clothoid.Angle = *(double*)(body + 16);
		element.Clothoid.Parameter = *(double*)(body + 24);
		element.Clothoid.StartLength = *(double*)(body + 32);
		element.Clothoid.EndLength = *(double*)(body + 40);
		element.Clothoid.IsPositive = body[48] != 0;
		return element;
	}

	/// <summary>
	/// A solid area: a polygon filled with its own colour, or with <paramref name="fixedColor"/>
	/// when the drawing fixes the fill colour.
	/// </summary>
	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᝰ* data, uint* fixedColor)
	{
		var element = new dcPolygon2DElement();
		ReadHeader(converter, depth, header, element, out element.PenThickness, out element.PenDashStyle, out element.PenColor);
		element.Polygon = ToPolygon((n*)*(int*)((nint)data + 4), *(uint*)data);
		element.Material = new dcSolidMaterial(ColorRefToArgb(fixedColor != null ? *fixedColor : *(uint*)((nint)data + 8)));
		return element;
	}

	/// <summary>An image that the drawing links: it goes to the parameters' images, not to the elements.</summary>
	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᡄ* data)
	{
		ConverterParameters parameters = GetParameters((ᡃ*)converter);
		var image = new ConverterImageInfo(parameters);
		image.Path = ReadString(*(int*)data);
		image.Layer = *(ushort*)header;
		image.AlignmentRect = ToRotatedRect((ᤁ*)((nint)data + 8));
		image.ResolveLayer();
		parameters.Images.Add(image);
		return null;
	}

	/// <summary>A raster image held in the drawing: it goes to the parameters' rasters.</summary>
	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᦠ* data)
	{
		ConverterParameters parameters = GetParameters((ᡃ*)converter);
		byte* body = (byte*)data;
		var raster = new ConverterRasterInfo();
		raster.Blob = new byte[*(int*)body];
		for (int i = 0; i < raster.Blob.Length; i++)
			raster.Blob[i] = ((byte*)*(int*)(body + 4))[i];
		raster.ImageType = ReadString(*(int*)(body + 8)) ?? "";
		raster.Placement = ToRotatedRect((ᤁ*)(body + 16));
		raster.IsTransparent = (body[56] & 1) != 0;
		raster.IsUniColor = (body[56] & 2) != 0;
		uint layer = *(ushort*)header;
		raster.Layer = parameters.LayersMap.ContainsKey(layer) ? parameters.LayersMap[layer] : layer;
		raster.UserLayer0 = *(ushort*)((nint)header + 2);
		parameters.Rasters.Add(raster);
		return null;
	}

	/// <summary>
	/// A dimension style record: its terminal sizes replace the converter's style (at +62 of the
	/// converter, +50 of its parameters part) for the dimensions after it.
	/// </summary>
	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᠠ* data)
	{
		Buffer.MemoryCopy(data, (byte*)converter + 50, sizeof(ᨶ), sizeof(ᨶ));
		return null;
	}

	private unsafe static void ReadComposite(byte* body, dcCompositeElement element, out dcElementUniform uniform, out dcCoordinateSystem2D coordinateSystem)
	{
		element.Name = ReadString(*(int*)body);
		uniform = ToUniform(*(uint*)(body + 4));
		coordinateSystem.Origin = ReadVector(body + 8);
		coordinateSystem.Scaling = ReadVector(body + 24);
		coordinateSystem.Angle = *(double*)(body + 40);
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ឱ* data)
	{
		var element = new dcGroupElement();
		ReadComposite((byte*)data, element, out element.Uniform, out element.CoordinateSystem);
		element.ElementDepth = (int)depth;
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, w* data)
	{
		var element = new dcFigure2DElement();
		ReadComposite((byte*)data, element, out element.Uniform, out element.CoordinateSystem);
		element.ElementDepth = (int)depth;
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, x* data)
	{
		var element = new dcPart2DElement();
		ReadComposite((byte*)data, element, out element.Uniform, out element.CoordinateSystem);
		element.ElementDepth = (int)depth;
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ad* data)
	{
		var element = new dcCoordinate2DElement();
		ReadComposite((byte*)data, element, out _, out element.CoordinateSystem);
		element.ElementDepth = (int)depth;
		return element;
	}

	internal unsafe static dcElement ᜀ(aj* converter, uint depth, ᨾ* header, ᣡ* data)
	{
		var element = new dcProjectionBase2DElement();
		ReadComposite((byte*)data, element, out _, out element.CoordinateSystem);
		element.ElementDepth = (int)depth;
		return element;
	}

	#endregion

	#region Writers

	internal unsafe static p* ᜀ(bp* writer, dcDot2DElement element)
	{
		byte* body = Body(writer);
		WriteVector(body, element.Point);
		body[16] = (byte)element.MarkerType;
		WriteHeader(writer, element.Header, element.PenColor, 0, 0);
		return (p*)ElementType01();
	}

	internal unsafe static p* ᜀ(bp* writer, dcMarker2DElement element)
	{
		byte* body = Body(writer);
		WriteVector(body, element.Point);
		*(double*)(body + 16) = element.Size;
		*(double*)(body + 24) = element.Angle;
		body[32] = (byte)element.MarkerType;
		WriteHeader(writer, element.Header, element.PenColor, 0, 0);
		return (p*)ElementType18();
	}

	internal unsafe static p* ᜀ(bp* writer, dcLine2DElement element)
	{
		WriteLine(Body(writer), element.Line);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType03();
	}

	internal unsafe static p* ᜀ(bp* writer, dcCircle2DElement element)
	{
		byte* body = Body(writer);
		WriteVector(body, element.Circle.Center);
		*(double*)(body + 16) = element.Circle.Radius;
		WriteMaterial(writer, body + 24, element.Material);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType05();
	}

	internal unsafe static p* ᜀ(bp* writer, dcArc2DElement element)
	{
		byte* body = Body(writer);
		WriteVector(body, element.Arc.Center);
		*(double*)(body + 16) = element.Arc.Radius;
		*(double*)(body + 24) = element.Arc.Trim.Origin;
		*(double*)(body + 32) = element.Arc.Trim.Size;
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType06();
	}

	internal unsafe static p* ᜀ(bp* writer, dcEllipse2DElement element)
	{
		byte* body = Body(writer);
		WriteEllipse(body, element.Ellipse);
		WriteMaterial(writer, body + 40, element.Material);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType07();
	}

	internal unsafe static p* ᜀ(bp* writer, dcEllipticalArc2DElement element)
	{
		WriteEllipticalArc(Body(writer), element.EllipticalArc);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType08();
	}

	internal unsafe static p* ᜀ(bp* writer, dcRect2DElement element)
	{
		byte* body = Body(writer);
		WriteVector(body, element.Rect.Origin);
		WriteVector(body + 16, element.Rect.Size);
		WriteMaterial(writer, body + 32, element.Material);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType09();
	}

	internal unsafe static p* ᜀ(bp* writer, dcRotatedRect2DElement element)
	{
		byte* body = Body(writer);
		WriteRotatedRect(body, element.RotatedRect);
		WriteMaterial(writer, body + 40, element.Material);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType16();
	}

	internal unsafe static p* ᜀ(bp* writer, dcBezier2DElement element)
	{
		byte* body = Body(writer);
		WriteVector(body, element.Bezier.Origin);
		WriteVector(body + 16, element.Bezier.Vector);
		WriteVector(body + 32, element.Bezier.ControlVector0);
		WriteVector(body + 48, element.Bezier.ControlVector1);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType17();
	}

	internal unsafe static p* ᜀ(bp* writer, dcPolygon2DElement element)
	{
		byte* body = Body(writer);
		WritePoints(body, element.Polygon.Points);
		WriteMaterial(writer, body + 8, element.Material);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType11();
	}

	internal unsafe static p* ᜀ(bp* writer, dcPolyBezierArea2DElement element)
	{
		byte* body = Body(writer);
		WritePoints(body, element.PolyBezierArea.Points);
		WriteMaterial(writer, body + 8, element.Material);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType13();
	}

	internal unsafe static p* ᜀ(bp* writer, dcPolyCurveArea2DElement element)
	{
		byte* body = Body(writer);
		WriteCurvePoints(body, element.PolyCurveArea.Points);
		WriteMaterial(writer, body + 8, element.Material);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType15();
	}

	internal unsafe static p* ᜀ(bp* writer, dcText2DElement element)
	{
		byte* body = Body(writer);
		WriteRotatedRect(body, element.AlignmentRect);
		*(double*)(body + 40) = element.Font.Size;
		*(double*)(body + 48) = element.Font.Stretch;
		*(double*)(body + 56) = element.Font.Spacing;
		*(double*)(body + 64) = element.Font.LineSpacing;
		*(double*)(body + 72) = element.Font.Orientation;
		*(int*)(body + 80) = WriteString(element.Text);
		*(int*)(body + 84) = WriteString(element.Font.FamilyName);
		body[88] = (byte)element.Font.Style;
		body[89] = (byte)element.Alignment;
		body[90] = element.FitsAlignmentRect ? (byte)1 : (byte)0;
		WriteHeader(writer, element.Header, element.Font.PenColor, 0, 0);
		return (p*)ElementType19();
	}

	internal unsafe static p* ᜀ(bp* writer, dcLineDimension2DElement element)
	{
		byte* body = Body(writer);
		WriteLine(body, element.Line);
		*(ushort*)(body + 32) = (ushort)ToNativeTerminalType(element.Terminal0.Type);
		*(ushort*)(body + 34) = (ushort)ToNativeTerminalType(element.Terminal1.Type);
		*(uint*)(body + 36) = ToComponentFlags(element.Component);
		WriteDimensionText(body + 40, element.Text);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType02();
	}

	internal unsafe static p* ᜀ(bp* writer, dcArcDimension2DElement element)
	{
		byte* body = Body(writer);
		WriteEllipticalArc(body, element.EllipticalArc);
		*(ushort*)(body + 56) = (ushort)ToNativeTerminalType(element.Terminal0.Type);
		*(ushort*)(body + 58) = (ushort)ToNativeTerminalType(element.Terminal1.Type);
		*(uint*)(body + 60) = ToComponentFlags(element.Component);
		WriteDimensionText(body + 64, element.Text);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType04();
	}

	internal unsafe static p* ᜀ(bp* writer, dcLeaderDimension2DElement element)
	{
		byte* body = Body(writer);
		WritePoints(body, element.Polyline.Points);
		*(ushort*)(body + 8) = (ushort)ToNativeTerminalType(element.Terminal.Type);
		*(uint*)(body + 12) = ToComponentFlags(element.Component);
		WriteDimensionText(body + 16, element.Text);
		WriteEllipse(body + 72, element.TextFrame.Ellipse);
		*(uint*)(body + 112) = element.TextFrame.PenThickness;
		*(uint*)(body + 116) = element.TextFrame.PenDashStyle;
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType20();
	}

	internal unsafe static p* ᜀ(bp* writer, dcHoledPolyCurveArea2DElement element)
	{
		byte* body = Body(writer);
		WriteCurvePoints(body, element.HoledPolyCurveArea.Frame.Points);
		dcPolyCurveArea2D[] holes = element.HoledPolyCurveArea.Holes ?? new dcPolyCurveArea2D[0];
		*(int*)(body + 8) = holes.Length;
		byte* records = (byte*)Allocate((uint)holes.Length * 8);
		for (int i = 0; i < holes.Length; i++)
			WriteCurvePoints(records + i * 8, holes[i].Points);
		*(int*)(body + 12) = (int)records;
		WriteMaterial(writer, body + 16, element.Material);
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType21();
	}

	internal unsafe static p* ᜀ(bp* writer, dcClothoid2DElement element)
	{
		byte* body = Body(writer);
		WriteVector(body, element.Clothoid.Origin);
		*(double*)(body + 16) = element.Clothoid.Angle;
		*(double*)(body + 24) = element.Clothoid.Parameter;
		*(double*)(body + 32) = element.Clothoid.StartLength;
		*(double*)(body + 40) = element.Clothoid.EndLength;
		body[48] = element.Clothoid.IsPositive ? (byte)1 : (byte)0;
		WriteHeader(writer, element.Header, element.PenColor, element.PenDashStyle, element.PenThickness);
		return (p*)ElementType22();
	}

	internal unsafe static p* ᜀ(bp* writer, dcFigure2DElement element)
	{
		byte* body = Body(writer);
		*(int*)body = WriteString(element.Name);
		*(uint*)(body + 4) = ToUniformFlags(element.Uniform);
		WriteVector(body + 8, element.CoordinateSystem.Origin);
		WriteVector(body + 24, element.CoordinateSystem.Scaling);
		*(double*)(body + 40) = element.CoordinateSystem.Angle;
		WriteHeader(writer, element.Header, 0, 0, 0);
		return (p*)ElementType29();
	}

	#endregion
}
