namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 楕円の描画クラスが使う、エフェクトの資源名、定数と変数の名前、頂点の要素のセマンティクス名です。
	/// </summary>
	internal static class Resources
	{
		/// <summary>2D の図形のエフェクトの資源名。</summary>
		public const string TrendXModel2D = "TrendXModel2D.fxo";

		/// <summary>座標変換を持つ共通の定数バッファの名前。</summary>
		public const string ConstantBufferMatrices = "CommonParameter";

		/// <summary>点線の模様のテクスチャの変数の名前。</summary>
		public const string DashStyleTextureShaderResource = "PatternTexture";

		/// <summary>位置のセマンティクス名。</summary>
		public const string PositionSemantic = "POSITION";

		/// <summary>色のセマンティクス名。</summary>
		public const string ColorSemantic = "COLOR";

		/// <summary>ペンの模様のセマンティクス名。</summary>
		public const string PenShapeSemantic = "PENSHAPE";

		/// <summary>外接矩形のセマンティクス名。</summary>
		public const string AABBSemantic = "AABB";

		/// <summary>角度の範囲のセマンティクス名。</summary>
		public const string TrimSemantic = "TRIM";

		/// <summary>分割数のセマンティクス名。</summary>
		public const string StencilNumberSemantic = "STENCILNUMBER";

		/// <summary>テクスチャ座標のセマンティクス名。</summary>
		public const string TextureCoordinateSemantic = "TEXCOORD";
	}
}
