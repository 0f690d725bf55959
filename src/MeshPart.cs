using System.Collections.Generic;

/// <summary>A mesh of one material.</summary>
internal sealed class MeshPart : ModelPart
{
	public MeshPart(FaceSet faces, ExportItem mesh)
	{
		this.Faces = faces;
		this.Mesh = mesh;
	}

	public FaceSet Faces { get; private set; }

	/// <summary>The mesh's material.</summary>
	public ExportItem Mesh { get; private set; }

	public override IEnumerable<FaceSet> MorphChildren()
	{
		yield return this.Faces;
	}

	public override IEnumerable<ExportItem> MorphChildrenTree()
	{
		yield return this.Mesh;
	}
}
