using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry2D
{
	public class CircleEllipseTests
	{
		const double Pi = System.Math.PI;

		[Fact]
		public void ACircleStretchedByAMatrixBecomesAnEllipseThroughTheMovedPoints()
		{
			var circle = new Circle2D(1, 2, 3);
			Circle2D same;
			Ellipse2D ellipse;
			Assert.Equal(0, Circle2D.TransformSuitably(circle, Matrix2D.Rotation(0.3) * Matrix2D.Translation(1, 1), out same, out ellipse));
			ArcTests.Near(3, same.Radius);

			var shear = new Matrix2D(2, 0, 1, 1, 5, 0);
			Assert.Equal(1, Circle2D.TransformSuitably(circle, shear, out same, out ellipse));
			foreach (var angle in new[] { 0, 1.0, 2.5, 4 })
			{
				var point = new Vector2(1 + 3 * System.Math.Cos(angle), 2 + 3 * System.Math.Sin(angle));
				point.TransformPoint(shear);
				ArcTests.Near(0, ellipse.GetDistance(point), 1e-7);
			}
		}

		[Fact]
		public void CircleHitsAndApproximations()
		{
			var circle = new Circle2D(0, 0, 2);
			Assert.True(circle.Contains(new Vector2(1, 1)));
			Assert.False(circle.Contains(new Vector2(2, 1)));
			ArcTests.Near(1, circle.GetDistance(new Vector2(0, 3)));
			Assert.True(circle.IntersectsWith(Line2D.FromStartEnd(new Vector2(0, 0), new Vector2(0, 5))));
			Assert.False(circle.IntersectsWith(Line2D.FromStartEnd(new Vector2(-1, 0), new Vector2(1, 0))));
			ArcTests.Near(-2, -2, 2, 2, circle.Bounds);

			// A chord over a quarter turn of a circle of radius 2 leaves it by 2 (1 - cos 45deg).
			Assert.Equal(4, circle.GetPseudoDivisionCount(0.6));
			Assert.True(circle.GetPseudoDivisionCount(0.0001) > 300);
			var points = circle.GetApproximation(8, true);
			Assert.Equal(9, points.Length);
			ArcTests.Near(points[0], points[8]);
			Assert.Equal(8, circle.GetPseudoPolygon(8).Points.Length);
		}

		[Fact]
		public void ARotatedEllipseHasTheBoundsOfItsTiltedAxes()
		{
			var ellipse = new Ellipse2D(new Vector2(0, 0), new Vector2(2, 1), Pi / 2);
			ArcTests.Near(-1, -2, 1, 2, ellipse.Bounds);
			ArcTests.Near(new Vector2(0, 2), ellipse.RadiusXVector);
			Assert.True(ellipse.Contains(new Vector2(0, 1.9)));
			Assert.False(ellipse.Contains(new Vector2(1.1, 0)));
			ArcTests.Near(0.5, ellipse.GetDistance(new Vector2(0, 2.5)), 1e-7);
			Assert.True(ellipse.IntersectsWith(Line2D.FromStartEnd(new Vector2(-3, 0), new Vector2(0, 0))));

			var rotatedRect = new RotatedRect2D(new Vector2(-1, -2), new Vector2(2, 4), 0);
			Assert.True(ellipse.IsContainedBy(rotatedRect));
			ellipse.Center += new Vector2(0.5, 0);
			Assert.False(ellipse.IsContainedBy(rotatedRect));
		}

		[Fact]
		public void ToStringReadsBack()
		{
			Ellipse2D ellipse;
			Assert.True(Ellipse2D.TryParse(new Ellipse2D(new Vector2(1, 2), new Vector2(3, 4), 0.5).ToString(), out ellipse));
			ArcTests.Near(0.5, ellipse.Angle);
			ArcTests.Near(new Vector2(3, 4), ellipse.Radius);
			Circle2D circle;
			Assert.True(Circle2D.TryParse(new Circle2D(1, 2, 3).ToString(), out circle));
			ArcTests.Near(3, circle.Radius);
		}
	}
}
