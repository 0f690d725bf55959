using System.Linq;
using CyteNo.TrendX.Math.Algebra;
using CyteNo.TrendX.Math.Geometry;
using Xunit;

namespace CyteNo.TrendX.Tests.Algebra
{
	public class AlgebraTests
	{
		private static double[] Sorted(System.Collections.Generic.List<double> roots)
		{
			return roots.OrderBy(x => x).ToArray();
		}

		[Fact]
		public void QuadraticHasBothRootsAndNoneWhenComplex()
		{
			Assert.Equal(new[] { 1d, 2d }, Sorted(AlgebraicEquation.SolveEquation2ndDegree(1, -3, 2)));
			Assert.Null(AlgebraicEquation.SolveEquation2ndDegree(1, 0, 1));
			// A zero leading coefficient falls back to the linear equation 2x + 4 = 0.
			Assert.Equal(new[] { -2d }, AlgebraicEquation.SolveEquation2ndDegree(0, 2, 4).ToArray());
			Assert.Null(AlgebraicEquation.SolveEquation1stDegree(0, 1));
		}

		[Fact]
		public void CubicWithThreeRealRootsUsesVieteMethod()
		{
			// (x-1)(x-2)(x-3)
			bool casusIrreducibilis;
			var roots = AlgebraicEquation.SolveEquation3rdDegree(1, -6, 11, -6, out casusIrreducibilis);
			Assert.True(casusIrreducibilis);
			var sorted = Sorted(roots);
			Assert.Equal(3, sorted.Length);
			for (int i = 0; i < 3; i++)
			{
				Assert.Equal(i + 1d, sorted[i], 9);
			}
		}

		[Fact]
		public void CubicWithOneRealRootUsesCardano()
		{
			// (x-2)(x^2+1)
			bool casusIrreducibilis;
			var roots = AlgebraicEquation.SolveEquation3rdDegree(1, -2, 1, -2, out casusIrreducibilis);
			Assert.False(casusIrreducibilis);
			Assert.Single(roots);
			Assert.Equal(2d, roots[0], 9);
			Assert.Equal(-3d, AlgebraicEquation.CubicRoot(-27), 9);
		}

		[Fact]
		public void QuarticRootsByFerrariAndAsBiquadratic()
		{
			// (x-1)(x-2)(x-3)(x-4)
			var ferrari = Sorted(AlgebraicEquation.SolveEquation4thDegree(1, -10, 35, -50, 24));
			Assert.Equal(4, ferrari.Length);
			for (int i = 0; i < 4; i++)
			{
				Assert.Equal(i + 1d, ferrari[i], 6);
			}

			// (x^2-1)(x^2-4) has no odd terms and is solved as a quadratic in x^2.
			Assert.Equal(new[] { -2d, -1d, 1d, 2d }, Sorted(AlgebraicEquation.SolveEquation4thDegree(1, 0, -5, 0, 4)));
		}

		[Fact]
		public void LinearSystemIsSolvedThroughTheInverse()
		{
			var a = new SquareMatrix(2, new double[,] { { 2, 1 }, { 1, 3 } });
			double[] x;
			Assert.True(LinearAlgebra.SolveSimultaneousLinearEquations(a, out x, new[] { 3d, 5d }));
			Assert.Equal(0.8, x[0], 12);
			Assert.Equal(1.4, x[1], 12);

			Vector2[] xv;
			Assert.True(LinearAlgebra.SolveSimultaneousLinearEquations(a, out xv, new[] { new Vector2(3, 1), new Vector2(5, 3) }));
			Assert.Equal(0.8, xv[0].X, 12);
			Assert.Equal(0d, xv[0].Y, 12);
			Assert.Equal(1d, xv[1].Y, 12);
		}

		[Fact]
		public void LinearSystemFailsOnSingularOrMismatchedInput()
		{
			var singular = new SquareMatrix(2, new double[,] { { 1, 2 }, { 2, 4 } });
			double[] x;
			Assert.False(LinearAlgebra.SolveSimultaneousLinearEquations(singular, out x, new[] { 1d, 2d }));
			Assert.Null(x);
			Assert.False(LinearAlgebra.SolveSimultaneousLinearEquations(SquareMatrix.Identity(3), out x, new[] { 1d, 2d }));
			Assert.Null(singular.Inverse());
			Assert.False(singular.IsRegular);
		}

		[Fact]
		public void InverseSwapsRowsForAZeroPivotAndLeavesTheSourceAlone()
		{
			var a = new SquareMatrix(3, new double[,] { { 0, 2, 0 }, { 1, 0, 0 }, { 0, 0, 4 } });
			var inverse = a.Inverse();
			Assert.Equal(0d, a[1, 1]);
			Assert.Equal(2d, a[0, 1]);
			Assert.True((a * inverse).IsIdentity);
			Assert.Equal(0.25, inverse[2, 2], 12);
			var negative = -a;
			Assert.Equal(-2d, negative[0, 1]);
			Assert.Equal(2d, a[0, 1]);
		}
	}
}
