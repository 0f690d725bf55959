using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.VisualModel.Base3D;

/// <summary>
/// An animated model: its node tree and its animations. Its meshes are written node by node, each node
/// before its children.
/// </summary>
internal sealed class AnimatedObject : ModelPart
{
	public AnimatedObject(MeshGraph.MeshNode rootNode, Animations3D animations)
	{
		this.RootNode = rootNode;
		this.Animations = animations;
	}

	public MeshGraph.MeshNode RootNode { get; private set; }

	/// <summary>The animations; null when the model has none.</summary>
	public Animations3D Animations { get; private set; }

	public override IEnumerable<FaceSet> MorphChildren()
	{
		return this.RootNode.Descendants().SelectMany(node => node.Faces);
	}

	public override IEnumerable<ExportItem> MorphChildrenTree()
	{
		return this.RootNode.Descendants().SelectMany(node => node.Materials);
	}
}
