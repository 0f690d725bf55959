using System;
using CyteNo.TrendX.Math.Analysis;
using CyteNo.TrendX.Math.Geometry;
using Xunit;

namespace CyteNo.TrendX.Tests.Analysis
{
	using Math = System.Math;

	public class AnalysisTests
	{
		[Fact]
		public void GaussLegendreIsExactForCubicsAndSignedForReversedBounds()
		{
			Func<double, double> cube = x => x * x * x;
			Assert.Equal(4d, NumericalIntegral.GaussLegendre(cube, 0, 2, 2), 12);
			Assert.Equal(-4d, NumericalIntegral.GaussLegendre(cube, 2, 0), 12);
			// Only 2 to 7 sample points are supported; other counts give 0.
			Assert.Equal(0d, NumericalIntegral.GaussLegendre(cube, 0, 2, 8));
		}

		[Fact]
		public void GaussLegendreWithSixPointsIsExactForDegreeEleven()
		{
			// Six points are exact up to degree 11: the integral of x^11 + x^10 over [0, 1] is 1/12 + 1/11.
			Assert.Equal(1d / 12 + 1d / 11, NumericalIntegral.GaussLegendre(x => Math.Pow(x, 11) + Math.Pow(x, 10), 0, 1, 6), 1e-15);
		}

		[Fact]
		public void NewtonMethodConvergesOrStopsOnAFlatSlope()
		{
			bool converged;
			var root = NumericalDifferential.NewtonMethod(x => x * x - 2, x => 2 * x, 1, 1e-12, out converged);
			Assert.True(converged);
			Assert.Equal(Math.Sqrt(2), root.Value, 10);

			Assert.Null(NumericalDifferential.NewtonMethod(x => x * x + 1, x => 2 * x, 0, 1e-12, out converged));
			Assert.False(converged);
			Assert.Null(NumericalDifferential.NewtonMethod(null, x => x, 0, 1e-12, out converged));
		}

		[Fact]
		public void CurvatureAndCurveLengthOfACircle()
		{
			// Radius 2: curvature 1/2, a quarter turn is Pi long.
			double k = NumericalDifferential.GetCurvature(
				t => 2 * Math.Cos(t), t => 2 * Math.Sin(t),
				t => -2 * Math.Sin(t), t => 2 * Math.Cos(t),
				t => -2 * Math.Cos(t), t => -2 * Math.Sin(t), 0.3);
			Assert.Equal(0.5, k, 12);

			Func<double, Vector2> velocity = t => new Vector2(-2 * Math.Sin(t), 2 * Math.Cos(t));
			Assert.Equal(Math.PI, NumericalDifferential.GetCurveLength(velocity, 0, Math.PI / 2), 9);
			Assert.Equal(-Math.PI, NumericalDifferential.GetCurveLength(velocity, Math.PI / 2, 0), 9);
		}
	}
}
