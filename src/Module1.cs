/*
 * Converts drawing elements between native records reached through raw pointers and the managed
 * dc* element model, in both directions. On the read side, CollectElement takes an entry's type
 * and data pointers. ConvertElement matches the type pointer against the descriptors from
 * NativeModule.ElementType and calls a typed overload, and non-null results are appended to a
 * List<dcElement> reached through a GCHandle. The layer, pen color, linetype and pen width maps
 * and the model also sit behind a GCHandle kept in the first four bytes of a root block, so
 * CreateParametersRoot must run before any mapping call and ReleaseParameters after the last one.
 * On the write side, WriteElement picks an overload by exact runtime type; the poly writers shown
 * fill a writer block's count, point buffer and packed header and return the element-type
 * descriptor. Small helpers convert geometry records, terminal types, dash styles, point flags and
 * colors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using CyteNo.TrendX.DataConverter;

internal partial class Module1
{
	/// <summary>
	/// Each accessor returns the descriptor NativeModule.ElementType gives for its index, cast to a
	/// typed pointer. ConvertElement compares these pointers by identity and the write methods
	/// return them, so an accessor's index must match the record kind its consumers read or write.
	/// </summary>
	internal unsafe static ᢧ* ElementType22() { return (ᢧ*)NativeModule.ElementType(22); }

	internal unsafe static ᠢ* ElementType21() { return (ᠢ*)NativeModule.ElementType(21); }

	internal unsafe static ជ* ElementType20() { return (ជ*)NativeModule.ElementType(20); }

	internal unsafe static av* ElementType19() { return (av*)NativeModule.ElementType(19); }

	internal unsafe static ᡮ* ElementType18() { return (ᡮ*)NativeModule.ElementType(18); }

	internal unsafe static aw* ElementType26() { return (aw*)NativeModule.ElementType(26); }

	internal unsafe static ᜦ* ElementType24() { return (ᜦ*)NativeModule.ElementType(24); }

	internal unsafe static ax* ElementType25() { return (ax*)NativeModule.ElementType(25); }

	internal unsafe static ay* ElementType23() { return (ay*)NativeModule.ElementType(23); }

	internal unsafe static ᡝ* ElementType15() { return (ᡝ*)NativeModule.ElementType(15); }

	internal unsafe static ᤎ* PolyCurveElementType() { return (ᤎ*)NativeModule.ElementType(14); }

	internal unsafe static ᦆ* ElementType13() { return (ᦆ*)NativeModule.ElementType(13); }

	internal unsafe static ᨨ* PolyBezierElementType() { return (ᨨ*)NativeModule.ElementType(12); }

	internal unsafe static ᣗ* ElementType11() { return (ᣗ*)NativeModule.ElementType(11); }

	internal unsafe static ᦶ* PolylineElementType() { return (ᦶ*)NativeModule.ElementType(10); }

	internal unsafe static az* ElementType17() { return (az*)NativeModule.ElementType(17); }

	internal unsafe static ᠻ* ElementType16() { return (ᠻ*)NativeModule.ElementType(16); }

	internal unsafe static ba* ElementType08() { return (ba*)NativeModule.ElementType(8); }

	internal unsafe static ᦛ* ElementType07() { return (ᦛ*)NativeModule.ElementType(7); }

	internal unsafe static ᨂ* ElementType32() { return (ᨂ*)NativeModule.ElementType(32); }

	internal unsafe static bb* ElementType09() { return (bb*)NativeModule.ElementType(9); }

	internal unsafe static bc* ElementType06() { return (bc*)NativeModule.ElementType(6); }

	internal unsafe static ᢊ* ElementType05() { return (ᢊ*)NativeModule.ElementType(5); }

	internal unsafe static ᡞ* ElementType04() { return (ᡞ*)NativeModule.ElementType(4); }

	internal unsafe static bd* ElementType03() { return (bd*)NativeModule.ElementType(3); }

	internal unsafe static ᠽ* ElementType02() { return (ᠽ*)NativeModule.ElementType(2); }

	internal unsafe static ᨉ* ElementType33() { return (ᨉ*)NativeModule.ElementType(33); }

	internal unsafe static ᥔ* ElementType01() { return (ᥔ*)NativeModule.ElementType(1); }

	internal unsafe static ᨪ* ElementType30() { return (ᨪ*)NativeModule.ElementType(30); }

	internal unsafe static be* ElementType29() { return (be*)NativeModule.ElementType(29); }

	internal unsafe static ថ* NamedGroupElementType() { return (ថ*)NativeModule.ElementType(28); }

	internal unsafe static ᜀ* ElementType27() { return (ᜀ*)NativeModule.ElementType(27); }

	internal unsafe static r* ElementType31() { return (r*)NativeModule.ElementType(31); }

	/// <summary>
	/// The poly write methods get their point buffers here; they pass uint.MaxValue instead of a
	/// size that would overflow 32 bits.
	/// </summary>
	internal unsafe static void* Allocate(uint size) { return NativeModule.Allocate(size); }

	/// <summary>
	/// Returns its argument unchanged for every value: 0 through 14 are listed one by one and the
	/// default passes anything else through. It is the fallback when LinetypesMap has no entry.
	/// </summary>
	internal static uint ConvertLinetype(uint linetype)
	{
		uint result;
		switch (linetype)
		{
		case 0u:
			result = 0u;
			break;
		case 1u:
			result = 1u;
			break;
		case 2u:
			result = 2u;
			break;
		case 3u:
			result = 3u;
			break;
		case 4u:
			result = 4u;
			break;
		case 5u:
			result = 5u;
			break;
		case 6u:
			result = 6u;
			break;
		case 7u:
			result = 7u;
			break;
		case 8u:
			result = 8u;
			break;
		case 9u:
			result = 9u;
			break;
		case 10u:
			result = 10u;
			break;
		case 11u:
			result = 11u;
			break;
		case 12u:
			result = 12u;
			break;
		case 13u:
			result = 13u;
			break;
		case 14u:
			result = 14u;
			break;
		default:
			result = linetype;
			break;
		}
		return result;
	}

	/// <summary>
	/// Pins nothing; it allocates a normal GCHandle, which keeps parameters alive while only native
	/// memory holds the handle, and stores the handle value as an int in the first four bytes of
	/// root. Every later GetParameters call reads that slot, and ReleaseParameters must be called
	/// once to free it.
	/// </summary>
	internal unsafe static aj.ᜀ* CreateParametersRoot(aj.ᜀ* root, ConverterParameters parameters)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(parameters);
		*(int*)root = (int)handle.ToPointer();
		return root;
	}

	/// <summary>
	/// Reads a packed native header (ushort layer at +0, ushort user layer at +2, pen color byte at
	/// +4, linetype byte at +5, pen width byte at +6, int extension at +7). It fills header and a
	/// pen block laid out as width at +0, linetype at +4, color at +8 and the extension at +12.
	/// </summary>
	internal unsafe static void ConvertHeader(aj.ᜀ* parameters, ᨾ* source, ref dcElementHeader header, aj.ᜁ* pen)
	{
		uint layer;
		// A layer found in LayersMap is replaced by its mapped value; otherwise the raw ushort is
		// kept. Example: with a map {3: 10}, layer 3 becomes 10 and layer 4 stays 4.
		if (GetParameters((ᡃ*)parameters).LayersMap.ContainsKey((uint)(*(ushort*)source)))
		{
			layer = GetParameters((ᡃ*)parameters).LayersMap[(uint)(*(ushort*)source)];
		}
		else
		{
			layer = *(ushort*)source;
		}
		header.Layer = layer;
		// The user layer is copied as is; no map applies to it.
		header.UserLayer0 = (uint)(*(ushort*)((nint)source + 2));
		// The pen color goes through PenColorsMap with the same fallback to the raw byte.
		uint penColor;
		if (GetParameters((ᡃ*)parameters).PenColorsMap.ContainsKey((uint)(*(byte*)((nint)source + 4))))
		{
			penColor = GetParameters((ᡃ*)parameters).PenColorsMap[(uint)(*(byte*)((nint)source + 4))];
		}
		else
		{
			penColor = (uint)(*(byte*)((nint)source + 4));
		}
		*(int*)((nint)pen + 8) = (int)penColor;
		// Unlike color and width, an unmapped linetype goes through ConvertLinetype rather than
		// being copied directly, which gives the same value.
		uint linetype;
		if (GetParameters((ᡃ*)parameters).LinetypesMap.ContainsKey((uint)(*(byte*)((nint)source + 5))))
		{
			linetype = GetParameters((ᡃ*)parameters).LinetypesMap[(uint)(*(byte*)((nint)source + 5))];
		}
		else
		{
			linetype = ConvertLinetype((uint)(*(byte*)((nint)source + 5)));
		}
		*(int*)((nint)pen + 4) = (int)linetype;
		// The pen width is mapped the same way. After it, the four-byte extension at +7 is copied
		// unmapped into the pen block, so any dash-style and thickness bits packed there by the
		// write methods reach the caller intact.
		uint penWidth;
		if (GetParameters((ᡃ*)parameters).PenWidthsMap.ContainsKey((uint)(*(byte*)((nint)source + 6))))
		{
			penWidth = GetParameters((ᡃ*)parameters).PenWidthsMap[(uint)(*(byte*)((nint)source + 6))];
		}
		else
		{
			penWidth = (uint)(*(byte*)((nint)source + 6));
		}
		*(int*)pen = (int)penWidth;
		*(int*)((nint)pen + 12) = (int)(*(int*)((nint)source + 7));
	}

	/// <summary>
	/// Applies ConvertHeader's linetype rule to a value that does not come from a header record.
	/// </summary>
	internal unsafe static uint MapLinetype(aj.ᜀ* parameters, uint linetype)
	{
		uint result;
		if (GetParameters((ᡃ*)parameters).LinetypesMap.ContainsKey(linetype))
		{
			result = GetParameters((ᡃ*)parameters).LinetypesMap[linetype];
		}
		else
		{
			result = ConvertLinetype(linetype);
		}
		return result;
	}

	/// <summary>
	/// Returns the PenWidthsMap entry for penWidth, or penWidth itself when there is none.
	/// </summary>
	internal unsafe static uint MapPenWidth(aj.ᜀ* parameters, uint penWidth)
	{
		uint result;
		if (GetParameters((ᡃ*)parameters).PenWidthsMap.ContainsKey(penWidth))
		{
			result = GetParameters((ᡃ*)parameters).PenWidthsMap[penWidth];
		}
		else
		{
			result = penWidth;
		}
		return result;
	}

	/// <summary>
	/// Returns the PenColorsMap entry for penColor, or penColor itself when there is none.
	/// </summary>
	internal unsafe static uint MapPenColor(aj.ᜀ* parameters, uint penColor)
	{
		uint result;
		if (GetParameters((ᡃ*)parameters).PenColorsMap.ContainsKey(penColor))
		{
			result = GetParameters((ᡃ*)parameters).PenColorsMap[penColor];
		}
		else
		{
			result = penColor;
		}
		return result;
	}

	/// <summary>
	/// Resolves penColor through PenColorsMap, then reads that pen's Color from the model's
	/// PenColorMap. It returns 0 when the model holds null at that index.
	/// </summary>
	internal unsafe static uint GetPenColorValue(aj.ᜀ* parameters, uint penColor)
	{
		dcModel model = GetParameters((ᡃ*)parameters).Model;
		uint color = 0u;
		uint pen;
		if (GetParameters((ᡃ*)parameters).PenColorsMap.ContainsKey(penColor))
		{
			pen = GetParameters((ᡃ*)parameters).PenColorsMap[penColor];
		}
		else
		{
			pen = penColor;
		}
		if (model.PenColorMap[pen] != null)
		{
			// MapPenColor resolves to the same index as pen above, so the entry tested and the
			// entry read are the same.
			color = model.PenColorMap[MapPenColor(parameters, penColor)].Color;
		}
		return color;
	}

	/// <summary>
	/// Frees the handle created by CreateParametersRoot and zeroes the slot. Any GetParameters call
	/// on this root after this point has no live handle to read.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeParameters(ᡃ* root)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)root = 0;
	}

	/// <summary>
	/// Rebuilds the GCHandle from the int in root's first four bytes and casts its target. This is
	/// only valid between CreateParametersRoot and FreeParameters.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static ConverterParameters GetParameters(ᡃ* root)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (ConverterParameters)gCHandle.Target;
	}

	/// <summary>
	/// The native line record holds four doubles: origin X and Y at +0 and +8, then the vector X
	/// and Y at +16 and +24.
	/// </summary>
	internal unsafe static dcLine2D ToLine(l* source)
	{
		dcLine2D result = default(dcLine2D);
		dcVector2 origin = default(dcVector2);
		origin.X = *(double*)source;
		origin.Y = *(double*)((nint)source + 8);
		result.Origin = origin;
		dcVector2 vector = default(dcVector2);
		vector.X = *(double*)((nint)source + 16);
		vector.Y = *(double*)((nint)source + 16 + 8);
		result.Vector = vector;
		return result;
	}

	/// <summary>
	/// Circle record: center X and Y at +0 and +8, radius at +16.
	/// </summary>
	internal unsafe static dcCircle2D ToCircle(m* source)
	{
		dcCircle2D result = default(dcCircle2D);
		result.Radius = *(double*)((nint)source + 16);
		dcVector2 center = default(dcVector2);
		center.X = *(double*)source;
		center.Y = *(double*)((nint)source + 8);
		result.Center = center;
		return result;
	}

	/// <summary>
	/// Ellipse record: center at +0 and +8, radii X and Y at +16 and +24, rotation angle at +32.
	/// </summary>
	internal unsafe static dcEllipse2D ToEllipse(bk* source)
	{
		dcEllipse2D result = default(dcEllipse2D);
		dcVector2 center = default(dcVector2);
		center.X = *(double*)source;
		center.Y = *(double*)((nint)source + 8);
		result.Center = center;
		dcVector2 radius = default(dcVector2);
		radius.X = *(double*)((nint)source + 16);
		radius.Y = *(double*)((nint)source + 16 + 8);
		result.Radius = radius;
		result.Angle = *(double*)((nint)source + 32);
		return result;
	}

	/// <summary>
	/// Arc record: center at +0 and +8, radius at +16, then the trim's origin angle at +24 and size
	/// at +32.
	/// </summary>
	internal unsafe static dcArc2D ToArc(ᢨ* source)
	{
		dcArc2D result = default(dcArc2D);
		result.Radius = *(double*)((nint)source + 16);
		dcVector2 center = default(dcVector2);
		center.X = *(double*)source;
		center.Y = *(double*)((nint)source + 8);
		result.Center = center;
		dcAngleRange trim = default(dcAngleRange);
		trim.Origin = *(double*)((nint)source + 24);
		trim.Size = *(double*)((nint)source + 24 + 8);
		result.Trim = trim;
		return result;
	}

	/// <summary>
	/// Elliptical arc record: center at +0 and +8, radii at +16 and +24, rotation angle at +32,
	/// then trim origin at +40 and size at +48. The angle therefore sits before the trim in memory,
	/// though the code assigns it last.
	/// </summary>
	internal unsafe static dcEllipticalArc2D ToEllipticalArc(bl* source)
	{
		dcEllipticalArc2D result = default(dcEllipticalArc2D);
		dcVector2 center = default(dcVector2);
		center.X = *(double*)source;
		center.Y = *(double*)((nint)source + 8);
		result.Center = center;
		dcVector2 radius = default(dcVector2);
		radius.X = *(double*)((nint)source + 16);
		radius.Y = *(double*)((nint)source + 16 + 8);
		result.Radius = radius;
		dcAngleRange trim = default(dcAngleRange);
		trim.Origin = *(double*)((nint)source + 40);
		trim.Size = *(double*)((nint)source + 40 + 8);
		result.Trim = trim;
		result.Angle = *(double*)((nint)source + 32);
		return result;
	}

	/// <summary>
	/// Rotated rectangle record: origin at +0 and +8, size at +16 and +24, angle at +32.
	/// </summary>
	internal unsafe static dcRotatedRect2D ToRotatedRect(ᤁ* source)
	{
		dcRotatedRect2D result = default(dcRotatedRect2D);
		result.Angle = *(double*)((nint)source + 32);
		dcVector2 origin = default(dcVector2);
		origin.X = *(double*)source;
		origin.Y = *(double*)((nint)source + 8);
		result.Origin = origin;
		dcVector2 size = default(dcVector2);
		size.X = *(double*)((nint)source + 16);
		size.Y = *(double*)((nint)source + 16 + 8);
		result.Size = size;
		return result;
	}

	/// <summary>
	/// Bezier record: origin at +0 and +8, vector at +16 and +24, first control vector at +32 and
	/// +40, second at +48 and +56.
	/// </summary>
	internal unsafe static dcBezier2D ToBezier(bm* source)
	{
		dcBezier2D result = default(dcBezier2D);
		dcVector2 control0 = default(dcVector2);
		control0.X = *(double*)((nint)source + 32);
		control0.Y = *(double*)((nint)source + 32 + 8);
		result.ControlVector0 = control0;
		dcVector2 control1 = default(dcVector2);
		control1.X = *(double*)((nint)source + 48);
		control1.Y = *(double*)((nint)source + 48 + 8);
		result.ControlVector1 = control1;
		dcVector2 origin = default(dcVector2);
		origin.X = *(double*)source;
		origin.Y = *(double*)((nint)source + 8);
		result.Origin = origin;
		dcVector2 vector = default(dcVector2);
		vector.X = *(double*)((nint)source + 16);
		vector.Y = *(double*)((nint)source + 16 + 8);
		result.Vector = vector;
		return result;
	}

	/// <summary>
	/// Reads count consecutive 16-byte records of X then Y doubles. A count of 0 gives an empty
	/// Points array, not null. The do-while runs only behind the count check, so the pointer is
	/// never read when count is 0.
	/// </summary>
	internal unsafe static dcPolyline2D ToPolyline(n* points, uint count)
	{
		dcPolyline2D result = default(dcPolyline2D);
		List<dcVector2> list = new List<dcVector2>();
		if (count > 0u)
		{
			n* ptr = points;
			uint remaining = count;
			do
			{
				dcVector2 item = default(dcVector2);
				item.X = *(double*)ptr;
				item.Y = *(double*)((nint)ptr + 8);
				list.Add(item);
				ptr = (n*)((nint)ptr + 16);
				remaining--;
			}
			while (remaining > 0u);
		}
		result.Points = list.ToArray();
		return result;
	}

	/// <summary>
	/// Same 16-byte X/Y record layout and empty-array behavior as ToPolyline; only the result type
	/// differs.
	/// </summary>
	internal unsafe static dcPolygon2D ToPolygon(n* points, uint count)
	{
		dcPolygon2D result = default(dcPolygon2D);
		List<dcVector2> list = new List<dcVector2>();
		if (count > 0u)
		{
			n* ptr = points;
			uint remaining = count;
			do
			{
				dcVector2 item = default(dcVector2);
				item.X = *(double*)ptr;
				item.Y = *(double*)((nint)ptr + 8);
				list.Add(item);
				ptr = (n*)((nint)ptr + 16);
				remaining--;
			}
			while (remaining > 0u);
		}
		result.Points = list.ToArray();
		return result;
	}

	/// <summary>
	/// Reads poly-Bezier points with the same 16-byte X/Y layout; count 0 gives an empty array.
	/// </summary>
	internal unsafe static dcPolyBezier2D ToPolyBezier(ឆ* points, uint count)
	{
		dcPolyBezier2D result = default(dcPolyBezier2D);
		List<dcVector2> list = new List<dcVector2>();
		if (count > 0u)
		{
			ឆ* ptr = points;
			uint remaining = count;
			do
			{
				dcVector2 item = default(dcVector2);
				item.X = *(double*)ptr;
				item.Y = *(double*)((nint)ptr + 8);
				list.Add(item);
				ptr = (ឆ*)((nint)ptr + 16);
				remaining--;
			}
			while (remaining > 0u);
		}
		result.Points = list.ToArray();
		return result;
	}

	/// <summary>
	/// Same layout as ToPolyBezier, producing the area variant.
	/// </summary>
	internal unsafe static dcPolyBezierArea2D ToPolyBezierArea(ឆ* points, uint count)
	{
		dcPolyBezierArea2D result = default(dcPolyBezierArea2D);
		List<dcVector2> list = new List<dcVector2>();
		if (count > 0u)
		{
			ឆ* ptr = points;
			uint remaining = count;
			do
			{
				dcVector2 item = default(dcVector2);
				item.X = *(double*)ptr;
				item.Y = *(double*)((nint)ptr + 8);
				list.Add(item);
				ptr = (ឆ*)((nint)ptr + 16);
				remaining--;
			}
			while (remaining > 0u);
		}
		result.Points = list.ToArray();
		return result;
	}

	/// <summary>
	/// Native poly-curve points are packed 17-byte records: one flag byte followed by the X and Y
	/// doubles. Each decoded point gets its position from the doubles and its type from the flag.
	/// </summary>
	internal unsafe static dcPolyCurve2D ToPolyCurve(bn* points, uint count)
	{
		dcPolyCurve2D result = default(dcPolyCurve2D);
		List<dcPolyCurvePoint2D> list = new List<dcPolyCurvePoint2D>();
		uint num = count;
		if (num > 0u)
		{
			// Starts one byte in so ptr addresses the X double; the flag byte of the current
			// record is then at ptr - 1.
			bn* ptr = (bn*)((nint)points + 1);
			uint remaining = num;
			do
			{
				dcPolyCurvePoint2D item = default(dcPolyCurvePoint2D);
				dcVector2 position = default(dcVector2);
				position.X = *(double*)ptr;
				position.Y = *(double*)((nint)ptr + 8);
				item.Position = position;
				item.Type = dcPolyCurvePointType2D.Line;
				// Mask 0x71 keeps the kind bits (0x70) and the clockwise bit (0x01). Any
				// combination not listed falls back to Line. Example: 0x21 gives
				// NegativeArc.
				switch (*(byte*)((nint)ptr - 1) & 0x71)
				{
				case 0:
					item.Type = dcPolyCurvePointType2D.Line;
					break;
				case 16:
					item.Type = dcPolyCurvePointType2D.ArcThrough;
					break;
				case 32:
					item.Type = dcPolyCurvePointType2D.PositiveArc;
					break;
				case 33:
					item.Type = dcPolyCurvePointType2D.NegativeArc;
					break;
				case 48:
					item.Type = dcPolyCurvePointType2D.PositiveEllipticalArc;
					break;
				case 49:
					item.Type = dcPolyCurvePointType2D.NegativeEllipticalArc;
					break;
				case 64:
					item.Type = dcPolyCurvePointType2D.Bezier;
					break;
				}
				list.Add(item);
				// Steps a whole 17-byte record, landing on the next record's X double.
				ptr = (bn*)((nint)ptr + 17);
				remaining--;
			}
			while (remaining > 0u);
		}
		result.Points = list.ToArray();
		return result;
	}

	/// <summary>
	/// Decodes the same 17-byte flag-plus-X/Y records with the same flag mask and fallback as
	/// ToPolyCurve, producing the area variant.
	/// </summary>
	internal unsafe static dcPolyCurveArea2D ToPolyCurveArea(bn* points, uint count)
	{
		dcPolyCurveArea2D result = default(dcPolyCurveArea2D);
		List<dcPolyCurvePoint2D> list = new List<dcPolyCurvePoint2D>();
		uint num = count;
		if (num > 0u)
		{
			bn* ptr = (bn*)((nint)points + 1);
			uint remaining = num;
			do
			{
				dcPolyCurvePoint2D item = default(dcPolyCurvePoint2D);
				dcVector2 position = default(dcVector2);
				position.X = *(double*)ptr;
				position.Y = *(double*)((nint)ptr + 8);
				item.Position = position;
				item.Type = dcPolyCurvePointType2D.Line;
				switch (*(byte*)((nint)ptr - 1) & 0x71)
				{
				case 0:
					item.Type = dcPolyCurvePointType2D.Line;
					break;
				case 16:
					item.Type = dcPolyCurvePointType2D.ArcThrough;
					break;
				case 32:
					item.Type = dcPolyCurvePointType2D.PositiveArc;
					break;
				case 33:
					item.Type = dcPolyCurvePointType2D.NegativeArc;
					break;
				case 48:
					item.Type = dcPolyCurvePointType2D.PositiveEllipticalArc;
					break;
				case 49:
					item.Type = dcPolyCurvePointType2D.NegativeEllipticalArc;
					break;
				case 64:
					item.Type = dcPolyCurvePointType2D.Bezier;
					break;
				}
				list.Add(item);
				ptr = (bn*)((nint)ptr + 17);
				remaining--;
			}
			while (remaining > 0u);
		}
		result.Points = list.ToArray();
		return result;
	}

	/// <summary>
	/// Maps the native terminal enum to dcTerminalType. Several names change on the way: Arrow
	/// becomes FrameArrow, Circle becomes FrameCircle, Square becomes FrameBox and FilledSquare
	/// becomes FilledBox. Any value not listed gives None.
	/// </summary>
	internal static dcTerminalType ToTerminalType(ᨳ terminal)
	{
		dcTerminalType result = dcTerminalType.None;
		switch (terminal)
		{
		case ᨳ.Arrow:
			result = dcTerminalType.FrameArrow;
			break;
		case ᨳ.OpenArrow:
			result = dcTerminalType.OpenArrow;
			break;
		case ᨳ.FilledArrow:
			result = dcTerminalType.FilledArrow;
			break;
		case ᨳ.DoubleArrow:
			result = dcTerminalType.DoubleArrow;
			break;
		case ᨳ.FilledDot:
			result = dcTerminalType.FilledDot;
			break;
		case ᨳ.BackSlash:
			result = dcTerminalType.BackSlash;
			break;
		case ᨳ.ReverseArrow:
			result = dcTerminalType.ReverseArrow;
			break;
		case ᨳ.ReverseOpenArrow:
			result = dcTerminalType.ReverseOpenArrow;
			break;
		case ᨳ.ReverseFilledArrow:
			result = dcTerminalType.ReverseFilledArrow;
			break;
		case ᨳ.Dot:
			result = dcTerminalType.Dot;
			break;
		case ᨳ.Slash:
			result = dcTerminalType.Slash;
			break;
		case ᨳ.HalfArrow:
			result = dcTerminalType.HalfArrow;
			break;
		case ᨳ.HalfOpenArrow:
			result = dcTerminalType.HalfOpenArrow;
			break;
		case ᨳ.HalfFilledArrow:
			result = dcTerminalType.HalfFilledArrow;
			break;
		case ᨳ.Circle:
			result = dcTerminalType.FrameCircle;
			break;
		case ᨳ.Cross:
			result = dcTerminalType.Cross;
			break;
		case ᨳ.Square:
			result = dcTerminalType.FrameBox;
			break;
		case ᨳ.FilledSquare:
			result = dcTerminalType.FilledBox;
			break;
		case ᨳ.Triangle:
			result = dcTerminalType.Triangle;
			break;
		case ᨳ.FilledTriangle:
			result = dcTerminalType.FilledTriangle;
			break;
		}
		return result;
	}

	/// <summary>
	/// Sets the terminal's type from the native code, resets Position to 0, and sizes the terminal
	/// from the style block. Arrows read the double at +8, dots and circles +16, slashes and
	/// crosses +24, boxes +32 and triangles +40. Each is multiplied by 1.5 and by scale.
	/// </summary>
	internal unsafe static void SetTerminal(ref dcDimensionTerminal2DElementComponent terminal, ushort type, ᨶ* style, double scale)
	{
		terminal.Type = ToTerminalType((ᨳ)type);
		terminal.Size = 0.0;
		terminal.Position = 0.0;
		// None and any type without a case keep the Size of 0 set above.
		switch (terminal.Type)
		{
		case dcTerminalType.FrameArrow:
		case dcTerminalType.OpenArrow:
		case dcTerminalType.FilledArrow:
		case dcTerminalType.ReverseArrow:
		case dcTerminalType.ReverseOpenArrow:
		case dcTerminalType.ReverseFilledArrow:
		case dcTerminalType.DoubleArrow:
		case dcTerminalType.HalfArrow:
		case dcTerminalType.HalfOpenArrow:
		case dcTerminalType.HalfFilledArrow:
			// Example: a style value of 2.0 at +8 and a scale of 0.5 give a FilledArrow size of
			// 2.0 * 1.5 * 0.5 = 1.5.
			terminal.Size = *(double*)((nint)style + 8) * 1.5 * scale;
			break;
		case dcTerminalType.Dot:
		case dcTerminalType.FilledDot:
		case dcTerminalType.FrameCircle:
			terminal.Size = *(double*)((nint)style + 16) * 1.5 * scale;
			break;
		case dcTerminalType.Slash:
		case dcTerminalType.BackSlash:
		case dcTerminalType.Cross:
			terminal.Size = *(double*)((nint)style + 24) * 1.5 * scale;
			break;
		case dcTerminalType.FrameBox:
		case dcTerminalType.FilledBox:
			terminal.Size = *(double*)((nint)style + 32) * 1.5 * scale;
			break;
		case dcTerminalType.Triangle:
		case dcTerminalType.FilledTriangle:
			terminal.Size = *(double*)((nint)style + 40) * 1.5 * scale;
			break;
		}
	}

	internal static dcDimensionComponents2D ToDimensionComponents(uint flags)
	{
		// Input bits map to output as 1 to Reference0, 2 to Reference1, 4 to Terminal0, 8
		// to Terminal1, 0x10 to DimensionLine, 0x80 to Text and 0x1000 to Leader. All other bits
		// are ignored.
		dcDimensionComponents2D result = (dcDimensionComponents2D)0;
		// A flags value of 0 returns the empty set without testing any bit.
		if (flags != 0)
		{
			if ((flags & 1) == 1)
			{
				// A plain assignment is enough here because result is still 0; the later bits are
				// ORed in.
				result = dcDimensionComponents2D.Reference0;
			}
			if ((flags & 2) == 2)
			{
				result |= dcDimensionComponents2D.Reference1;
			}
			if ((flags & 4) == 4)
			{
				result |= dcDimensionComponents2D.Terminal0;
			}
			if ((flags & 8) == 8)
			{
				result |= dcDimensionComponents2D.Terminal1;
			}
			if ((flags & 0x80) == 128)
			{
				result |= dcDimensionComponents2D.Text;
			}
			if ((flags & 0x10) == 16)
			{
				result |= dcDimensionComponents2D.DimensionLine;
			}
			if ((flags & 0x1000) == 4096)
			{
				result |= dcDimensionComponents2D.Leader;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds a named group from a native record holding a pointer to a null-terminated 8-bit name
	/// at +0 and a flags int at +4. Bit 1 marks pen color as uniform, bit 2 dash style and bit 4
	/// thickness; other bits are ignored. Example: flags 5 gives PenColor | PenThickness.
	/// </summary>
	internal unsafe static dcElement ConvertNamedGroup(aj* converter, uint depth, ᨾ* header, v* group)
	{
		dcNamedGroupElement element = new dcNamedGroupElement();
		element.Name = new string((sbyte*)(*(int*)group));
		uint flags = (uint)(*(int*)((nint)group + 4));
		dcElementUniform uniform = (dcElementUniform)0;
		if ((flags & 1) != 0)
		{
			uniform = dcElementUniform.PenColor;
		}
		if ((flags & 2) != 0)
		{
			uniform |= dcElementUniform.PenDashStyle;
		}
		if ((flags & 4) != 0)
		{
			uniform |= dcElementUniform.PenThickness;
		}
		element.Uniform = uniform;
		((dcElement)element).ElementDepth = (int)depth;
		return element;
	}

	/// <summary>
	/// Reinterprets the record as the same type ElementType27 data uses and sends it through that
	/// overload, so group references convert exactly like those elements.
	/// </summary>
	internal unsafe static dcElement ConvertGroupReference(aj* converter, uint depth, ᨾ* header, ᧂ* group)
	{
		return ᜀ(converter, depth, header, (ឱ*)group);
	}

	/// <summary>
	/// On a little-endian machine, BitConverter puts the lowest byte in bytes[0], so this reverses
	/// the low three bytes and sets alpha to 0xFF. Example: 0x00332211 gives bytes 11, 22, 33 and
	/// the result 0xFF112233. The top input byte is discarded.
	/// </summary>
	internal static uint ColorRefToArgb(uint color)
	{
		byte[] bytes = BitConverter.GetBytes(color);
		return (((uint)(bytes[0] + 65280) * 256u + bytes[1]) * 256u + bytes[2]);
	}

	/// <summary>
	/// Frees the parameters handle; this should be the last call made with this root.
	/// </summary>
	internal unsafe static void ReleaseParameters(aj.ᜀ* root)
	{
		FreeParameters((ᡃ*)root);
	}

	/// <summary>
	/// Chooses a conversion by comparing type against each element-type descriptor in turn. Every
	/// overload receives the block at converter + 12, the depth int at +56, the current header at
	/// +38 and data cast to the record type. A type that matches no descriptor gives null.
	/// </summary>
	internal unsafe static dcElement ConvertElement(ᩃ* converter, p* type, void* data)
	{
		if (type == ElementType01())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (y*)data);
		}
		if (type == ElementType02())
		{
			// The kinds for descriptors 2 and 4 also receive the style block at converter + 62,
			// which holds the terminal sizes that SetTerminal reads.
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (z*)data, (ᨶ*)((nint)converter + 62));
		}
		if (type == ElementType03())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (aa*)data);
		}
		if (type == ElementType04())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ab*)data, (ᨶ*)((nint)converter + 62));
		}
		if (type == ElementType05())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ac*)data);
		}
		if (type == ElementType06())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᡎ*)data);
		}
		if (type == ElementType07())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ae*)data);
		}
		if (type == ElementType08())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᩄ*)data);
		}
		if (type == ElementType09())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᢄ*)data);
		}
		if (type == PolylineElementType())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (s*)data);
		}
		if (type == ElementType11())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ag*)data);
		}
		if (type == PolyBezierElementType())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (t*)data);
		}
		if (type == ElementType13())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ah*)data);
		}
		if (type == PolyCurveElementType())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᨷ*)data);
		}
		if (type == ElementType15())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᜫ*)data);
		}
		if (type == ElementType16())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (bf*)data);
		}
		if (type == ElementType17())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᩑ*)data);
		}
		if (type == ElementType18())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᡜ*)data);
		}
		if (type == ElementType19())
		{
			// Kind 19 also receives the signed byte at converter + 61.
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ai*)data, *(sbyte*)((nint)converter + 61));
		}
		if (type == ElementType20())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᦁ*)data);
		}
		if (type == ElementType21())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᥲ*)data);
		}
		if (type == ElementType22())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᣚ*)data);
		}
		if (type == ElementType23())
		{
			// The pointer at converter + 32 is passed only while the byte at +28 is non-zero;
			// otherwise the overload gets null.
			if (*(byte*)((nint)converter + 28) != 0)
			{
				return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᝰ*)data, (uint*)((nint)converter + 32));
			}
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᝰ*)data, null);
		}
		if (type == ElementType24())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᡄ*)data);
		}
		if (type == ElementType25())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᦠ*)data);
		}
		if (type == ElementType26())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᠠ*)data);
		}
		// When the byte at +60 is non-zero, conversion stops here, so the kinds checked below
		// (including named groups and group references) give null. Kinds 1 through 26 above are
		// converted whatever this byte holds.
		if (*(byte*)((nint)converter + 60) != 0)
		{
			return null;
		}
		if (type == ElementType27())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ឱ*)data);
		}
		if (type == NamedGroupElementType())
		{
			return ConvertNamedGroup((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (v*)data);
		}
		if (type == ElementType29())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (w*)data);
		}
		if (type == ElementType30())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (x*)data);
		}
		if (type == ElementType31())
		{
			return ConvertGroupReference((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᧂ*)data);
		}
		if (type == ElementType32())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ad*)data);
		}
		if (type == ElementType33())
		{
			return ᜀ((aj*)((nint)converter + 12), (uint)(*(int*)((nint)converter + 56)), (ᨾ*)((nint)converter + 38), (ᣡ*)data);
		}
		return null;
	}

	/// <summary>
	/// Converts one entry, whose type descriptor is at +4 and data pointer at +8, and appends the
	/// result to the list whose GCHandle is stored at converter + 52. Null results are dropped, and
	/// the method returns 0 in every case.
	/// </summary>
	internal unsafe static int CollectElement(ᩃ* converter, bs.ᜀ* entry)
	{
		dcElement element = ConvertElement(converter, (p*)(*(int*)((nint)entry + 4)), (void*)(*(int*)((nint)entry + 8)));
		if (element != null)
		{
			GetElementList((bt*)((nint)converter + 52)).Add(element);
		}
		return 0;
	}

	/// <summary>
	/// Frees the list's handle and zeroes the slot; GetElementList must not be called on this root
	/// afterwards.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeElementList(bt* root)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)root = 0;
	}

	/// <summary>
	/// Reads the handle stored in the first four bytes of root and returns the
	/// List&lt;dcElement&gt; it targets; CollectElement appends through this.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static List<dcElement> GetElementList(bt* root)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (List<dcElement>)gCHandle.Target;
	}

	/// <summary>
	/// Inverse of ToTerminalType: FrameArrow becomes Arrow, FrameCircle becomes Circle, FrameBox
	/// becomes Square and FilledBox becomes FilledSquare. None and any unlisted value give 0.
	/// </summary>
	internal static ᨳ ToNativeTerminalType(dcTerminalType terminal)
	{
		ᨳ result = (ᨳ)0;
		switch (terminal)
		{
		case dcTerminalType.FrameArrow:
			result = ᨳ.Arrow;
			break;
		case dcTerminalType.OpenArrow:
			result = ᨳ.OpenArrow;
			break;
		case dcTerminalType.FilledArrow:
			result = ᨳ.FilledArrow;
			break;
		case dcTerminalType.ReverseArrow:
			result = ᨳ.ReverseArrow;
			break;
		case dcTerminalType.ReverseOpenArrow:
			result = ᨳ.ReverseOpenArrow;
			break;
		case dcTerminalType.ReverseFilledArrow:
			result = ᨳ.ReverseFilledArrow;
			break;
		case dcTerminalType.Dot:
			result = ᨳ.Dot;
			break;
		case dcTerminalType.Slash:
			result = ᨳ.Slash;
			break;
		case dcTerminalType.DoubleArrow:
			result = ᨳ.DoubleArrow;
			break;
		case dcTerminalType.FilledDot:
			result = ᨳ.FilledDot;
			break;
		case dcTerminalType.BackSlash:
			result = ᨳ.BackSlash;
			break;
		case dcTerminalType.HalfArrow:
			result = ᨳ.HalfArrow;
			break;
		case dcTerminalType.HalfOpenArrow:
			result = ᨳ.HalfOpenArrow;
			break;
		case dcTerminalType.HalfFilledArrow:
			result = ᨳ.HalfFilledArrow;
			break;
		case dcTerminalType.FrameCircle:
			result = ᨳ.Circle;
			break;
		case dcTerminalType.Cross:
			result = ᨳ.Cross;
			break;
		case dcTerminalType.FrameBox:
			result = ᨳ.Square;
			break;
		case dcTerminalType.FilledBox:
			result = ᨳ.FilledSquare;
			break;
		case dcTerminalType.Triangle:
			result = ᨳ.Triangle;
			break;
		case dcTerminalType.FilledTriangle:
			result = ᨳ.FilledTriangle;
			break;
		}
		return result;
	}

	/// <summary>
	/// Splits a dash style into a low-style byte and extension bits. It always clears *extension
	/// first, so the caller starts from a known value before thickness bits are added.
	/// </summary>
	internal unsafe static uint ConvertDashStyle(uint dashStyle, uint* extension)
	{
		*(int*)extension = 0;
		uint result;
		// For dashStyle 0, the unsigned subtraction wraps past the listed cases into default,
		// where 0 is returned unchanged. Styles 1 through 14 return themselves.
		switch (dashStyle - 1)
		{
		case 0:
			result = 1u;
			break;
		case 1:
			result = 2u;
			break;
		case 2:
			result = 3u;
			break;
		case 3:
			result = 4u;
			break;
		case 4:
			result = 5u;
			break;
		case 5:
			result = 6u;
			break;
		case 6:
			result = 7u;
			break;
		case 7:
			result = 8u;
			break;
		case 8:
			result = 9u;
			break;
		case 9:
			result = 10u;
			break;
		case 10:
			result = 11u;
			break;
		case 11:
			result = 12u;
			break;
		case 12:
			result = 13u;
			break;
		case 13:
			result = 14u;
			break;
		default:
			// Styles of 64 or more keep their low six bits as the style and move the rest to bit
			// 16 and up of the extension. Example: 133 gives 133 >> 6 = 2, so the extension is
			// 0x20000 and the style is 133 & 0x3F = 5. Styles 15 through 63 are returned
			// unchanged.
			if (dashStyle >= 64)
			{
				*(int*)extension = (int)(dashStyle >> 6) * 65536;
				result = dashStyle & 0x3F;
			}
			else
			{
				result = dashStyle;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Writes a polyline into the writer block: the point count at +4, a native point buffer at +8
	/// (also kept at +4632), and the packed header at +4648. It returns the polyline descriptor. A
	/// null or empty point array writes nothing and returns a null pointer.
	/// </summary>
	internal unsafe static p* WritePolyline(bp* writer, dcPolyline2DElement element)
	{
		dcVector2[] points = element.Polyline.Points;
		if (points != null)
		{
			int count = points.Length;
			if (count > 0)
			{
				// The header uses the layout ConvertHeader reads: ushort layer, ushort user layer,
				// pen color byte, dash byte, thickness byte, then the four-byte extension at +7.
				ᨾ* header = (ᨾ*)((nint)writer + 4648);
				*(int*)((nint)writer + 4) = count;
				uint pointCount = (uint)count;
				uint size;
				// 268435455 is the largest count whose 16-byte size still fits in a uint
				// (uint.MaxValue / 16, rounded down). Larger counts request uint.MaxValue bytes
				// instead of a wrapped-around size.
				if (pointCount <= 268435455u)
				{
					size = pointCount * 16;
				}
				else
				{
					size = uint.MaxValue;
				}
				n* buffer = (n*)Allocate(size);
				*(int*)((nint)writer + 4632) = (int)buffer;
				*(int*)((nint)writer + 4 + 4) = (int)buffer;
				// Copies the managed points into the native buffer using the count just stored at
				// writer + 4.
				ᜀ(element.Polyline.Points, buffer, (uint)(*(int*)((nint)writer + 4)));
				*(short*)header = (short)element.Header.Layer;
				*(short*)((nint)header + 2) = (short)element.Header.UserLayer0;
				// ConvertDashStyle writes the extension first, and the thickness code below adds
				// to that value, so this order must stay.
				ᨾ* extension = (ᨾ*)((nint)header + 7);
				*(sbyte*)((nint)header + 5) = (sbyte)ConvertDashStyle(element.PenDashStyle, (uint*)extension);
				*(sbyte*)((nint)header + 4) = (sbyte)element.PenColor;
				uint penThickness = element.PenThickness;
				byte thickness;
				// Thickness 32 and above keeps the low five bits in the header byte and adds the
				// rest at bit 8 of the extension. Example: 40 gives a thickness byte of 8 plus 256
				// in the extension. Combined with dash style 133, the extension becomes 0x20100.
				if (penThickness >= 32)
				{
					*(int*)extension += ((int)penThickness >> 5) * 256;
					thickness = (byte)(penThickness & 0x1F);
				}
				else
				{
					thickness = (byte)penThickness;
				}
				*(byte*)((nint)header + 6) = thickness;
				return (p*)PolylineElementType();
			}
		}
		return (p*)0;
	}

	/// <summary>
	/// Same steps as WritePolyline for poly-Bezier points, except the buffer is also kept at writer
	/// + 4636 and the poly-Bezier descriptor is returned.
	/// </summary>
	internal unsafe static p* WritePolyBezier(bp* writer, dcPolyBezier2DElement element)
	{
		dcVector2[] points = element.PolyBezier.Points;
		if (points != null)
		{
			int count = points.Length;
			if (count > 0)
			{
				ᨾ* header = (ᨾ*)((nint)writer + 4648);
				*(int*)((nint)writer + 4) = count;
				uint pointCount = (uint)count;
				uint size;
				if (pointCount <= 268435455u)
				{
					size = pointCount * 16;
				}
				else
				{
					size = uint.MaxValue;
				}
				ឆ* buffer = (ឆ*)Allocate(size);
				*(int*)((nint)writer + 4636) = (int)buffer;
				*(int*)((nint)writer + 4 + 4) = (int)buffer;
				ᜀ(element.PolyBezier.Points, buffer, (uint)(*(int*)((nint)writer + 4)));
				*(short*)header = (short)element.Header.Layer;
				*(short*)((nint)header + 2) = (short)element.Header.UserLayer0;
				ᨾ* extension = (ᨾ*)((nint)header + 7);
				*(sbyte*)((nint)header + 5) = (sbyte)ConvertDashStyle(element.PenDashStyle, (uint*)extension);
				*(sbyte*)((nint)header + 4) = (sbyte)element.PenColor;
				uint penThickness = element.PenThickness;
				byte thickness;
				if (penThickness >= 32)
				{
					*(int*)extension += ((int)penThickness >> 5) * 256;
					thickness = (byte)(penThickness & 0x1F);
				}
				else
				{
					thickness = (byte)penThickness;
				}
				*(byte*)((nint)header + 6) = thickness;
				return (p*)PolyBezierElementType();
			}
		}
		return (p*)0;
	}

	/// <summary>
	/// Same steps as WritePolyline, except points are 17-byte flag-plus-X/Y records, the buffer is
	/// also kept at writer + 4640, and the poly-curve descriptor is returned.
	/// </summary>
	internal unsafe static p* WritePolyCurve(bp* writer, dcPolyCurve2DElement element)
	{
		dcPolyCurvePoint2D[] points = element.PolyCurve.Points;
		if (points != null)
		{
			int count = points.Length;
			if (count > 0)
			{
				ᨾ* header = (ᨾ*)((nint)writer + 4648);
				*(int*)((nint)writer + 4) = count;
				uint pointCount = (uint)count;
				uint size;
				// 252645135 is uint.MaxValue / 17, the largest count whose 17-byte size still fits
				// in a uint.
				if (pointCount <= 252645135u)
				{
					size = pointCount * 17;
				}
				else
				{
					size = uint.MaxValue;
				}
				bn* buffer = (bn*)Allocate(size);
				*(int*)((nint)writer + 4640) = (int)buffer;
				*(int*)((nint)writer + 4 + 4) = (int)buffer;
				ᜀ(element.PolyCurve.Points, buffer, (uint)(*(int*)((nint)writer + 4)));
				*(short*)header = (short)element.Header.Layer;
				*(short*)((nint)header + 2) = (short)element.Header.UserLayer0;
				ᨾ* extension = (ᨾ*)((nint)header + 7);
				*(sbyte*)((nint)header + 5) = (sbyte)ConvertDashStyle(element.PenDashStyle, (uint*)extension);
				*(sbyte*)((nint)header + 4) = (sbyte)element.PenColor;
				uint penThickness = element.PenThickness;
				byte thickness;
				if (penThickness >= 32)
				{
					*(int*)extension += ((int)penThickness >> 5) * 256;
					thickness = (byte)(penThickness & 0x1F);
				}
				else
				{
					thickness = (byte)penThickness;
				}
				*(byte*)((nint)header + 6) = thickness;
				return (p*)PolyCurveElementType();
			}
		}
		return (p*)0;
	}

	/// <summary>
	/// Produces the flag byte ToPolyCurve decodes: the kind in bits 0x70 and the clockwise bit
	/// 0x01. Example: NegativeArc gives 0x20 | 0x01 = 33. The type is masked to its low three bits
	/// first, so higher bits in it do not affect the flag, and an unlisted value gives 0 (Line).
	/// </summary>
	internal static byte ToNativePointFlags(dcPolyCurvePointType2D type)
	{
		byte result = 0;
		switch ((dcPolyCurvePointType2D)((int)type & 7))
		{
		case dcPolyCurvePointType2D.Line:
			result = 0;
			break;
		case dcPolyCurvePointType2D.ArcThrough:
			result = 16;
			break;
		case dcPolyCurvePointType2D.NegativeArc:
			result = 33;
			break;
		case dcPolyCurvePointType2D.PositiveArc:
			result = 32;
			break;
		case dcPolyCurvePointType2D.NegativeEllipticalArc:
			result = 49;
			break;
		case dcPolyCurvePointType2D.PositiveEllipticalArc:
			result = 48;
			break;
		case dcPolyCurvePointType2D.Bezier:
			result = 64;
			break;
		}
		return result;
	}

	/// <summary>
	/// Dispatches on exact runtime type, so a subclass of a listed element type matches no branch
	/// and yields a null pointer. A null pointer also comes back when the chosen overload writes
	/// nothing.
	/// </summary>
	internal unsafe static p* WriteElement(bp* writer, dcElement element)
	{
		Type type = ((object)element).GetType();
		if (typeof(dcDot2DElement) == type)
		{
			return ᜀ(writer, (dcDot2DElement)element);
		}
		if (typeof(dcMarker2DElement) == type)
		{
			return ᜀ(writer, (dcMarker2DElement)element);
		}
		if (typeof(dcLine2DElement) == type)
		{
			return ᜀ(writer, (dcLine2DElement)element);
		}
		if (typeof(dcCircle2DElement) == type)
		{
			return ᜀ(writer, (dcCircle2DElement)element);
		}
		if (typeof(dcArc2DElement) == type)
		{
			return ᜀ(writer, (dcArc2DElement)element);
		}
		if (typeof(dcEllipse2DElement) == type)
		{
			return ᜀ(writer, (dcEllipse2DElement)element);
		}
		if (typeof(dcEllipticalArc2DElement) == type)
		{
			return ᜀ(writer, (dcEllipticalArc2DElement)element);
		}
		if (typeof(dcRect2DElement) == type)
		{
			return ᜀ(writer, (dcRect2DElement)element);
		}
		if (typeof(dcRotatedRect2DElement) == type)
		{
			return ᜀ(writer, (dcRotatedRect2DElement)element);
		}
		if (typeof(dcBezier2DElement) == type)
		{
			return ᜀ(writer, (dcBezier2DElement)element);
		}
		if (typeof(dcPolyline2DElement) == type)
		{
			return WritePolyline(writer, (dcPolyline2DElement)element);
		}
		if (typeof(dcPolygon2DElement) == type)
		{
			return ᜀ(writer, (dcPolygon2DElement)element);
		}
		if (typeof(dcPolyBezier2DElement) == type)
		{
			return WritePolyBezier(writer, (dcPolyBezier2DElement)element);
		}
		if (typeof(dcPolyBezierArea2DElement) == type)
		{
			return ᜀ(writer, (dcPolyBezierArea2DElement)element);
		}
		if (typeof(dcPolyCurve2DElement) == type)
		{
			return WritePolyCurve(writer, (dcPolyCurve2DElement)element);
		}
		if (typeof(dcPolyCurveArea2DElement) == type)
		{
			return ᜀ(writer, (dcPolyCurveArea2DElement)element);
		}
		if (typeof(dcText2DElement) == type)
		{
			return ᜀ(writer, (dcText2DElement)element);
		}
		if (typeof(dcLineDimension2DElement) == type)
		{
			return ᜀ(writer, (dcLineDimension2DElement)element);
		}
		if (typeof(dcArcDimension2DElement) == type)
		{
			return ᜀ(writer, (dcArcDimension2DElement)element);
		}
		if (typeof(dcLeaderDimension2DElement) == type)
		{
			return ᜀ(writer, (dcLeaderDimension2DElement)element);
		}
		if (typeof(dcHoledPolyCurveArea2DElement) == type)
		{
			return ᜀ(writer, (dcHoledPolyCurveArea2DElement)element);
		}
		if (typeof(dcClothoid2DElement) == type)
		{
			return ᜀ(writer, (dcClothoid2DElement)element);
		}
		if (typeof(dcFigure2DElement) == type)
		{
			return ᜀ(writer, (dcFigure2DElement)element);
		}
		return (p*)0;
	}

	/// <summary>
	/// On a little-endian machine this keeps the low three bytes in reverse order and drops the top
	/// byte. Example: 0xFF112233 gives bytes 33, 22, 11 and the result 0x332211.
	/// </summary>
	internal static uint ArgbToColorRef(uint color)
	{
		byte[] bytes = BitConverter.GetBytes(color);
		return ((uint)bytes[0] << 8 | bytes[1]) << 8 | bytes[2];
	}

	/// <summary>
	/// Clears pattern and fillType, then sets fillType to 3 for any non-null material. A gradient
	/// writes both peak and base colors, a solid material writes only peakColor, and any other
	/// material leaves both color outputs as the caller passed them. A null material leaves
	/// fillType at 0 and does not write the colors.
	/// </summary>
	internal unsafe static void ConvertMaterial(bp* writer, dcMaterial material, uint* fillType, uint* pattern, uint* peakColor, uint* baseColor)
	{
		*(int*)pattern = 0;
		*(int*)fillType = 0;
		if (material != null)
		{
			*(int*)fillType = 3;
			// IsInstanceOfType also matches subclasses, and the gradient is tested first, so a
			// type deriving from both checks would take the gradient path.
			if (typeof(dcGradient2DMaterial).IsInstanceOfType(material))
			{
				*(int*)peakColor = (int)ArgbToColorRef(((dcGradient2DMaterial)material).PeakColor);
				*(int*)baseColor = (int)ArgbToColorRef(((dcGradient2DMaterial)material).BaseColor);
			}
			else if (typeof(dcSolidMaterial).IsInstanceOfType(material))
			{
				*(int*)peakColor = (int)ArgbToColorRef(((dcSolidMaterial)material).Color);
			}
		}
	}

	/// <summary>
	/// Same byte reordering as ArgbToColorRef: the low three bytes are reversed and the top byte is
	/// dropped.
	/// </summary>
	internal static uint ToColorRef(uint color)
	{
		byte[] bytes = BitConverter.GetBytes(color);
		return ((uint)bytes[0] << 8 | bytes[1]) << 8 | bytes[2];
	}
}
