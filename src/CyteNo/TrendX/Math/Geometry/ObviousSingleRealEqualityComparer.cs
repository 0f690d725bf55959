/*
 * Treats two floats as equal when SingleRealType.IsTiny accepts their difference, which is
 * computed in float precision.
 */
namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 実質的な値による単精度浮動小数点数の等値性を判定する機能を提供します。
	/// </summary>
	public sealed class ObviousSingleRealEqualityComparer : IEqualityComparer<float>
	{
		/// <summary>
		/// 指定された単精度浮動小数点数が等しいかどうか判定します。
		/// </summary>
		bool IEqualityComparer<float>.Equals(float x, float y)
		{
			// The difference stays a float, so it is rounded in single precision before the
			// tolerance test.
			float value = x - y;
			return SingleRealType.IsTiny(value);
		}

		/// <summary>
		/// 指定された単精度浮動小数点数のハッシュ コード値を取得します。
		/// </summary>
		int IEqualityComparer<float>.GetHashCode(float obj)
		{
			throw new NotSupportedException();
		}
	}
}
