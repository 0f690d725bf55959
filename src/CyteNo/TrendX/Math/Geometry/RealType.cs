namespace CyteNo.TrendX.Math.Geometry
{
	using System;

	/// <summary>
	/// 倍精度浮動小数点数に関する機能を提供します。
	/// </summary>
	public static class RealType
	{
		/// <summary>
		/// 倍精度浮動小数点数の丸め誤差の単位 (2^-52) を示します。
		/// </summary>
		public static readonly double Epsilon = 2.220446049250313e-16;

		/// <summary>
		/// 想定される座標値の最大値を示します。
		/// </summary>
		public static readonly double AssumedMax = 1e6;

		/// <summary>
		/// ゼロに相等すると判断される値を示します。
		/// </summary>
		/// <remarks>
		/// <see cref="AngleType.TinyValue"/>と同じく、想定される最大値の丸め誤差をゼロとみなします。
		/// </remarks>
		public static readonly double TinyValue = Epsilon * AssumedMax;

		/// <summary>
		/// ゼロに相等すると判断される値の平方を示します。
		/// </summary>
		public static readonly double SquareTinyValue = TinyValue * TinyValue;

		/// <summary>
		/// 2の平方根を示します。
		/// </summary>
		public const double Sqrt2 = 1.4142135623730951;

		/// <summary>
		/// 指定された値が本質的にゼロであるかの判断を行います。
		/// </summary>
		public static bool IsTiny(double value)
		{
			return Math.Abs(value) <= TinyValue;
		}

		/// <summary>
		/// 指定された平方の値が本質的にゼロであるかの判断を行います。
		/// </summary>
		public static bool IsSquareTiny(double value)
		{
			return value <= SquareTinyValue;
		}

		/// <summary>
		/// 二つの値の間を線形補間します。<paramref name="ratio"/>が0なら<paramref name="from"/>、1なら<paramref name="to"/>です。
		/// </summary>
		public static double Lerp(double from, double to, double ratio)
		{
			return from + (to - from) * ratio;
		}
	}
}
