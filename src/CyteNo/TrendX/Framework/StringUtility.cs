namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// 文字列を整える拡張メソッドです。
	/// </summary>
	public static class StringUtility
	{
		/// <summary>
		/// 見出し (最初の ':' まで、なければ全体) を、指定した幅に右寄せした文字列を返します。見出しの後は
		/// そのまま続きます。
		/// </summary>
		public static string AutoIndentRight(this string text, int width)
		{
			if (text == null)
				throw new System.ArgumentNullException("text");
			int colon = text.IndexOf(':');
			string label = colon < 0 ? text : text.Substring(0, colon + 1);
			return label.PadLeft(width) + text.Substring(label.Length);
		}
	}
}
