/*
 * Finds the real roots of polynomial equations of degree one to four. Each solver drops to the
 * next lower degree when its leading coefficient is tiny. The quartic reduces either to a
 * biquadratic or, by Ferrari's method, to a cubic resolvent and two quadratics, and the cubic uses
 * Cardano's formula with Complex arithmetic or Viète's trigonometric form. When no real root is
 * found, the solvers return null rather than an empty list. The private Add helper shifts roots of
 * the depressed equations back by the removed offset. Roots can repeat, because duplicates are
 * never removed.
 */
using System;
using System.Collections.Generic;

using CyteNo.TrendX.Math.Geometry;


namespace CyteNo.TrendX.Math.Algebra
{
  /// <summary>
  /// 代数方程式
  /// </summary>
  public static class AlgebraicEquation
  {
    #region 1次方程式

    /// <summary>1次方程式ax+b=0を解く</summary>
    public static double? SolveEquation1stDegree(double a, double b)
    {
      // A tiny slope yields null whether or not b is zero.
      if (RealType.IsTiny(a)) return null;
      return -b / a;
    }

    #endregion

    #region 2次方程式

    /// <summary>2次方程式ax^2+bx+c=0を解く</summary>
    public static List<double> SolveEquation2ndDegree(double a, double b, double c)
    {
      //a = 0、即ち1次方程式の場合
      if (RealType.IsTiny(a)) {
        //1次方程式解を返す
        double? ans1 = SolveEquation1stDegree(b, c);
        if (ans1 == null) return null;
        return new List<double>() { ans1.Value };
      }

      //虚数解（方程式に実数解無しの場合）
      double d = b * b - 4 * a * c;
      // A negative discriminant means no real roots; a zero one yields the same root twice.
      if (d < 0) return null;

      //実数解
      List<double> ans = new List<double>();
      double d2 = System.Math.Sqrt(d);
      // Roots are -b/2a ± √d/2a; e.g. x²-3x+2: d=1, b2=1.5, so the roots are 2 and 1.
      double b2 = -b / (2 * a);
      ans.Add(b2 + d2 / (2 * a));
      ans.Add(b2 - d2 / (2 * a));
      return ans;
    }

    #endregion

    #region 3次方程式

    /// <summary>3次方程式ax^3+bx^2+cx+d=0を解く</summary>
    public static List<double> SolveEquation3rdDegree(double a, double b, double c, double d)
    {
      bool casusIrreducibilis;
      // The flag reporting which cubic branch ran is discarded.
      return SolveEquation3rdDegree(a, b, c, d, out casusIrreducibilis);
    }

    /// <summary>3次方程式ax^3+bx^2+cx+d=0を解く</summary>
    public static List<double> SolveEquation3rdDegree(
      double a,
      double b,
      double c,
      double d,
      out bool casusIrreducibilis)
    {
      // Stays false on the lower-degree fallback and on the Cardano branch; only the e<0 branch
      // sets it.
      casusIrreducibilis = false;

      //文字係数 a = 0、即ち2次方程式の場合
      if (RealType.IsTiny(a)) {
        return SolveEquation2ndDegree(b, c, d);
      }

      //カルダノ（Cardano）の方法

      //1. 文字係数 a で除算する
      b /= a;
      c /= a;
      d /= a;

      //2. 以下の計算を行う
      double p = -1.0 / 3 * b * b + c;
      // Substituting x=t-b/3 gives the depressed cubic t³+pt+q=0, and the sign of e=q²/4+p³/27
      // chooses the method.
      double q = 2.0 / 27 * b * b * b - b * c / 3 + d;
      double e = q * q / 4 + p * p * p / 27;

      //3. E ≧ 0 の場合
      if (e >= 0) {
        // N1 and N2 are the cubes of Cardano's two terms; the sum of their real cube roots is one
        // real root.
        double N1 = -q / 2 + System.Math.Sqrt(e);
        double N2 = -q / 2 - System.Math.Sqrt(e);

        Complex A1 = new Complex(CubicRoot(N1), 0);
        Complex A2 = new Complex(CubicRoot(N2), 0);

        // s is a primitive cube root of unity, so alpha[1] and alpha[2] are the other two roots
        // and are real only when their imaginary parts cancel.
        Complex s = new Complex(-0.5, System.Math.Sqrt(3) / 2);

        Complex[] alpha = new Complex[3];
        alpha[0] = Complex.Add(A1, A2);
        alpha[1] = Complex.Add(Complex.Multiply(s, A1), Complex.Multiply(Complex.Multiply(s, s), A2));
        alpha[2] = Complex.Add(Complex.Multiply(Complex.Multiply(s, s), A1), Complex.Multiply(s, A2));

        List<double> ans = new List<double>();
        // E.g. x³-1: p=0, q=-1, e=0.25, N1=1, N2=0, so alpha[0]=1 is kept, while alpha[1]=s and
        // alpha[2]=s² have imaginary parts and are skipped.
        foreach (Complex c1 in alpha) {
          if (!c1.HasNegligibleImaginary) continue;
          ans.Add(c1.Real);
        }
        // Undoes the t=x+b/3 substitution.
        if (ans.Count > 0) return Add(ans, -b / 3);
        return null;
      }

      //4. E < 0 の場合
      //Vieteの公式（Viète's method）によって計算する
      casusIrreducibilis = true;
      return SolveEquation3rdDegree_VieteMethod(p, q, b);
    }

    private static List<double> SolveEquation3rdDegree_VieteMethod(double p, double q, double b)
    {
      // The square roots below need p≤0, so a positive p returns null.
      if (p > 0) return null;
      const double angle2 = System.Math.PI * 2 / 3;
      // Roots are 2√(-p/3)·cos(θ-2πk/3) with θ=arccos((-q/2)√(27/-p³))/3; e.g. x³-3x: p=-3, q=0,
      // θ=π/6, dig=2, giving √3, -√3 and 0.
      double angle3 = System.Math.Acos(-q / 2 * System.Math.Sqrt(27 / -p / p / p)) / 3;
      double angle2_3 = angle2 + angle3;
      double angle2_3_ = angle2 - angle3;

      double dig = 2 * System.Math.Sqrt(-p / 3);
      double m1 = System.Math.Cos(angle3);
      double m2 = System.Math.Cos(angle2_3);
      double m3 = System.Math.Cos(angle2_3_);
      double a_ = -b / 3;
      List<double> ans = new List<double>();
      ans.Add(dig * m1 + a_);
      ans.Add(dig * m2 + a_);
      ans.Add(dig * m3 + a_);
      return ans;
    }

    /// <summary>符号付きの3乗根を計算する</summary>
    public static double CubicRoot(double N)
    {
      double d1;
      // The sign is split off because the iteration below only works on a nonnegative magnitude.
      if (N < 0) {
        d1 = -1;
      } else {
        d1 = +1;
      }

      double d = d1;
      N = System.Math.Abs(N);

      if (RealType.IsTiny(N)) return 0;

      // Each step p←(p·N)^¼ has the fixed point p³=N, and the error in log p shrinks fourfold per
      // step, so 30 steps from 2 converge; e.g. N=8 gives √√16=2 at once.
      const int n = 30;
      double p = 2;
      for (int i = 0; i < n; i++) {
        p = System.Math.Sqrt(System.Math.Sqrt(p * N));
      }

      return d * p;
    }

    #endregion

    #region 4次方程式

    /// <summary>4次方程式ax^4+bx^3+cx^2+dx+e=0を解く</summary>
    public static List<double> SolveEquation4thDegree(double a, double b, double c, double d, double e)
    {
      if (RealType.IsTiny(a)) {
        return SolveEquation3rdDegree(b, c, d, e);
      }

      b /= a;
      c /= a;
      d /= a;
      e /= a;

      //f, h (Ferrari Variant) を以下のように計算する
      double f = -3d / 8 * (b * b) + c;
      double h = (b * b * b) / 8 - b * c / 2 + d;
      double ccc = -3d / 256 * (b * b * b * b) + (b * b) * c / 16 - b * d / 4 + e;

      // With no linear term, the depressed quartic is a quadratic in y².
      if (RealType.IsTiny(h)) {
        //hが0に近い場合は複2次方程式として解く
        List<double> ans = SolveEquation4thDegree_CaseComplexQuadratic(1, f, ccc);
        return Add(ans, -b / 4);
      }

      //フェラーリの方法(Ferrari)

      //f, h, ccc から以下の3次方程式を導けば根が求められる。
      List<double> ans5 = SolveEquation3rdDegree(1, 2 * f, f * f - 4 * ccc, -h * h);
      if (ans5 == null) return null;
      if (ans5.Count <= 0) return null;

      //上の3次方程式を満足する正の実数解 y を一つ選ぶ。
      double u = 0;
      // Takes the first positive, non-tiny root; if none qualifies, u keeps the last root, and the
      // checks below reject it when it is tiny or negative.
      for (int i = 0; i < ans5.Count; i++) {
        u = ans5[i];
        if (u > 0 && !RealType.IsTiny(u)) break;
      }
      if (RealType.IsTiny(u)) return null;
      if (u < 0) return null;

      List<double> ans7 = new List<double>();
      double v1 = System.Math.Sqrt(u);
      double ff = (f + u) / 2;
      double hh = h / (2 * v1);
      // Either quadratic may have no real roots and return null, so each result is checked before
      // it is appended.
      List<double> ans8 = SolveEquation2ndDegree(1, -v1, ff + hh);

      if (ans8 != null && ans8.Count > 0) {
        ans7.AddRange(ans8);
      }

      ans8 = SolveEquation2ndDegree(1, v1, ff - hh);
      if (ans8 != null && ans8.Count > 0) {
        ans7.AddRange(ans8);
      }

      // Shifts back by -b/4; if neither quadratic gave a root, Add turns the empty list into null.
      return Add(ans7, -b / 4);
    }

    /// <summary>
    /// 複2次方程式ax^4+bx^2+c=0の実数解を求める
    /// </summary>
    public static List<double> SolveEquation4thDegree_CaseComplexQuadratic(double a, double b, double c)
    {
      // With a tiny a, b·x²+c=0 is solved directly as a quadratic in x.
      if (RealType.IsTiny(a)) return SolveEquation2ndDegree(b, 0, c);
      b /= a;
      c /= a;
      // Solves for z=x² and then takes ±√z for each nonnegative z; e.g. x⁴-5x²+4 gives z=4 and 1,
      // so ±2 and ±1.
      List<double> ans = SolveEquation2ndDegree(1, b, c);
      if (ans == null) return null;
      if (ans.Count <= 0) return null;

      List<double> ans2 = new List<double>();

      for (int i = 0; i < ans.Count; i++) {
        double d = ans[i];
        // A tiny z is clamped to 0 so that it yields the root 0 (twice) instead of being dropped
        // as negative.
        if (RealType.IsTiny(d)) d = 0;
        if (d < 0) continue;
        double dig = System.Math.Sqrt(d);
        ans2.Add(dig);
        ans2.Add(-dig);
      }

      if (ans2.Count <= 0) {
        return null;
      }

      return ans2;
    }

    #endregion

    //基本機能
    private static List<double> Add(List<double> values, double offset)
    {
      // Null and empty inputs both come back as null, which keeps the solvers' "no root" result
      // consistent.
      if (values == null) return null;
      if (values.Count <= 0) return null;
      List<double> result = new List<double>(values.Count);
      foreach (double i in values) {
        double item = i;
        result.Add(item + offset);
      }
      return result;
    }
  }

}
