using CyteNo.TrendX.Math.Geometry3D;

/// <summary>
/// Collision geometry of an ArenaX 3D file: the planes of a surface's triangles, which a viewer walks on.
/// </summary>
internal sealed class Geometry2 : ModelItem
{
	public Geometry2(Plane3D[] planes)
	{
		this.Planes = planes;
	}

	public Plane3D[] Planes { get; private set; }
}
