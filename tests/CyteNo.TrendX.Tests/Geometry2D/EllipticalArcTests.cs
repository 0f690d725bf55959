using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry2D
{
	public class EllipticalArcTests
	{
		const double Pi = System.Math.PI;

		[Fact]
		public void TransformCarriesEveryPointOfTheArcEvenThroughAMirror()
		{
			var arc = new EllipticalArc2D(new Vector2(1, 2), new Vector2(3, 1), 0.4, 0.2, 2.5);
			foreach (var matrix in new[] { new Matrix2D(1, 0.5, -0.3, 2, 4, -1), Matrix2D.Scaling(-1, 2) })
			{
				var moved = EllipticalArc2D.Transform(arc, matrix);
				for (int i = 0; i <= 4; i++)
				{
					var point = arc.GetPoint(arc.Trim.Start + arc.Trim.Size * i / 4);
					point.TransformPoint(matrix);
					ArcTests.Near(point, moved.GetPoint(moved.Trim.Start + moved.Trim.Size * i / 4), 1e-9);
				}
			}
		}

		[Fact]
		public void BoundsLengthAndDirectionOfAQuarter()
		{
			var arc = new EllipticalArc2D(new Ellipse2D(Vector2.Zero, new Vector2(2, 1), 0), -Pi / 4, Pi / 2);
			var s = System.Math.Sqrt(0.5);
			ArcTests.Near(2 * s, -s, 2, s, arc.Bounds);

			var quarterCircle = new EllipticalArc2D(Vector2.Zero, new Vector2(2, 2), 0, 0, Pi / 2);
			ArcTests.Near(Pi, quarterCircle.Length, 1e-9);

			// The direction is the ellipse parameter, not the polar angle of the point.
			ArcTests.Near(Pi / 4, arc.GetDirection(new Vector2(2 * s, s)));
			ArcTests.Near(0, arc.GetDistance(new Vector2(2 * s, s)), 1e-9);
			ArcTests.Near(1, arc.GetDistance(new Vector2(3, 0)), 1e-7);
			Assert.True(arc.IntersectsWith(Line2D.FromStartEnd(new Vector2(0, 0), new Vector2(3, 0))));
			Assert.False(arc.IntersectsWith(Line2D.FromStartEnd(new Vector2(0, 0), new Vector2(-3, 0))));
		}

		[Fact]
		public void AnArcFromItsFocusesStartsAndEndsAtTheGivenPoints()
		{
			var ellipse = new EllipticalArc2D(new Vector2(1, 1), new Vector2(5, 3), 0.3, 0.5, 2);
			Vector2 focus0, focus1;
			ellipse.GetFocuses(out focus0, out focus1);
			ArcTests.Near(8, (focus1 - focus0).Length);

			var rebuilt = EllipticalArc2D.FromFocusesStartEnd(focus0, focus1, ellipse.Start, ellipse.End, false);
			ArcTests.Near(ellipse.Start, rebuilt.Start, 1e-9);
			ArcTests.Near(ellipse.End, rebuilt.End, 1e-9);
			ArcTests.Near(2, rebuilt.Trim.Size, 1e-9);
			ArcTests.Near(2 - 2 * Pi, EllipticalArc2D.FromFocusesStartEnd(focus0, focus1, ellipse.Start, ellipse.End, true).Trim.Size, 1e-9);
		}

		[Fact]
		public void ToStringReadsBack()
		{
			EllipticalArc2D parsed;
			Assert.True(EllipticalArc2D.TryParse(new EllipticalArc2D(new Vector2(1, 2), new Vector2(3, 4), 0.5, -1, 2).ToString(), out parsed));
			ArcTests.Near(-1, parsed.Trim.Origin);
			ArcTests.Near(2, parsed.Trim.Size);
		}
	}
}
