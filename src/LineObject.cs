using CyteNo.TrendX.Math.Geometry3D;

/// <summary>Line segments as the ArenaX 3D exporter writes them, in the section's coordinates.</summary>
internal sealed class LineObject
{
	public LineObject(Lines3D lines)
	{
		this.Lines = lines;
	}

	public Lines3D Lines { get; private set; }
}
