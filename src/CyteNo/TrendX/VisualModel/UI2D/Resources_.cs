namespace CyteNo.TrendX.VisualModel.UI2D
{
	/// <summary>
	/// 043 のダイアログの文字列です。
	/// </summary>
	internal static class Resources_
	{
		/// <summary>図形の設定ダイアログの文字列です。</summary>
		internal static class FigureSettingDialog
		{
			public const string Edit = "図形の設定";
			public const string CreatedName = "図形 {0}";
			public const string ItemInUse = "使われている図形は削除できません。";
			public const string KeyInUse = "使われている図形の番号は変更できません。";
			public const string InvalidKey = "番号が正しくありません: ";
			public const string Ellipsis = "…";
			public const string KeyAlreadyExists = "次の番号はすでにあります: ";
		}
	}
}
