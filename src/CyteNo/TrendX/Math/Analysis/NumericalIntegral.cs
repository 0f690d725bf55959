/*
 * Approximates definite integrals with Gauss–Legendre quadrature. A table method supplies n sample
 * points on [-1, 1] and their weights, and the integrator maps those points linearly onto [a, b],
 * sums the weighted function values and scales by the half-width. Only n from 2 to 7 has a table;
 * any other n, or a table that fails the consistency checks, yields 0 instead of an exception. An
 * n-point rule over one interval is exact for polynomials up to degree 2n-1.
 */
using System;

namespace CyteNo.TrendX.Math.Analysis
{
    /// <summary>積分法</summary>
    public static class NumericalIntegral
    {
        /// <param name="f">関数</param>
        /// <param name="a">積分下端</param>
        /// <param name="b">積分上端</param>
        /// <returns>定積分の近似値</returns>
        /// <remarks>サンプル点数nが 2 から 7 までの範囲に対応しています。</remarks>
        public static double GaussLegendre(System.Func<double, double> f, double a, double b)
        {
            // Seven points is the largest table available, making the rule exact for polynomials
            // up to degree 13.
            int n = 7;
            return GaussLegendre(f, a, b, n);
        }

        /// <param name="f">関数</param>
        /// <param name="a">積分下端</param>
        /// <param name="b">積分上端</param>
        /// <param name="n">サンプル点数</param>
        /// <returns>定積分の近似値</returns>
        /// <remarks>サンプル点数nが 2 から 7 までの範囲に対応しています。</remarks>
        public static double GaussLegendre(System.Func<double, double> f, double a, double b, int n)
        {
            double[] samplePoints, weights;
            // For n outside 2..7 both arrays come back null, and the checks below then return 0.
            GaussLegendre_getSamplePointsWeights(out samplePoints, out weights, n);
            // These guards return 0 for a missing or mismatched table or one outside 2..7 entries;
            // each shown table has exactly n entries, so the loop below, which runs to n, stays in
            // range.
            if (null == samplePoints)
                return 0;
            if (7 < samplePoints.Length)
                return 0;
            if (null == weights)
                return 0;
            if (samplePoints.Length != weights.Length)
                return 0;
            if (samplePoints.Length < 2)
                return 0;
            double value = 0;
            // c2 is the interval width and c1 twice its midpoint; with a == b, K is 0 and the
            // result is 0, and with a > b the sign flips, as for a reversed definite integral.
            double c2 = b - a;
            double c1 = b + a;
            double K = 0.5 * c2;
            for (int i = 0; i < n; ++i)
            {
                double s = samplePoints[i];
                double w = weights[i];
                // Maps s in [-1,1] to x in [a,b], so s=-1 gives a and s=1 gives b. Example with
                // n=2, f(x)=x², a=0, b=2: x = 1 ± 0.57735, f values about 2.4880 and 0.1786,
                // weights 1, sum 8/3, times K=1 gives exactly 8/3.
                double x = 0.5 * c2 * s + 0.5 * c1;
                value += f(x) * w;
            }
            // The half-width K is the scale factor of the change of variable from [-1,1] to [a,b].
            value *= K;
            return value;
        }

        /// <summary>n 点サンプルのサンプル点と重みを取得します</summary>
        /// <param name="samplePoints">サンプル点</param>
        /// <param name="weights">重み</param>
        /// <param name="n">サンプル点数</param>
        /// <remarks>ガウスルジャンドル積分で使います。</remarks>
        private static void GaussLegendre_getSamplePointsWeights(out double[] samplePoints, out double[] weights, int n)
        {
            // Each table is symmetric about 0, with equal weights at ±s, and its weights add up to
            // 2, the length of [-1,1], so a constant function is integrated exactly.
            switch (n)
            {
                // An unsupported n leaves both outputs null; out parameters must be assigned on
                // every path, which is why the nulls are set explicitly.
                default:
                    samplePoints = null;
                    weights = null;
                    break;
                // Two-point rule with points ±1/√3 and unit weights, exact through cubics.
                case 2:
                    {
                        samplePoints = new double[2];
                        samplePoints[ 0] = -0.5773502691896257;
                        samplePoints[ 1] = 0.5773502691896257;
                        weights = new double[2] { 1, 1 };
                    }
                    break;
                case 3:
                    {
                        samplePoints = new double[]{
                         -0.7745966692414834
                        , 0
                        , 0.7745966692414834
                        };
                        weights = new double[]{
                         0.5555555555555556
                        , 0.8888888888888888
                        , 0.5555555555555556
                        };
                    }
                    break;
                case 4:
                    {
                        samplePoints = new double[]{
                         -0.8611363115940526
                        , -0.33998104358485626
                        , 0.33998104358485626
                        , 0.8611363115940526
                        };
                        weights = new double[]{
                         0.34785484513745385
                        , 0.6521451548625461
                        , 0.6521451548625461
                        , 0.34785484513745385
                        };
                    }
                    break;
                case 5:
                    {
                        samplePoints = new double[]{
                         -0.906179845938664
                        , -0.5384693101056831
                        , 0
                        , 0.5384693101056831
                        , 0.906179845938664
                        };
                        weights = new double[]{
                         0.23692688505618908
                        , 0.47862867049936647
                        , 0.5688888888888889
                        , 0.47862867049936647
                        , 0.23692688505618908
                        };
                    }
                    break;
                case 6:
                    {
                        samplePoints = new double[]{
                         -0.932469514203152
                        , -0.6612093864662645
                        , -0.2386191860831969
                        , 0.2386191860831969
                        , 0.6612093864662645
                        , 0.932469514203152
                        };
                        weights = new double[]{
                         0.17132449237917036
                        , 0.3607615730481386
                        , 0.46791393457269104
                        , 0.46791393457269104
                        , 0.3607615730481386
                        , 0.17132449237917036
                        };
                    }
                    break;
                // Seven-point rule used by the overload without n; the middle point 0 carries the
                // largest weight.
                case 7:
                    {
                        samplePoints = new double[]{
                         -0.9491079123427585
                        , -0.7415311855993945
                        , -0.4058451513773972
                        , 0.0
                        , 0.4058451513773972
                        , 0.7415311855993945
                        , 0.9491079123427585
                        };
                        weights = new double[]{
                         0.1294849661688697
                        , 0.27970539148927664
                        , 0.3818300505051189
                        , 0.4179591836734694
                        , 0.3818300505051189
                        , 0.27970539148927664
                        , 0.1294849661688697
                        };
                    }
                    break;
            }
        }
    }
}
