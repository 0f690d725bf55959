using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements.Standard3D;

/// <summary>
/// What the ArenaX 3D exporter writes of a section: the shapes made from its featured elements (meshes,
/// lines, animated models; invisible ones are left out), the collision geometry of its surfaces, and a
/// tree over each that sorts them by their boxes.
/// </summary>
internal sealed class ExportContext
{
	/// <summary>The most items a leaf of a tree holds.</summary>
	private const int LeafSize = 8;

	private readonly List<Node<ModelPart>> shapeNodes = new List<Node<ModelPart>>();
	private readonly List<ModelNodeList<ModelPart>> shapeLeaves = new List<ModelNodeList<ModelPart>>();
	private readonly List<Node<Geometry2>> geometryNodes = new List<Node<Geometry2>>();
	private readonly List<ModelNodeList<Geometry2>> geometryLeaves = new List<ModelNodeList<Geometry2>>();

	/// <param name="section">The section whose elements are written.</param>
	/// <param name="bounds">The box of the section's elements; meshes are stripped within it.</param>
	public ExportContext(Section section, Rect3D bounds)
	{
		this.Model = section.Model;
		this.Bounds = bounds;
		var parts = new List<ModelPart>();
		var geometries = new List<Geometry2>();
		foreach (BoundsVisitor visitor in new ElementWalker(section)) {
			ElementFeatureBuilder builder = CreateBuilder(visitor);
			if (builder == null)
				continue;
			parts.AddRange(builder.GetMeshParts(this));
			Geometry2[] passes = builder.GetShaderPasses();
			if (passes != null)
				geometries.AddRange(passes);
		}
		this.Parts = Number(parts);
		this.Geometries = Number(geometries);
		this.ShapeRoot = Build(this.Parts, this.shapeNodes, this.shapeLeaves);
		this.GeometryRoot = Build(this.Geometries, this.geometryNodes, this.geometryLeaves);
	}

	public Model Model { get; private set; }

	public Rect3D Bounds { get; private set; }

	/// <summary>The model's images, which texture materials show.</summary>
	public ImageMap Images
	{
		get { return this.Model.ImageMap; }
	}

	/// <summary>The shapes, in the order they are written (each one's <see cref="ModelItem.Order"/> is its index).</summary>
	public ModelPart[] Parts { get; private set; }

	/// <summary>The collision geometry, in the order it is written.</summary>
	public Geometry2[] Geometries { get; private set; }

	/// <summary>The root of the shapes' tree; null when there is no shape.</summary>
	public Part<ModelPart> ShapeRoot { get; private set; }

	/// <summary>The number of splits of the shapes' tree.</summary>
	public int ShapeCount
	{
		get { return this.shapeNodes.Count; }
	}

	/// <summary>The number of leaves of the shapes' tree.</summary>
	public int ShapeStride
	{
		get { return this.shapeLeaves.Count; }
	}

	public Part<Geometry2> GeometryRoot { get; private set; }

	/// <summary>The number of splits of the geometry's tree.</summary>
	public int GeometryOffset
	{
		get { return this.geometryNodes.Count; }
	}

	/// <summary>The number of leaves of the geometry's tree.</summary>
	public int GeometryStride
	{
		get { return this.geometryLeaves.Count; }
	}

	/// <summary>The splits of the shapes' tree in the order of their indices, then its leaves likewise.</summary>
	public IEnumerable<Part<ModelPart>> GetShapeParts()
	{
		return this.shapeNodes.Cast<Part<ModelPart>>().Concat(this.shapeLeaves);
	}

	/// <summary>The splits of the geometry's tree in the order of their indices, then its leaves likewise.</summary>
	public IEnumerable<Part<Geometry2>> GetGeometryParts()
	{
		return this.geometryNodes.Cast<Part<Geometry2>>().Concat(this.geometryLeaves);
	}

	/// <summary>Sets what a shape takes from its element: its box, its layer, whether it is shown and selected.</summary>
	public void Place(ModelPart part, Element element, Rect3D bounds)
	{
		part.Bounds = new BoundingBox(bounds);
		part.LayerId = element.Header.Layer;
		LayerItem layer = this.Model.LayerMap[element.Header.Layer];
		part.IsVisible = layer == null || layer.IsVisible;
		part.IsSelected = (element.States & ElementStates.Selected) != 0;
	}

	/// <summary>The builder of an element's shapes; null for an element that is not featured, is invisible, or has no shape the format holds.</summary>
	private static ElementFeatureBuilder CreateBuilder(BoundsVisitor visitor)
	{
		var featured = visitor.Parent as IFeaturedElement3D;
		if (featured == null || (featured.Features & ElementFeatures3D.Invisible) != 0)
			return null;
		var animation = visitor.Parent as AnimationMesh3DElement;
		if (animation != null)
			return animation.SourceMeshes != null ? new AnimationFeatureBuilder(visitor, featured.Features, animation.SourceMeshes, animation.Animations) : null;
		var compound = visitor.Parent as CompoundMesh3DElement;
		if (compound != null)
			return compound.Materials != null && compound.Meshes != null ? new MeshFeatureBuilder(visitor, featured.Features, compound.Materials, compound.Meshes) : null;
		var mesh = visitor.Parent as Mesh3DElement;
		if (mesh != null)
			return new MeshFeatureBuilder(visitor, featured.Features, new[] { mesh.Material }, new[] { mesh.Mesh });
		var lines = visitor.Parent as Lines3DElement;
		if (lines != null)
			return new LinesFeatureBuilder(visitor, featured.Features, lines.Color, lines.Lines);
		return null;
	}

	private static T[] Number<T>(List<T> items) where T : ModelItem
	{
		for (int index = 0; index < items.Count; index++)
			items[index].Order = index;
		return items.ToArray();
	}

	/// <summary>
	/// A tree over the items: a leaf when they are few, else a split across the longest side of their box
	/// at the median of their centres. Splits are numbered parents first.
	/// </summary>
	private static Part<T> Build<T>(T[] items, List<Node<T>> nodes, List<ModelNodeList<T>> leaves) where T : ModelItem
	{
		if (items.Length == 0)
			return null;
		Rect3D bounds = Rect3D.Empty;
		foreach (T item in items)
			bounds.Unite(item.Bounds.Actual);
		if (items.Length <= LeafSize) {
			var leaf = new ModelNodeList<T>(leaves.Count, bounds, items.Select(item => new ModelNode<T>(item)).ToArray());
			leaves.Add(leaf);
			return leaf;
		}
		Stage axis = bounds.Size.X >= bounds.Size.Y && bounds.Size.X >= bounds.Size.Z ? Stage.Start : bounds.Size.Y >= bounds.Size.Z ? Stage.Middle : Stage.End;
		Func<T, double> center = item => GetCoordinate(item.Bounds.Actual.Center, axis);
		T[] sorted = items.OrderBy(center).ToArray();
		int half = sorted.Length / 2;
		int index = nodes.Count;
		nodes.Add(null);
		Part<T> start = Build(sorted.Take(half).ToArray(), nodes, leaves);
		Part<T> end = Build(sorted.Skip(half).ToArray(), nodes, leaves);
		nodes[index] = new Node<T>(index, bounds, new Node<T>.Split(axis, center(sorted[half])), start, end);
		return nodes[index];
	}

	private static double GetCoordinate(CyteNo.TrendX.Math.Geometry.Vector3 point, Stage axis)
	{
		switch (axis) {
			case Stage.Start:
				return point.X;
			case Stage.Middle:
				return point.Y;
			default:
				return point.Z;
		}
	}
}
