// The native structures of the ElriZa drawing that 013's Module1 reads and writes at byte offsets
// (the native half of the mixed build). Each is declared as large as the offsets used; the layout of
// each one is told in its comment. Element type tags are one byte: only their addresses count.
using System.Runtime.InteropServices;

/// <summary>Parameters part of the element converter (+12 of ᩃ): the parameters handle at +0, the dimension style at +50.</summary>
[StructLayout(LayoutKind.Sequential, Size = 100)]
internal struct aj {
	/// <summary>The slot of the parameters handle.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct ᜀ { }

	/// <summary>Pen: thickness +0, dash style +4, colour +8, header extension +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct ᜁ { }
}

/// <summary>A slot holding the handle of the converter parameters (a 32-bit GCHandle).</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ᡃ {}

/// <summary>Element header: layer (ushort) +0, user layer +2, colour +4, dash style +5, thickness +6 (bytes), extension (int) +7.</summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct ᨾ {}

/// <summary>Dimension style: terminal sizes (double) of arrows +8, dots +16, slashes +24, squares +32, triangles +40.</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct ᨶ {}

/// <summary>Element converter: parameters part +12, fixed fill flag +28 and colour +32, header +38, element list handle +52, depth +56, meta-skip flag +60, text-fit flag +61, dimension style +62.</summary>
[StructLayout(LayoutKind.Sequential, Size = 112)]
internal struct ᩃ {}

/// <summary>Element list of a native drawing.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct bs {
	/// <summary>Entry: depth +0, type tag +4, body +8, header +12 (pointers are 32-bit).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct ᜀ { }
}

/// <summary>A slot holding the handle of a managed element list (a 32-bit GCHandle).</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct bt {}

/// <summary>Element writer: body +4 (count +4 and points +8 for point lists), point buffers +4632/+4636/+4640, header +4648.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4664)]
internal struct bp {}

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct p {}

/// <summary>Line: origin +0, vector +16.</summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct l {}

/// <summary>Circle: centre +0, radius +16.</summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct m {}

/// <summary>Ellipse: centre +0, radii +16, angle +32.</summary>
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct bk {}

/// <summary>Arc: centre +0, radius +16, trim origin +24 and size +32.</summary>
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct ᢨ {}

/// <summary>Elliptical arc: centre +0, radii +16, angle +32, trim origin +40 and size +48.</summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct bl {}

/// <summary>Rotated rectangle: origin +0, size +16, angle +32.</summary>
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct ᤁ {}

/// <summary>Bezier: origin +0, vector +16, control vectors +32 and +48.</summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct bm {}

/// <summary>Point (x, y).</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct n {}

/// <summary>Bezier point (x, y).</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct ឆ {}

/// <summary>Poly-curve point: flag +0, x +1, y +9.</summary>
[StructLayout(LayoutKind.Sequential, Size = 17)]
internal struct bn {}

/// <summary>Dot body: point +0, marker type +16.</summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct y {}

/// <summary>Line dimension body: line +0, terminal types +32 and +34, component flags +36, text pointer +40, text frame +48, font size +88.</summary>
[StructLayout(LayoutKind.Sequential, Size = 96)]
internal struct z {}

/// <summary>Line body (l).</summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct aa {}

/// <summary>Arc dimension body: elliptical arc +0, terminal types +56 and +58, component flags +60, text pointer +64, text frame +72, font size +112.</summary>
[StructLayout(LayoutKind.Sequential, Size = 120)]
internal struct ab {}

/// <summary>Circle body: circle +0, fill +24 (type, pattern, peak and base colour).</summary>
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct ac {}

/// <summary>Arc body (ᢨ).</summary>
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct ᡎ {}

/// <summary>Ellipse body: ellipse +0, fill +40.</summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct ae {}

/// <summary>Elliptical arc body (bl).</summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct ᩄ {}

/// <summary>Rectangle body: origin +0, size +16, fill +32.</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct ᢄ {}

/// <summary>Polyline body: point count +0, points +4.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct s {}

/// <summary>Polygon body: point count +0, points +4, fill +8.</summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct ag {}

/// <summary>Poly-bezier body: point count +0, points +4.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct t {}

/// <summary>Poly-bezier area body: point count +0, points +4, fill +8.</summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct ah {}

/// <summary>Poly-curve body: point count +0, points +4.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ᨷ {}

/// <summary>Poly-curve area body: point count +0, points +4, fill +8.</summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct ᜫ {}

/// <summary>Rotated rectangle body: rectangle +0, fill +40.</summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct bf {}

/// <summary>Bezier body (bm).</summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct ᩑ {}

/// <summary>Marker body: point +0, size +16, angle +24, marker type +32.</summary>
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct ᡜ {}

/// <summary>Text body: frame +0, font size +40, stretch +48, spacing +56, line spacing +64, orientation +72, text +80, family +84, style +88, alignment +89, fit flag +90.</summary>
[StructLayout(LayoutKind.Sequential, Size = 96)]
internal struct ai {}

/// <summary>Leader dimension body: point count +0, points +4, terminal type +8, component flags +12, text pointer +16, text frame +24, font size +64, frame ellipse +72, frame thickness +112, frame dash style +116.</summary>
[StructLayout(LayoutKind.Sequential, Size = 120)]
internal struct ᦁ {}

/// <summary>Holed poly-curve area body: frame point count +0 and points +4, hole count +8, holes +12 (count and points each), fill +16.</summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct ᥲ {}

/// <summary>Clothoid body: origin +0, angle +16, parameter +24, start length +32, end length +40, positive flag +48.</summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct ᣚ {}

/// <summary>Solid area body: point count +0, points +4, colour +8.</summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct ᝰ {}

/// <summary>Linked image body: path +0, frame +8.</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct ᡄ {}

/// <summary>Raster body: byte count +0, bytes +4, image type +8, placement +16, flags +56 (1 transparent, 2 one colour).</summary>
[StructLayout(LayoutKind.Sequential, Size = 60)]
internal struct ᦠ {}

/// <summary>Dimension style record (ᨶ).</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct ᠠ {}

/// <summary>Group body: name +0, uniform flags +4, coordinate system origin +8, scaling +24, angle +40.</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct ឱ {}

/// <summary>Named group body: name +0, uniform flags +4.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct v {}

/// <summary>Figure body (as ឱ).</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct w {}

/// <summary>Part body (as ឱ).</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct x {}

/// <summary>Group reference body (as ឱ).</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct ᧂ {}

/// <summary>Coordinate element body (as ឱ).</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct ad {}

/// <summary>Projection element body (as ឱ).</summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct ᣡ {}

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᢧ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᠢ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ជ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct av { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᡮ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct aw { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᜦ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ax { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ay { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᡝ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᤎ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᦆ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᨨ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᣗ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᦶ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct az { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᠻ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ba { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᦛ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᨂ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct bb { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct bc { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᢊ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᡞ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct bd { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᠽ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᨉ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᥔ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᨪ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct be { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ថ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct ᜀ { }

/// <summary>Element type tag.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct r { }

/// <summary>Native terminal kinds of dimension lines.</summary>
internal enum ᨳ : ushort
{
	Arrow = 1, OpenArrow, FilledArrow, ReverseArrow, ReverseOpenArrow, ReverseFilledArrow, Dot, Slash, DoubleArrow, FilledDot,
	BackSlash, HalfArrow, HalfOpenArrow, HalfFilledArrow, Circle, Cross, Square, FilledSquare, Triangle, FilledTriangle,
}
