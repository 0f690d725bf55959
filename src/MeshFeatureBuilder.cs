using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;

/// <summary>
/// The shapes of a mesh element: one mesh for each mesh with a material the format holds (material i
/// with mesh i), in the section's coordinates. A surface also gives collision geometry: the planes of
/// each mesh's triangles.
/// </summary>
internal sealed class MeshFeatureBuilder : ElementFeatureBuilder
{
	private readonly BoundsVisitor visitor;
	private readonly ElementFeatures3D features;
	private readonly Material[] materials;
	private readonly Mesh3D[] meshes;
	private readonly List<FaceSet> faces = new List<FaceSet>();

	public MeshFeatureBuilder(BoundsVisitor visitor, ElementFeatures3D features, Material[] materials, Mesh3D[] meshes)
	{
		this.visitor = visitor;
		this.features = features;
		this.materials = materials;
		this.meshes = meshes;
	}

	public override ModelPart[] GetMeshParts(ExportContext context)
	{
		Matrix4? matrix = OperationElementModifier.GetElementToWorldMatrix3D(this.visitor.Items);
		var parts = new List<ModelPart>();
		int count = System.Math.Min(this.materials.Length, this.meshes.Length);
		for (int index = 0; index < count; index++) {
			Material material = this.materials[index];
			Mesh3D mesh = this.meshes[index];
			if (material == null || mesh.IsEmpty)
				continue;
			ExportItem item = ExportItem.FromMaterial(material, context);
			if (item == null)
				continue;
			mesh = mesh.Clone();
			if (matrix.HasValue)
				mesh.Transform(matrix.Value);
			StrippedMesh3D stripped = mesh.Strip(context.Bounds);
			if (stripped.IsEmpty)
				continue;
			var faceSet = new FaceSet(stripped);
			this.faces.Add(faceSet);
			var part = new MeshPart(faceSet, item);
			part.Kind = BuildFeatures(this.features, item);
			context.Place(part, this.visitor.Parent, stripped.Bounds);
			parts.Add(part);
		}
		return parts.ToArray();
	}

	public override Geometry2[] GetShaderPasses()
	{
		if ((this.features & ElementFeatures3D.Surface) == 0)
			return null;
		return this.faces.Select(CreateGeometry).ToArray();
	}

	private static Geometry2 CreateGeometry(FaceSet faces)
	{
		Plane3D[] planes = faces.Mesh.Triangles.Select(triangle => Plane3D.FromPointNormal(triangle.Point0, triangle.Normal)).ToArray();
		var geometry = new Geometry2(planes);
		geometry.Bounds = new BoundingBox(faces.Mesh.Bounds);
		return geometry;
	}
}
