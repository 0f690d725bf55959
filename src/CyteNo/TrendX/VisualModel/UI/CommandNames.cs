namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// 設定のダイアログが記録する編集の名前です。
	/// </summary>
	internal static class CommandNames
	{
		public const string EditModelTitle = "図面の表題の編集";
	}
}
