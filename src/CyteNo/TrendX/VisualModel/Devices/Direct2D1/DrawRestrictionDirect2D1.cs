using System;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// Flags that can be combined. None means no restriction.
	/// </summary>
	[Flags]
	public enum DrawRestrictionDirect2D1
	{
		None		= 0b0000000000000000,
		NoDraw		= 0b0000000000000001,
		SolidPen	= 0b0000000000000010,
		/// <summary>The name under which the elements read <see cref="NoDraw"/> for a picture's position.</summary>
		LimitDrawingPosition	= NoDraw,
		/// <summary>The name under which the elements read <see cref="NoDraw"/> for a rotated text background.</summary>
		RotateDisable	= NoDraw,
	}
}
