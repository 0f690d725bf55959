using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// Base class of primitive geometric objects.
	/// </summary>
	public abstract class EnumeratedPrimitive2D
	{
		/// <summary>
		/// The area to be filled of this <see cref="EnumeratedPrimitive2D"/>.
		/// </summary>
		public EnumeratedPrimitive2DArea Area;
		
		/// <summary>
		/// Specifies whether has stroke is enable for fill operations.
		/// </summary>
		public bool HasStroke = true;
		
		/// <summary>
		/// Initializes a new <see cref="EnumeratedPrimitive2D"/>.
		/// </summary>
		protected EnumeratedPrimitive2D()
		{
		}
	}

	/// <summary>
	/// Represents points like vertices or the endpoints of lines/curves.
	/// </summary>
	public sealed class PointEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <inheritdoc cref="Vector2"/>
		public Vector2 Point;
		
		/// <summary>
		/// Initializes an empty <see cref="PointEnumeratedPrimitive2D"/>.
		/// </summary>
		public PointEnumeratedPrimitive2D()
		{
		}

		/// <summary>
		/// Initializes this <see cref="PointEnumeratedPrimitive2D"/> with given parameters.
		/// </summary>
		/// <param name="point">Initial Vector2 of the point.</param>
		public PointEnumeratedPrimitive2D(Vector2 point)
		{
			// Vector2 is assigned by value here, so the stored point is independent of the
			// caller's variable only if Vector2 is a struct.
			Point = point;
		}
	}

	/// <summary>
	/// Represents line segment.
	/// </summary>
	public sealed class LineEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <inheritdoc cref="Line2D"/>
		public Line2D Line;
		
		/// <summary>
		/// Initializes an empty <see cref="LineEnumeratedPrimitive2D"/>.
		/// </summary>
		public LineEnumeratedPrimitive2D()
		{
		}

		/// <summary>
		/// Initializes this <see cref="LineEnumeratedPrimitive2D"/> with given parameters.
		/// </summary>
		/// <param name="line">Initial Line of the line segment.</param>
		public LineEnumeratedPrimitive2D(Line2D line)
		{
			// Line2D is stored as given; the transform methods change this field in place.
			Line = line;
		}
	}

	/// <summary>
	/// Represents infinite lines and rays.
	/// </summary>
	public sealed class InfiniteLineEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <inheritdoc cref="InfiniteLine2D"/>
		public InfiniteLine2D InfiniteLine;
		
		/// <summary>
		/// Initializes an empty <see cref="InfiniteLineEnumeratedPrimitive2D"/>.
		/// </summary>
		public InfiniteLineEnumeratedPrimitive2D()
		{
		}

		/// <summary>
		/// Intitializes this <see cref="InfiniteLineEnumeratedPrimitive2D"/> with given parameters.
		/// </summary>
		/// <param name="infiniteLine">Initial InfiniteLine of this element.</param>
		public InfiniteLineEnumeratedPrimitive2D(InfiniteLine2D infiniteLine)
		{
			// The stored InfiniteLine is changed in place when a matrix is applied during
			// enumeration.
			InfiniteLine = infiniteLine;
		}
	}
}
