/*
 * Treats two doubles as equal when RealType.IsTiny accepts their difference, giving equality
 * within a tolerance.
 */
namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 実質的な値による倍精度浮動小数点数の等値性を判定する機能を提供します。
	/// </summary>
	public sealed class ObviousRealEqualityComparer : IEqualityComparer<double>
	{
		/// <summary>
		/// 指定された倍精度浮動小数点数が等しいかどうか判定します。
		/// </summary>
		bool IEqualityComparer<double>.Equals(double x, double y)
		{
			double value = x - y;
			return RealType.IsTiny(value);
		}

		/// <summary>
		/// 指定された倍精度浮動小数点数のハッシュ コード値を取得します。
		/// </summary>
		int IEqualityComparer<double>.GetHashCode(double obj)
		{
			// Any hash-based collection or LINQ operator that hashes its keys, such as a
			// Dictionary, would throw here.
			throw new NotSupportedException();
		}
	}
}
