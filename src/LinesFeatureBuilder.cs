using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;

/// <summary>The shape of a lines element: its segments in the section's coordinates, in its colour.</summary>
internal sealed class LinesFeatureBuilder : ElementFeatureBuilder
{
	private readonly BoundsVisitor visitor;
	private readonly ElementFeatures3D features;
	private readonly uint color;
	private readonly Lines3D lines;

	public LinesFeatureBuilder(BoundsVisitor visitor, ElementFeatures3D features, uint color, Lines3D lines)
	{
		this.visitor = visitor;
		this.features = features;
		this.color = color;
		this.lines = lines;
	}

	public override ModelPart[] GetMeshParts(ExportContext context)
	{
		if (this.lines.IsEmpty || (this.color >> 24) == 0)
			return new ModelPart[0];
		Vector3[] points = this.lines.Points;
		Matrix4? matrix = OperationElementModifier.GetElementToWorldMatrix3D(this.visitor.Items);
		if (matrix.HasValue)
			points = points.Select(point => Vector3.TransformPoint(point, matrix.Value)).ToArray();
		var placed = new Lines3D(points, this.lines.Indices);
		var part = new LinePart(new LineObject(placed), this.color);
		part.Kind = BuildFeatures(this.features, null);
		context.Place(part, this.visitor.Parent, placed.Bounds);
		return new ModelPart[] { part };
	}
}
