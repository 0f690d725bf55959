using CyteNo.TrendX.Math.Geometry3D;

/// <summary>
/// The box that an item, or a node of the ArenaX 3D exporter's trees, takes in the section.
/// </summary>
internal sealed class BoundingBox
{
	public BoundingBox(Rect3D actual)
	{
		this.Actual = actual;
	}

	/// <summary>The box.</summary>
	public Rect3D Actual { get; private set; }
}
