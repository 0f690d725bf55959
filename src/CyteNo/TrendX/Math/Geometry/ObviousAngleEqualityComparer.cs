/*
 * Treats two angles as equal when the magnitude of their difference is within AngleType.TinyValue,
 * and offers no hash codes.
 */
namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 実質的な値による角度の等値性を判定する機能を提供します。
	/// </summary>
	public sealed class ObviousAngleEqualityComparer : IEqualityComparer<double>
	{
		/// <summary>
		/// 指定された角度が等しいかどうか判定します。
		/// </summary>
		bool IEqualityComparer<double>.Equals(double x, double y)
		{
			// No wrapping through Regulate is done, so 0 and 2π differ by 2π and compare unequal.
			double value = x - y;
			return AngleType.IsTiny(value);
		}

		/// <summary>
		/// 指定された角度のハッシュ コード値を取得します。
		/// </summary>
		int IEqualityComparer<double>.GetHashCode(double obj)
		{
			throw new NotSupportedException();
		}
	}
}
