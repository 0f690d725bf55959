namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	/// <summary>
	/// マテリアルの種類の表示名です。
	/// </summary>
	internal static class LanguageResources
	{
		/// <summary>一色で塗るマテリアルの名前です。</summary>
		public const string SolidMaterial = "塗りつぶし";

		/// <summary>テクスチャのマテリアルの名前です。</summary>
		public const string TextureMaterial = "テクスチャ";

		/// <summary>線形のグラデーションの名前です。</summary>
		public const string LinearGradient2DMaterial = "線形";

		/// <summary>放射状のグラデーションの名前です。</summary>
		public const string RadialGradient2DMaterial = "放射状";

		/// <summary>グラデーションのマテリアルの名前の書式です。{0} はグラデーションの種類の名前です。</summary>
		public const string Gradient2DMaterialType = "グラデーション ({0})";
	}
}
