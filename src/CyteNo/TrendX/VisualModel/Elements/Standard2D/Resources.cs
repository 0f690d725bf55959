namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 穴あき多曲線領域要素の属性名と見出し、Direct3D 11 の円と折れ線の描画クラスのエフェクトの資源名と変数名です。
	/// </summary>
	internal static class Resources
	{
		/// <summary>ペンの太さの属性名。</summary>
		public const string PenThickness = "PenThickness";

		/// <summary>ペンの線種の属性名。</summary>
		public const string PenDashStyle = "PenDashStyle";

		/// <summary>ペンの色の属性名。</summary>
		public const string PenColor = "PenColor";

		/// <summary>マテリアルの要素名。</summary>
		public const string Material = "Material";

		/// <summary>穴あき多曲線領域の属性名、デバッグの見出し、情報の項目名。</summary>
		public const string HoledPolyCurveArea = "HoledPolyCurveArea";

		/// <summary>穴のペンの属性名とデバッグの節の名前。</summary>
		public const string HolePens = "HolePens";

		/// <summary>穴の輪郭を描くかどうかのデバッグの見出しと、穴の数の情報の項目名。</summary>
		public const string Holeds = "穴";

		/// <summary>穴のペンのデバッグの見出し。</summary>
		public const string HoldPen = "穴のペン";

		/// <summary>ペンのデバッグの見出し。</summary>
		public const string PenParameters = "ペン";

		/// <summary>マテリアルのデバッグの節の名前。</summary>
		public const string MaterialSection = "マテリアル";

		/// <summary>情報の見出しの項目名。</summary>
		public const string Type = "種類";

		/// <summary>情報の見出しの値（要素の名前）。</summary>
		public const string HoledPolyCurveArea2D = "穴あき多曲線領域";

		/// <summary>円のエフェクトの資源名。</summary>
		public const string CircleShader = "Circle2D.fxo";

		/// <summary>折れ線のエフェクトの資源名。</summary>
		public const string GeometryShader = "Polyline2D.fxo";

		/// <summary>座標変換を持つ共通の定数バッファの名前。</summary>
		public const string CommonConstantBufferName = "CommonParameter";

		/// <summary>図形ごとの定数バッファの名前。</summary>
		public const string SpecialConstantBufferName = "SpecialParameter";

		/// <summary>位置のセマンティクス名。</summary>
		public const string PositionSemantics = "POSITION";
	}
}
