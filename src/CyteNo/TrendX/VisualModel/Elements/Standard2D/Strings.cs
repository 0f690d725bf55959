namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 回転矩形要素の属性名、デバッグの見出し、寸法と情報の項目名です。
	/// </summary>
	internal static class Strings
	{
		/// <summary>ペンの太さの属性名。</summary>
		public const string PenThickness = "PenThickness";

		/// <summary>ペンの線種の属性名。</summary>
		public const string PenDashStyle = "PenDashStyle";

		/// <summary>ペンの色の属性名。</summary>
		public const string PenColor = "PenColor";

		/// <summary>回転矩形の属性名。</summary>
		public const string RotatedRect = "RotatedRect";

		/// <summary>マテリアルの要素名。読み込みは <see cref="BrushType"/> で探すので同じ名前です。</summary>
		public const string BrushTypeElementName = BrushType;

		/// <summary>マテリアルの要素名。</summary>
		public const string BrushType = "Material";

		/// <summary>ペンのデバッグの見出し。</summary>
		public const string DebugPenThickness = "ペン";

		/// <summary>回転矩形のデバッグの見出し。</summary>
		public const string DebugRotatedRect = "回転矩形";

		/// <summary>マテリアルのデバッグの節の名前。</summary>
		public const string DebugBrush = "マテリアル";

		/// <summary>幅の寸法の名前。</summary>
		public const string DimensionWidth = "幅";

		/// <summary>高さの寸法の名前。</summary>
		public const string DimensionHeight = "高さ";

		/// <summary>情報の項目名。</summary>
		public const string InformationNotation = "回転矩形";
	}
}
