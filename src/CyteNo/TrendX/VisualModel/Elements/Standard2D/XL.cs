namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 多角形要素の属性名、デバッグの見出し、情報の項目名です。
	/// </summary>
	internal static class XL
	{
		/// <summary>ペンの太さの属性名。</summary>
		public const string PenThickness = "PenThickness";

		/// <summary>ペンの線種の属性名。</summary>
		public const string PenDashStyle = "PenDashStyle";

		/// <summary>ペンの色の属性名。</summary>
		public const string PenColor = "PenColor";

		/// <summary>多角形の属性名。</summary>
		public const string Polygon = "Polygon";

		/// <summary>マテリアルの要素名とデバッグの節の名前。</summary>
		public const string Material = "Material";

		/// <summary>デバッグの見出し。</summary>
		public const string KeyInformation = "多角形";

		/// <summary>情報の項目名。</summary>
		public const string GeneralInformation = "多角形";
	}
}
