namespace CyteNo.TrendX.Framework
{
	using System;
	using System.Globalization;

	/// <summary>
	/// <see cref="UInt32"/>の並びの文字列表現に関する機能を提供します。
	/// </summary>
	public static class UInt32CollectionType
	{
		/// <summary>
		/// 文字列を値の並びに変換を試みます。失敗した場合は<paramref name="values"/>を変更しません。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, ref uint[] values)
		{
			if (source == null)
			{
				return false;
			}

			var parts = DoubleCollectionType.Split(source, provider);
			var result = new uint[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				if (!uint.TryParse(parts[i], NumberStyles.Integer, DoubleType.Provider(provider), out result[i]))
				{
					return false;
				}
			}

			values = result;
			return true;
		}
	}
}
