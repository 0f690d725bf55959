using System;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// The features of a 3D element that its drawing and the exporters read
	/// (<see cref="IFeaturedElement3D.Features"/>); saved by name.
	/// </summary>
	[Flags]
	public enum ElementFeatures3D
	{
		/// <summary>An ordinary element: drawn and exported as it is.</summary>
		None = 0,
		/// <summary>The element is not drawn, and the exporters leave it out.</summary>
		Invisible = 0x1,
		/// <summary>The name the line and mesh elements use for <see cref="Invisible"/>.</summary>
		NonVisible = Invisible,
		/// <summary>The name the mesh element uses for <see cref="Invisible"/>.</summary>
		DoNotDraw = Invisible,
		/// <summary>The element is a surface that the exporters append to the one below it.</summary>
		Surface = 0x2,
	}
}
