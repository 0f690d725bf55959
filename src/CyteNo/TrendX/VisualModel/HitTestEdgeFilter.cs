namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 点によるヒットテストで、縁として数える形状の種類を表します。None は縁を区別しないテストです。
	/// </summary>
	[Flags]
	public enum HitTestEdgeFilter
	{
		None = 0,
		Points = 0x1,
		Lines = 0x2,
		InfiniteLines = 0x4,
		Arcs = 0x8,
		EllipticalArcs = 0x10,
		Beziers = 0x20,
		Rects = 0x40,
		RotatedRects = 0x80,
		Circles = 0x100,
		Ellipses = 0x200,
		Polylines = 0x400,
		PolyBeziers = 0x800,
		PolyCurves = 0x1000,
		Polygons = 0x2000,
		PolyBezierAreas = 0x4000,
		PolyCurveAreas = 0x8000,
	}
}
