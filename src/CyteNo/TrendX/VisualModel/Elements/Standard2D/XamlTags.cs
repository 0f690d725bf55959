namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 画像要素の属性名と要素名、寸法と情報の名前です。
	/// </summary>
	internal static class XamlTags
	{
		/// <summary>配置矩形の属性名とデバッグの見出し。</summary>
		public const string AlignmentRect = "AlignmentRect";

		/// <summary>画像の断片を保存する要素名。</summary>
		public const string Element__Piece = "Piece";

		/// <summary>画像の大きさの寸法の名前。</summary>
		public const string AlignedImageSize = "大きさ";

		/// <summary>情報の見出し。</summary>
		public const string Title = "画像";

		/// <summary>原点の X 座標の項目名。</summary>
		public const string Origin__X = "原点 X";

		/// <summary>原点の Y 座標の項目名。</summary>
		public const string Origin__Y = "原点 Y";

		/// <summary>幅の項目名。</summary>
		public const string Size__Width = "幅";

		/// <summary>高さの項目名。</summary>
		public const string Size__Height = "高さ";

		/// <summary>角度の項目名。</summary>
		public const string Angle = "角度";
	}
}
