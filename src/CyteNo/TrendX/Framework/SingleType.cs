namespace CyteNo.TrendX.Framework
{
	using System;
	using System.Globalization;

	/// <summary>
	/// <see cref="Single"/> の文字列表現を、環境によらない書式 (<see cref="CultureInfo.InvariantCulture"/>) で扱います。
	/// </summary>
	public static class SingleType
	{
		/// <summary>指定された値を、読み戻すと同じ値になる文字列に変換します。</summary>
		public static string ToString(float value)
		{
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		/// <summary>文字列を <see cref="Single"/> に変換を試みます。失敗した場合は 0 が格納されます。</summary>
		public static bool TryParse(string source, out float value)
		{
			if (source == null)
			{
				value = 0f;
				return false;
			}
			return float.TryParse(source.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
		}
	}
}
