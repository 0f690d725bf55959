using CyteNo.TrendX.Math.Geometry3D;

/// <summary>A mesh as the ArenaX 3D exporter writes it: triangle strips in the section's coordinates.</summary>
internal sealed class FaceSet
{
	public FaceSet(StrippedMesh3D mesh)
	{
		this.Mesh = mesh;
	}

	public StrippedMesh3D Mesh { get; private set; }

	/// <summary>The sorted indices of the vertices whose normals are marked (the low bit of Z set); null marks none.</summary>
	public uint[] NormalIndices { get; set; }
}
