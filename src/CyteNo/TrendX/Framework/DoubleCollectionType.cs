namespace CyteNo.TrendX.Framework
{
	using System;
	using System.Globalization;
	using System.Linq;

	/// <summary>
	/// <see cref="Double"/>の並びの文字列表現に関する機能を提供します。
	/// </summary>
	/// <remarks>
	/// 値は','で区切って書き出されます。読み込みでは','と空白のどちらも区切りとみなされます。
	/// ただし小数点が','の書式情報では、区切りは';'と空白になります。
	/// </remarks>
	public static class DoubleCollectionType
	{
		internal static char Separator(IFormatProvider provider)
		{
			return NumberFormatInfo.GetInstance(DoubleType.Provider(provider)).NumberDecimalSeparator == "," ? ';' : ',';
		}

		internal static string[] Split(string source, IFormatProvider provider)
		{
			return source.Split(new[] { Separator(provider), ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// 指定された値の並びを文字列に変換します。
		/// </summary>
		public static string ToString(string format, IFormatProvider provider, double[] values)
		{
			if (values == null)
			{
				return string.Empty;
			}

			var separator = Separator(provider).ToString();
			return string.Join(separator, values.Select(value => DoubleType.ToString(format, provider, value)));
		}

		/// <summary>
		/// 指定された値の並びを文字列に変換します。
		/// </summary>
		public static string ToString(double[] values)
		{
			return ToString(null, null, values);
		}

		/// <summary>
		/// 文字列を値の並びに変換を試みます。失敗した場合はnullが格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out double[] values)
		{
			values = null;
			if (source == null)
			{
				return false;
			}

			var parts = Split(source, provider);
			var result = new double[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				if (!DoubleType.TryParse(parts[i], provider, out result[i]))
				{
					return false;
				}
			}

			values = result;
			return true;
		}

		/// <summary>
		/// 文字列をちょうど<paramref name="count"/>個の値の並びに変換を試みます。失敗した場合はnullが格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, int count, out double[] values)
		{
			if (!TryParse(source, provider, out values) || values.Length != count)
			{
				values = null;
				return false;
			}

			return true;
		}

		/// <summary>
		/// 文字列を値の並びに変換を試みます。失敗した場合は<paramref name="values"/>を変更しません。
		/// </summary>
		public static bool TryParse(string source, ref double[] values)
		{
			double[] result;
			if (!TryParse(source, null, out result))
			{
				return false;
			}

			values = result;
			return true;
		}
	}
}
