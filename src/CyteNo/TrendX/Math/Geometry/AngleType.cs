namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 角度を表す倍精度浮動小数点数に関する機能を提供します。
	/// </summary>
	public static class AngleType
	{
		/// <summary>
		/// 想定される角度の最大値を示します。このフィールドは読み取り専用です。
		/// </summary>
		public static readonly double AssumedMax;

		/// <summary>
		/// 円周率を表す値を示します。このフィールドは読み取り専用です。
		/// </summary>
		public static readonly double Pi;

		/// <summary>
		/// ゼロに相等すると判断される値を示します。
		/// </summary>
		/// <remarks>
		/// 角度を扱う場合、double の精度の問題により通常の近似値の判断方法である、
		/// <see cref="Double.Epsilon"/>を用いた判断より、値が相等するかの判断がなされない場合が存在します。
		/// このフィールドの値以下の差を相等する値としてみなすと、それを回避できます。
		/// </remarks>
		public static readonly double TinyValue;

		/// <summary>
		/// ゼロに相等すると判断される値の平方を示します。
		/// </summary>
		public static readonly double SquareTinyValue;

		static AngleType()
		{
			// The largest expected angle is 1000 full turns, about 6283.19 radians.
			AssumedMax = Math.PI * 2d * 1000d;
			Pi = Math.PI;
			// The tolerance grows with AssumedMax, so rounding error left over from angles up to
			// 1000 turns still counts as zero.
			TinyValue = RealType.Epsilon * AssumedMax;
			// Kept squared so that IsSquareTiny can test a squared length without taking a square
			// root.
			SquareTinyValue = TinyValue * TinyValue;
		}

		/// <summary>
		/// 度単位で示される<see cref="Double"/>の値をラジアン単位に変換します。
		/// </summary>
		public static double ToRadian(this double value)
		{
			// Example: 90 degrees gives Pi / 2, about 1.5708.
			return Pi * value / 180d;
		}

		/// <summary>
		/// ラジアン単位で示される<see cref="Double"/>の値を度単位に変換します。
		/// </summary>
		public static double ToDegree(this double value)
		{
			return 180d * value / Pi;
		}

		/// <summary>
		/// 指定された書式指定子と書式情報に従って、指定された角度を度単位の文字列表現に変換します。
		/// </summary>
		/// <param name="format">使用する書式指定子を含む<see cref="String"/>。</param>
		/// <param name="provider">書式情報を提供する独自の実装。</param>
		/// <param name="angle">ラジアン単位の角度の値。</param>
		/// <returns><paramref name="angle"/>を度単位に変換した値の文字列表現。</returns>
		/// <remarks>
		/// <para><paramref name="angle"/>を度単位に変換した値に対して
		/// 「<see cref="DoubleCollectionType"/>.ToString」が用いられます。</para>
		/// </remarks>
		public static string ToString(string format, IFormatProvider provider, double angle)
		{
			// The output is in degrees. The value is wrapped in a one-element array for the
			// collection formatter.
			return DoubleCollectionType.ToString(format, provider, new[] { ToDegree(angle) });
		}

		/// <summary>
		/// 指定された書式指定子に従って、指定された角度を度単位の文字列表現に変換します。
		/// </summary>
		/// <param name="format">使用する書式指定子を含む<see cref="String"/>。</param>
		/// <param name="angle">ラジアン単位の角度の値。</param>
		/// <returns><paramref name="angle"/>を度単位に変換した値の文字列表現。</returns>
		/// <remarks>
		/// <para>変換の方針の詳細は「<see cref="ToString (String, IFormatProvider, Double)"/>」を参照してください。</para>
		/// </remarks>
		public static string ToString(string format, double angle)
		{
			return ToString(format, null, angle);
		}

		/// <summary>
		/// 指定された角度を度単位の文字列表現に変換します。
		/// </summary>
		/// <param name="angle">ラジアン単位の角度の値。</param>
		/// <returns><paramref name="angle"/>を度単位に変換した値の文字列表現。</returns>
		/// <remarks>
		/// <para>変換の方針の詳細は「<see cref="ToString (String, IFormatProvider, Double)"/>」を参照してください。</para>
		/// </remarks>
		public static string ToString(double angle)
		{
			return ToString(null, null, angle);
		}

		/// <summary>
		/// 度単位で示された角度のテキスト形式の表現を、ラジアン単位の<see cref="Double"/>型値に変換を試みます。
		/// </summary>
		/// <param name="source">変換する文字列。</param>
		/// <param name="provider">文字列表現の形式を指定するためのカルチャ固有の情報を提供するオブジェクト。</param>
		/// <param name="value">変換に成功した場合、<paramref name="source"/>により表現される値をラジアン単位に変換した値、
		/// あるいは変換に失敗した場合Pi/2が格納されます。</param>
		/// <returns>変換に成功した場合にはtrue、変換に失敗した場合にはfalseが返却されます。</returns>
		public static bool TryParse(string source, IFormatProvider provider, out double value)
		{
			if (!DoubleType.TryParse(source, provider, out value))
			{
				// On failure the out value is Pi / 2 (90 degrees), not zero, so only the return
				// value tells success.
				value = Pi / 2d;
				return false;
			}

			// The input text is read as degrees.
			value = ToRadian(value);
			return true;
		}

		/// <summary>
		/// 度単位で示された角度のテキスト形式の表現を、ラジアン単位の<see cref="Double"/>型値に変換を試みます。
		/// </summary>
		/// <param name="source">変換する文字列。</param>
		/// <param name="value">変換に成功した場合、<paramref name="source"/>により表現される値をラジアン単位に変換した値、
		/// あるいは変換に失敗した場合Pi/2が格納されます。</param>
		/// <returns>変換に成功した場合にはtrue、変換に失敗した場合にはfalseが返却されます。</returns>
		public static bool TryParse(string source, out double value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 度単位で示された角度のテキスト形式の表現を、
		/// ラジアン単位の<see cref="Double"/> の値に変換します。
		/// </summary>
		/// <param name="source">変換する文字列。</param>
		/// <param name="provider">文字列表現の形式を指定するためのカルチャ固有の情報を提供するオブジェクト。</param>
		/// <returns><paramref name="source"/>により表現される値が返却されます。</returns>
		/// <exception cref="FormatException"><paramref name="source"/>が、有効な形式でありません。</exception>
		public static double Parse(string source, IFormatProvider provider)
		{
			double value;
			if (!TryParse(source, provider, out value))
			{
				throw new FormatException();
			}

			return value;
		}

		/// <summary>
		/// 度単位で示された角度のテキスト形式の表現を、
		/// ラジアン単位の<see cref="Double"/> の値に変換します。
		/// </summary>
		/// <param name="source">変換する文字列。</param>
		/// <returns><paramref name="source"/>により表現される値が返却されます。</returns>
		/// <exception cref="FormatException"><paramref name="source"/>が、有効な形式でありません。</exception>
		public static double Parse(string source)
		{
			return Parse(source, null);
		}

		/// <summary>
		/// 指定された値が角度として見て本質的にゼロであるかの判断を行います。
		/// </summary>
		/// <param name="value">判断の対象の値。</param>
		/// <returns><paramref name="value"/>が本質的にゼロの場合にtrueを返します；そうでない場合にfalseを返します。</returns>
		public static bool IsTiny(double value)
		{
			return Math.Abs(value) <= TinyValue;
		}

		/// <summary>
		/// 指定された角度を0から2Piの範囲に調整したとき、
		/// 方向として本質的に0であるかの判断を行います。
		/// </summary>
		/// <param name="value">判断の対象の値。</param>
		/// <returns><paramref name="value"/>が本質的にゼロの場合にtrueを返します；そうでない場合にfalseを返します。</returns>
		public static bool IsTinyDirection(double value)
		{
			value = Regulate(value);
			// Directions just below 2 Pi wrap round to 0, so both ends of the range count as zero.
			return value <= TinyValue || value >= (2d * Pi) - TinyValue;
		}

		/// <summary>
		/// 指定された平方の値が本質的にゼロであるかの判断を行います。
		/// </summary>
		/// <param name="value">判断の対象の値。</param>
		/// <returns><paramref name="value"/>が本質的にゼロの場合にtrueを返します；そうでない場合にfalseを返します。</returns>
		public static bool IsSquareTiny(double value)
		{
			// No Abs is taken because the argument is expected to be a square; any negative value
			// returns true.
			return value <= SquareTinyValue;
		}

		/// <summary>
		/// <see cref="Double"/>値を0以上2Pi未満の範囲に調整します。
		/// </summary>
		/// <param name="value">正規化の対象の値。</param>
		/// <returns><paramref name="value"/>を0以上2Pi未満に収まるように調整した値。</returns>
		public static double Regulate(double value)
		{
			double two_pi = Pi + Pi;
			// Values already in range are returned unchanged and skip the remainder, which keeps
			// them exact.
			if (value >= 0d && value < two_pi)
			{
				return value;
			}

			// The C# remainder keeps the sign of the dividend: -Pi / 2 % 2 Pi stays -Pi / 2, and
			// adding 2 Pi then gives 3 Pi / 2. NaN or infinite input yields NaN.
			value %= two_pi;
			if (value < 0d)
			{
				value += two_pi;
			}

			return value;
		}

		/// <summary>
		/// <see cref="Double"/>値を、必要に応じて符号を保ったまま調整します。
		/// </summary>
		/// <param name="value">正規化の対象の値。</param>
		/// <param name="keepsSign">符号を保つかどうか。</param>
		/// <returns>引数で示される値から計算した値。</returns>
		/// <remarks>
		/// <para><paramref name="keepsSign"/>がfalseの場合は、「<see cref="Regulate(Double)"/>」と同じく
		/// 0以上2Pi未満の範囲に調整します。</para>
		/// <para><paramref name="keepsSign"/>がtrueの場合は、符号を保ったまま
		/// -2Piより大きく2Pi未満の範囲に調整します。</para>
		/// </remarks>
		public static double Regulate(double value, bool keepsSign)
		{
			if (!keepsSign)
			{
				return Regulate(value);
			}

			double two_pi = Pi + Pi;
			if (value >= 0d)
			{
				if (value < two_pi)
				{
					return value;
				}
			}
			else if (value > -two_pi)
			{
				return value;
			}

			// The remainder keeps the sign, so the result lies between -2 Pi and 2 Pi. For
			// example, -7 Pi / 2 becomes -3 Pi / 2.
			value %= two_pi;
			return value;
		}
	}
}
