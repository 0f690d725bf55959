namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// The numeric steps that the curve shapes share: the nearest point on a parametric curve, a
	/// segment against the unit circle, and containment in a rotated rectangle.
	/// </summary>
	internal static class CurveUtility2D
	{
		/// <summary>
		/// The distance from a point to a curve p(t), t in [t0, t1]. The curve is sampled first and
		/// the best sample is then narrowed by a golden-section search between its neighbours,
		/// which finds the nearest point as long as the samples are closer than the curve's bends.
		/// </summary>
		public static double GetDistance(Func<double, Vector2> curve, Vector2 point, double t0, double t1, int sampleCount)
		{
			Func<double, double> distance = t => (curve(t) - point).Length;
			var step = (t1 - t0) / sampleCount;
			var best = 0;
			var bestDistance = distance(t0);
			for (int i = 1; i <= sampleCount; i++)
			{
				var d = distance(t0 + step * i);
				if (d < bestDistance)
				{
					best = i;
					bestDistance = d;
				}
			}

			var a = t0 + step * System.Math.Max(best - 1, 0);
			var b = t0 + step * System.Math.Min(best + 1, sampleCount);
			var ratio = (System.Math.Sqrt(5d) - 1d) / 2d;
			for (int i = 0; i < 60 && System.Math.Abs(b - a) > 1e-15 * (1d + System.Math.Abs(a)); i++)
			{
				var c = b - (b - a) * ratio;
				var d = a + (b - a) * ratio;
				if (distance(c) < distance(d))
				{
					b = d;
				}
				else
				{
					a = c;
				}
			}

			return System.Math.Min(bestDistance, distance((a + b) / 2d));
		}

		/// <summary>
		/// The parameters s where the line start + s * vector meets the unit circle about the
		/// origin, only those in [0, 1] when the line is bounded (a segment). A line of zero length
		/// gives none.
		/// </summary>
		public static double[] IntersectUnitCircle(Vector2 start, Vector2 vector, bool bounded)
		{
			var a = vector.X * vector.X + vector.Y * vector.Y;
			if (a == 0d)
			{
				return new double[0];
			}

			var b = 2d * (start.X * vector.X + start.Y * vector.Y);
			var c = start.X * start.X + start.Y * start.Y - 1d;
			var discriminant = b * b - 4d * a * c;
			if (discriminant < 0d)
			{
				return new double[0];
			}

			var root = System.Math.Sqrt(discriminant);
			var tolerance = 1e-12;
			var result = new System.Collections.Generic.List<double>(2);
			foreach (var s in new[] { (-b - root) / (2d * a), (-b + root) / (2d * a) })
			{
				if (!bounded || (s >= -tolerance && s <= 1d + tolerance))
				{
					result.Add(s);
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// A shape lies in a rotated rectangle when its bounds, taken in the rectangle's own
		/// unrotated frame, lie in the rectangle.
		/// </summary>
		public static bool IsContainedBy(Func<Matrix2D, Rect2D> getTransformedBounds, RotatedRect2D rotatedRect)
		{
			if (rotatedRect.IsEmpty)
			{
				return false;
			}

			var bounds = getTransformedBounds(Matrix2D.RotationAt(-rotatedRect.Angle, rotatedRect.Origin));
			return !bounds.IsEmpty && bounds.IsContainedBy(rotatedRect.GetRect());
		}

		/// <summary>
		/// The bounds of the given points, empty when there are none.
		/// </summary>
		public static Rect2D GetBounds(params Vector2[] points)
		{
			return new Polyline2D(points).Bounds;
		}
	}
}
