using System.Collections.Generic;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// 名前で引く表示の文字列です。
	/// </summary>
	internal static class Translator
	{
		static readonly Dictionary<string, string> texts = new Dictionary<string, string>
		{
			{ "WindowTitle", "グループの{0}" },
			{ "WindowTitleTerms_New", "新規作成" },
			{ "WindowTitleTerms_Modify", "変更" },
		};

		/// <summary>名前の文字列を取得します。ない名前はそのまま返します。</summary>
		public static string Apply(string name)
		{
			string text;
			return texts.TryGetValue(name, out text) ? text : name;
		}
	}
}
