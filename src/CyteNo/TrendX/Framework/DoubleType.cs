namespace CyteNo.TrendX.Framework
{
	using System;
	using System.Globalization;

	/// <summary>
	/// <see cref="Double"/>の文字列表現と丸めに関する機能を提供します。
	/// </summary>
	/// <remarks>
	/// 書式情報が指定されない場合は、ファイルに保存される値が環境によらないよう
	/// <see cref="CultureInfo.InvariantCulture"/>が用いられます。
	/// </remarks>
	public static class DoubleType
	{
		internal static IFormatProvider Provider(IFormatProvider provider)
		{
			return provider ?? CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// 指定された値を、読み戻すと同じ値になる文字列に変換します。
		/// </summary>
		public static string ToString(double value)
		{
			return ToString(null, null, value);
		}

		/// <summary>
		/// 指定された書式指定子と書式情報に従って、指定された値を文字列に変換します。
		/// 書式指定子がnullの場合は"R"が用いられます。
		/// </summary>
		public static string ToString(string format, IFormatProvider provider, double value)
		{
			return value.ToString(format ?? "R", Provider(provider));
		}

		/// <summary>
		/// 文字列を<see cref="Double"/>に変換を試みます。失敗した場合は0が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out double value)
		{
			if (source == null)
			{
				value = 0d;
				return false;
			}

			return double.TryParse(source.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, Provider(provider), out value);
		}

		/// <summary>
		/// 文字列を<see cref="Double"/>に変換を試みます。失敗した場合は<paramref name="value"/>を変更しません。
		/// </summary>
		public static bool TryParse(string source, ref double value)
		{
			double result;
			if (!TryParse(source, null, out result))
			{
				return false;
			}

			value = result;
			return true;
		}

		/// <summary>
		/// 指定された値を最も近い整数に丸めます。中間の値はゼロから遠い方に丸められます。
		/// </summary>
		public static double Round(double value)
		{
			return Math.Round(value, MidpointRounding.AwayFromZero);
		}
	}
}
