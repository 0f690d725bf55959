namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 画像の編集リボンバーの編集の名前です。
	/// </summary>
	internal static class EditRes
	{
		/// <summary>画像を変える編集の名前。</summary>
		public const string EditImageAction = "画像の変更";
	}
}
