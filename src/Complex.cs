/*
 * Holds a complex number as a mutable pair of doubles in sequential layout, with conjugate,
 * magnitude and the four arithmetic operations as static methods that return new values. Every
 * negligibility check and both zero-divisor guards use RealType.IsTiny, so one tolerance decides
 * both when a part is ignored and when division throws. AlgebraicEquation uses Add, Multiply and
 * HasNegligibleImaginary to pick out real cubic roots.
 */
using System;
using System.Runtime.InteropServices;

using CyteNo.TrendX.Math.Algebra;
using CyteNo.TrendX.Math.Geometry;

/// <summary>複素数</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct Complex
{
  public double Real;

  public double Imaginary;

  /// <summary>ゼロ</summary>
  public readonly static Complex Zero = new Complex(0, 0);

  /// <summary>単位</summary>
  public readonly static Complex One = new Complex(1, 0);

  /// <summary>共役複素数 ζ'=a-bi	ただしζ=a+bi</summary>
  public Complex Conjugate
  {
    get {
      return new Complex(this.Real, -this.Imaginary);
    }
  }

  /// <summary>絶対値 |ζ|=√a²+b²	ただしζ=a+bi</summary>
  public double Magnitude
  {
    get {
      return Math.Sqrt(this.Real * this.Real + this.Imaginary * this.Imaginary);
    }
  }

  /// <summary>絶対値の2乗</summary>
  public double MagnitudeSquared
  {
    get {
      // Leaving out the square root lets Divide test and use the divisor's size directly.
      return this.Real * this.Real + this.Imaginary * this.Imaginary;
    }
  }

  /// <summary>初期化</summary>
  public Complex(double real, double imaginary)
  {
    this.Real = real;
    this.Imaginary = imaginary;
  }

  /// <summary>虚部が無視できるほど小さいか</summary>
  public bool HasNegligibleImaginary
  {
    get
    {
      return RealType.IsTiny(this.Imaginary);
    }
  }

  /// <summary>実部が無視できるほど小さいか</summary>
  public bool HasNegligibleReal
  {
    get
    {
      return RealType.IsTiny(this.Real);
    }
  }

  /// <summary>実部・虚部ともに無視できるほど小さいか</summary>
  public bool IsNegligible
  {
    get
    {
      return RealType.IsTiny(this.Real) && RealType.IsTiny(this.Imaginary);
    }
  }

  /// <summary>加算</summary>
  public static Complex Add(Complex left, Complex right)
  {
    return new Complex(left.Real + right.Real, left.Imaginary + right.Imaginary);
  }

  /// <summary>減算</summary>
  public static Complex Subtract(Complex left, Complex right)
  {
    return new Complex(left.Real - right.Real, left.Imaginary - right.Imaginary);
  }

  /// <summary>乗算</summary>
  public static Complex Multiply(Complex left, Complex right)
  {
    // (a+bi)(c+di)=(ac-bd)+(bc+ad)i; e.g. (1+2i)(3+4i) gives 3-8=-5 and 6+4=10, so -5+10i.
    return new Complex(
      left.Real * right.Real - left.Imaginary * right.Imaginary,
      left.Imaginary * right.Real + left.Real * right.Imaginary);
  }

  /// <summary>乗算</summary>
  public static Complex Multiply(Complex left, double right)
  {
    return new Complex(left.Real * right, left.Imaginary * right);
  }

  /// <summary>除算</summary>
  public static Complex Divide(Complex left, Complex right)
  {
    // Divides by multiplying by the conjugate over c²+d². A divisor whose squared magnitude is
    // tiny throws before any division happens.
    double num1 = right.MagnitudeSquared;
    if (RealType.IsTiny(num1)) {
      throw new Exception(SquareMatrix.ConvertStringWithKey("", 6));
    }
    else {
      // E.g. (1+2i)/(1+i): num1=2, real (1+2)/2=1.5, imaginary (2-1)/2=0.5, and (1.5+0.5i)(1+i) is
      // indeed 1+2i.
      return new Complex((left.Real * right.Real + left.Imaginary * right.Imaginary) / num1, (left.Imaginary * right.Real - left.Real * right.Imaginary) / num1);
    }
  }

  /// <summary>除算</summary>
  public static Complex Divide(Complex left, double right)
  {
    // A tiny real divisor throws, just as the complex overload does.
    if (RealType.IsTiny(right)) {
      throw new Exception(SquareMatrix.ConvertStringWithKey("", 11));
    }
    else {
      return new Complex(left.Real / right, left.Imaginary / right);
    }
  }
}
