using CyteNo.TrendX.Math.Geometry3D;

/// <summary>
/// A split of a tree: the items whose centres lie below the split plane go to <see cref="StartPart"/>,
/// the others to <see cref="EndPart"/>.
/// </summary>
internal sealed class Node<T> : Part<T> where T : ModelItem
{
	public Node(int index, Rect3D bounds, Split lineStyle, Part<T> startPart, Part<T> endPart)
		: base(index, new BoundingBox(bounds))
	{
		this.LineStyle = lineStyle;
		this.StartPart = startPart;
		this.EndPart = endPart;
	}

	/// <summary>The split plane.</summary>
	public Split LineStyle { get; private set; }

	public Part<T> StartPart { get; private set; }

	public Part<T> EndPart { get; private set; }

	/// <summary>A split plane: its axis (<see cref="Stage.Start"/> X, <see cref="Stage.Middle"/> Y, <see cref="Stage.End"/> Z) and its place on the axis.</summary>
	public struct Split
	{
		public Split(Stage pattern, double thickness)
		{
			this.Pattern = pattern;
			this.Thickness = thickness;
		}

		public Stage Pattern;

		public double Thickness;
	}
}
