/*
 * Flag set of GDI drawing restrictions; All combines the three nonzero flags.
 */
using System;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	[Flags]
	public enum DrawRestrictionGdi2D
	{
		None = 0,
		NoDraw = 1,
		NullBrush = 2,
		SolidPen = 4,
		All = 7,
	}
}
