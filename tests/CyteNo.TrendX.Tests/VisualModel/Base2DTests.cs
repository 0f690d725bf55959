using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	/// <summary>
	/// Base2D's primitive enumeration as an element drives it (<c>operation.Act(modifier, shape, ...)</c>):
	/// what reaches the action for the kinds asked, and how the element's and the operation's matrices
	/// carry each primitive into section coordinates.
	/// </summary>
	public class Base2DTests
	{
		private static EnumerateTransformedPrimitives2DElementOperation Collect(EnumeratePrimitives2DKind kind, Matrix2D? matrix, List<EnumeratedPrimitive2D> seen)
		{
			return new EnumerateTransformedPrimitives2DElementOperation(null, EnumeratePrimitives2DPurpose.Select, kind, matrix, (op, p) => seen.Add(p), null);
		}

		[Fact]
		public void RectReachesTheActionInSectionCoordinates()
		{
			var seen = new List<EnumeratedPrimitive2D>();
			var modifier = new OperationElementModifier(null, MatrixPair2D.FromLocalToWorld(Matrix2D.Translation(10, 0)), false);

			// Rotated by a quarter turn after the element's shift: still a rectangle, now turned.
			var operation = Collect(EnumeratePrimitives2DKind.Stroke, Matrix2D.Rotation(AngleType.Pi / 2), seen);
			Assert.True(operation.Act(modifier, new Rect2D(0, 0, 2, 1), true, EnumeratedPrimitive2DArea.None));
			var turned = Assert.IsType<RotatedRectEnumeratedPrimitive2D>(seen[0]);
			Assert.Equal(0, turned.RotatedRect.Origin.X, 9);
			Assert.Equal(10, turned.RotatedRect.Origin.Y, 9);
			Assert.Equal(AngleType.Pi / 2, turned.RotatedRect.Angle, 9);

			// A shear keeps no right angle: the rectangle arrives as a polygon.
			seen.Clear();
			operation = Collect(EnumeratePrimitives2DKind.Stroke, new Matrix2D(1, 0, 1, 1, 0, 0), seen);
			operation.Act(null, new Rect2D(0, 0, 2, 1), true, EnumeratedPrimitive2DArea.None);
			Assert.IsType<PolygonEnumeratedPrimitive2D>(seen[0]);
		}

		[Fact]
		public void KindsDecideWhichStrokesAndAreasAreReported()
		{
			var seen = new List<EnumeratedPrimitive2D>();
			var strokes = Collect(EnumeratePrimitives2DKind.Stroke, null, seen);
			var circle = new Circle2D(new Vector2(0, 0), 1);

			// A filled shape without a stroke is left out when only strokes are asked for...
			Assert.False(strokes.Act(null, circle, false, EnumeratedPrimitive2DArea.Fill));
			// ...but a solid area always counts, and a line is a stroke.
			Assert.True(strokes.Act(null, circle, false, EnumeratedPrimitive2DArea.Solid));
			Assert.True(strokes.Act(null, new Line2D(0, 0, 1, 1)));
			Assert.Equal(2, seen.Count);

			var fills = Collect(EnumeratePrimitives2DKind.Fill, null, seen);
			Assert.True(fills.Act(null, circle, false, EnumeratedPrimitive2DArea.Fill));
			Assert.False(fills.Act(null, new Line2D(0, 0, 1, 1)));
		}
	}
}
