using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Elements.Standard3D;

/// <summary>
/// The shape of an animated mesh element: its node tree with each node's meshes in the node's own
/// coordinates (the root's transform places the model in the section), and its animations. Meshes
/// whose material the format can't hold are left out.
/// </summary>
internal sealed class AnimationFeatureBuilder : ElementFeatureBuilder
{
	private readonly BoundsVisitor visitor;
	private readonly ElementFeatures3D features;
	private readonly AnimationMesh3DNode source;
	private readonly Animations3D animations;

	public AnimationFeatureBuilder(BoundsVisitor visitor, ElementFeatures3D features, AnimationMesh3DNode source, Animations3D animations)
	{
		this.visitor = visitor;
		this.features = features;
		this.source = source;
		this.animations = animations;
	}

	public override ModelPart[] GetMeshParts(ExportContext context)
	{
		Matrix4? matrix = OperationElementModifier.GetElementToWorldMatrix3D(this.visitor.Items);
		MeshGraph.MeshNode root = CreateNode(this.source, matrix, context);
		var part = new AnimatedObject(root, this.animations);
		part.Kind = BuildFeatures(this.features, null);
		Rect3D bounds = this.source.GetWholeBounds(this.animations, this.visitor.Items, true);
		context.Place(part, this.visitor.Parent, bounds);
		return new ModelPart[] { part };
	}

	private static MeshGraph.MeshNode CreateNode(AnimationMesh3DNode node, Matrix4? placement, ExportContext context)
	{
		Matrix4 transform = placement.HasValue ? node.Transform * placement.Value : node.Transform;
		var faces = new System.Collections.Generic.List<FaceSet>();
		var items = new System.Collections.Generic.List<ExportItem>();
		int count = node.Meshes != null && node.Materials != null ? System.Math.Min(node.Meshes.Length, node.Materials.Length) : 0;
		for (int index = 0; index < count; index++) {
			Mesh3D mesh = node.Meshes[index];
			ExportItem item = node.Materials[index] != null ? ExportItem.FromMaterial(node.Materials[index], context) : null;
			if (item == null || mesh.IsEmpty)
				continue;
			StrippedMesh3D stripped = mesh.Strip(mesh.Bounds);
			if (stripped.IsEmpty)
				continue;
			faces.Add(new FaceSet(stripped));
			items.Add(item);
		}
		MeshGraph.MeshNode[] children = node.Children != null ? node.Children.Select(child => CreateNode(child, null, context)).ToArray() : null;
		return new MeshGraph.MeshNode(node.Id, transform, faces.ToArray(), items.ToArray(), children);
	}
}
