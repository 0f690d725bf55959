namespace CyteNo.TrendX.VisualModel.UI.Properties
{
	/// <summary>
	/// 042 の UI の文字列と画像の名前です。
	/// </summary>
	internal static class Resources
	{
		public const string SettingPenColor = "ペンの色の設定";
		public const string CannotRemove = "使われている項目は削除できません。";
		public const string InvalidKey = "番号が正しくありません: ";
		public const string Ellipsis = "…";
		public const string KeyAlreadyUsed = "次の番号はすでに使われています: ";
		public const string ColorPalette_Header = "色";
		public const string PenColorComboBox_Title = "ペンの色";
		public const string PenColorComboBox_Content = "選択した要素のペンの色を変更します。";
		public const string PenColorComboBox_Edit = "ペンの色の変更";
		public const string PenDashStyleComboBox_Title = "ペンの線種";
		public const string PenDashStyleComboBox_Content = "選択した要素のペンの線種を変更します。";
		public const string PenDashStyleComboBox_Edit = "ペンの線種の変更";
		public const string ButtonImage_PenColorComboBox = "Images/PenColor.png";
		public const string ButtonImage_PenColorRibbonBar = "Images/PenColorRibbonBar.png";
		public const string ButtonImage_PenDashStyleComboBox = "Images/PenDashStyle.png";
	}
}
