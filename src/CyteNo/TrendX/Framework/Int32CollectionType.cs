namespace CyteNo.TrendX.Framework
{
	using System;
	using System.Globalization;
	using System.Linq;

	/// <summary>
	/// <see cref="Int32"/>の並びの文字列表現に関する機能を提供します。
	/// </summary>
	public static class Int32CollectionType
	{
		/// <summary>
		/// 指定された値の並びを','で区切った文字列に変換します。
		/// </summary>
		public static string ToString(int[] values)
		{
			if (values == null)
			{
				return string.Empty;
			}

			return string.Join(",", values.Select(value => value.ToString(CultureInfo.InvariantCulture)));
		}

		/// <summary>
		/// 文字列をちょうど<paramref name="count"/>個の値の並びに変換を試みます。失敗した場合はnullが格納されます。
		/// </summary>
		public static bool TryParse(string source, int count, out int[] values)
		{
			values = null;
			if (source == null)
			{
				return false;
			}

			var parts = DoubleCollectionType.Split(source, null);
			if (parts.Length != count)
			{
				return false;
			}

			var result = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out result[i]))
				{
					return false;
				}
			}

			values = result;
			return true;
		}
	}
}
