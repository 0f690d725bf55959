namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 入力の位置を合わせる (スナップする) 対象の種類を表します。値は組み合わせて使います。
	/// </summary>
	[Flags]
	public enum SnapType
	{
		/// <summary>スナップしません。</summary>
		None = 0,
		Free = 0x1,
		Ruler = 0x2,
		RulerGrid = 0x4,
		RulerAngle = 0x8,
		GridBase = 0x10,
		Element = 0x20,
		ElementTerminal = 0x40,
		ElementCenter = 0x80,
		ElementDivision = 0x100,
		ElementEdge = 0x200,
		ElementFace = 0x400,
		ElementIntersection = 0x800,
		ElementGroup = 0x1000,
		PointGroup = 0x2000,
		Restriction = 0x4000,
		Correction = 0x8000,
		Axis = 0x10000,
		CompositeExcludingSnapPosition = 0x20000,
	}
}
