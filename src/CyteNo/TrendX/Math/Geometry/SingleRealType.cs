namespace CyteNo.TrendX.Math.Geometry
{
	using System;

	/// <summary>
	/// 単精度浮動小数点数に関する機能を提供します。
	/// </summary>
	public static class SingleRealType
	{
		/// <summary>
		/// 単精度浮動小数点数の丸め誤差の単位 (2^-23) を示します。
		/// </summary>
		public static readonly float Epsilon = 1.1920929e-7f;

		/// <summary>
		/// 想定される値の最大値を示します。
		/// </summary>
		public static readonly float AssumedMax = 1e3f;

		/// <summary>
		/// ゼロに相等すると判断される値を示します。
		/// </summary>
		public static readonly float TinyValue = Epsilon * AssumedMax;

		/// <summary>
		/// 2の平方根を示します。
		/// </summary>
		public const float Sqrt2 = 1.41421356f;

		/// <summary>
		/// 指定された値が本質的にゼロであるかの判断を行います。
		/// </summary>
		public static bool IsTiny(float value)
		{
			return Math.Abs(value) <= TinyValue;
		}
	}
}
