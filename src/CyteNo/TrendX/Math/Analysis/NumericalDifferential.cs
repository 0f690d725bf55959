/*
 * Provides numerical helpers for root finding and parametric curves: a Newton–Raphson iteration
 * driven by caller-supplied f and f', the signed curvature of a plane curve from its first and
 * second derivatives, and the arc length of 2D or 3D curves. The arc-length overloads build a
 * speed function |dr/dt| and pass it to NumericalIntegral.GaussLegendre with its default of 7
 * sample points. Their accuracy is therefore that of a single 7-point rule over the whole
 * interval.
 */
using System;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.Math.Analysis
{
    /// <summary>数値微分</summary>
    public static class NumericalDifferential
    {
        #region NewtonMethod

        /// <summary>
        ///  ニュートン＝ラプソン法を使って関数 f(x)=0 の解を繰り返し計算により x 軸との交点として求めます。
        /// 繰り返し計算式
        /// x[i+1] = x[i] - f(x[i]) / f'(x[i])
        /// </summary>
        /// <param name="f">関数 f(x)=0</param>
        /// <param name="dfdx">導関数 f'(x)</param>
        /// <param name="initialValue">x の初期値</param>
        /// <param name="epsilon">収束の判定基準</param>
        /// <param name="converged">収束したかどうか</param>
        /// <returns>x。（収束するまで繰り返し）。収束しない場合は null</returns>
        public static double? NewtonMethod(Func<double, double> f, Func<double, double> dfdx,
                                           double initialValue, double epsilon, out bool converged)
        {
            // Either delegate being null ends the search at once, with converged false and a null
            // result, before any iteration.
            if (null == f)
            {
                converged = false;
                return null;
            }
            if (null == dfdx)
            {
                converged = false;
                return null;
            }
            // The counter starts at 100000 and drops after each step that does not converge; once
            // it falls below zero the search gives up with null.
            const int MAX_LOOP_COUNT = 100000;
            int iCount     = MAX_LOOP_COUNT; // 無限ループ回避用のカウンタ
            double x0      = initialValue;   // x の初期値
            double x       = default(double);
            double fzValue = default(double);
            double dfzdx   = default(double);
            while (true)
            {
                fzValue = f(x0);
                dfzdx = dfdx(x0);
                // A derivative that RealType.IsTiny treats as zero would make the Newton step
                // divide by (nearly) zero, so the search stops unconverged instead.
                if (RealType.IsTiny(dfzdx)) // 0 ならエラー
                {
                    converged = false;
                    return null;
                }
                // For example, with f(x)=x*x-2, f'(x)=2x and initial value 1, x becomes
                // 1-(-1)/2=1.5, then 1.5-0.25/3≈1.41667, approaching √2.
                x = x0 - fzValue / dfzdx;     // ニュートン＝ラプソン法でx軸との交点を求める。
                // Convergence is judged on the step size |x - x0|, not on |f(x)|; the value
                // returned is x0, the estimate from which that small step was taken.
                if (System.Math.Abs(x - x0) < epsilon)
                {
                    converged = true;
                    return x0;
                }

                x0 = x;
                --iCount;
                if (0 > iCount)
                {
                    converged = false;
                    return null;
                }
            }
        }

        #endregion

        /// <summary>
        /// 曲率
        /// 媒介変数 t で変位する２次元平面上の点を cartesian<x(t),y(t)>。
        /// この点 cartesian<x(t),y(t)> が t で変位した時の曲率
        /// </summary>
        /// <param name="x">媒介変数 t によって変位する x 座標を与える関数</param>
        /// <param name="y">媒介変数 t によって変位する y 座標を与える関数</param>
        /// <param name="dxdt">x の導関数</param>
        /// <param name="dydt">y の導関数</param>
        /// <param name="d2xdt2">d^2x/dt^2</param>
        /// <param name="d2ydt2">d^2y/dt^2</param>
        /// <param name="t">媒介変数</param>
        /// <returns>曲率</returns>
        public static double GetCurvature(Func<double, double> x,
                                          Func<double, double> y,
                                          Func<double, double> dxdt,
                                          Func<double, double> dydt,
                                          Func<double, double> d2xdt2,
                                          Func<double, double> d2ydt2,
                                          double t)
        {
            // Computes (x'y'' - x''y') / (x'^2 + y'^2)^(3/2); x_ holds the squared speed, so x_ *
            // Sqrt(x_) gives the 3/2 power, and a positive result means turning counter-clockwise
            // as t grows. Example: x=cos t, y=sin t gives x_=1 and numerator sin²t+cos²t=1, so
            // curvature 1. If both first derivatives are zero, the denominator is zero and double
            // arithmetic yields infinity or NaN.
            double dxdt_ = dxdt(t);
            double dydt_ = dydt(t);
            double x_    = dxdt_ * dxdt_ + dydt_ * dydt_;

            return (dxdt_ * d2ydt2(t) - d2xdt2(t) * dydt_) / (x_ * System.Math.Sqrt(x_));
        }

        #region GetCurveLength

        /// <summary>
        /// Arc length of a 2D curve whose velocity vector is given as a function of t, found by
        /// integrating |dr/dt| from t0 to t1.
        /// </summary>
        public static double GetCurveLength(Func<double, Geometry.Vector2> drdt,
                                            double t0,
                                            double t1)
        {
            Func<double, double> speed = t =>
            {
                Geometry.Vector2 r = drdt(t);
                return System.Math.Sqrt(r.X * r.X + r.Y * r.Y);
            };
            // Reversed bounds are swapped and the integral over the ordered interval is negated,
            // so the result is signed like an ordinary definite integral.
            if (t0 > t1)
            {
                double tmp = t0;
                t0 = t1;
                t1 = tmp;
                return -NumericalIntegral.GaussLegendre(speed, t0, t1);
            }
            else
            {
                return NumericalIntegral.GaussLegendre(speed, t0, t1);
            }
        }

        /// <summary>
        /// Same as the Vector2 overload, but the velocity is given as separate component
        /// derivatives.
        /// </summary>
        public static double GetCurveLength(Func<double, double> dxdt,
                                            Func<double, double> dydt,
                                            double t0,
                                            double t1)
        {
            if (t0 > t1)
            {
                double tmp = t0;
                t0 = t1;
                t1 = tmp;
                // After the swap t0 <= t1, so the recursive call takes the else branch and
                // recurses only once.
                return -GetCurveLength(dxdt, dydt, t0, t1);
            }
            else
            {
                return NumericalIntegral.GaussLegendre(
                    t =>
                    {
                        double dx = dxdt(t);
                        double dy = dydt(t);
                        return System.Math.Sqrt(dx * dx + dy * dy);
                    }
                  , t0
                  , t1
                    );
            }
        }

        /// <summary>
        /// 3D counterpart of the Vector2 overload; the speed also includes the Z component.
        /// </summary>
        public static double GetCurveLength(Func<double, Geometry.Vector3> drdt,
                                            double t0,
                                            double t1)
        {
            Func<double, double> speed = t =>
            {
                Geometry.Vector3 r = drdt(t);
                return System.Math.Sqrt(r.X * r.X + r.Y * r.Y + r.Z * r.Z);
            };
            if (t0 > t1)
            {
                double tmp = t0;
                t0 = t1;
                t1 = tmp;
                return -NumericalIntegral.GaussLegendre(speed, t0, t1);
            }
            else
            {
                return NumericalIntegral.GaussLegendre(speed, t0, t1);
            }
        }

        /// <summary>
        /// Component-wise 3D form; reversed bounds are handled by one swapped recursive call that
        /// is negated, as in the 2D version.
        /// </summary>
        public static double GetCurveLength(Func<double, double> dxdt,
                                           Func<double, double> dydt,
                                            Func<double, double> dzdt,
                                            double t0,
                                            double t1)
        {
            if (t0 > t1)
            {
                double tmp = t0;
                t0 = t1;
                t1 = tmp;
                return -GetCurveLength(dxdt, dydt, dzdt, t0, t1);
            }
            else
            {
                return NumericalIntegral.GaussLegendre(
                    t =>
                    {
                        double dx = dxdt(t);
                        double dy = dydt(t);
                        double dz = dzdt(t);
                        return System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
                    }
                  , t0
                  , t1
                    );
            }
        }

        #endregion
    }
}
