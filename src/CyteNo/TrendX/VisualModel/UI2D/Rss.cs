namespace CyteNo.TrendX.VisualModel.UI2D
{
	/// <summary>
	/// 2 次元のマテリアルのボタンの文字列と画像の名前です。
	/// </summary>
	internal static class Rss
	{
		public const string EditMaterial2DButtonToolTip = "選択した要素のマテリアルを変更します。";
		public const string EditMaterial2DButtonIconImage = "Images/EditMaterial2D.png";
		public const string InputMaterial2DButtonToolTip = "入力する要素のマテリアルを設定します。";
		public const string InputMaterial2DButtonIconImage = "Images/InputMaterial2D.png";
		public const string Material2DButtonHorizontalLabel = "マテリアル";
		public const string Material2DButtonVerticalLabel = "マテ\nリアル";
	}
}
