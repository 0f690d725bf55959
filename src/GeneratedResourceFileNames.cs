/// <summary>
/// 画像要素の Direct3D 11 の描画クラスのエフェクトとテクスチャの資源名、定数バッファと頂点の要素の名前です。
/// </summary>
internal static class GeneratedResourceFileNames
{
	/// <summary>画像のエフェクトの資源名。</summary>
	public const string Image2DShader = "Image2D.fxo";

	/// <summary>座標変換を持つ共通の定数バッファの名前。</summary>
	public const string CommonConstants = "CommonParameter";

	/// <summary>画像の定数バッファの名前。</summary>
	public const string Image2DConstants = "Image2DParameter";

	/// <summary>色の対応表のテクスチャの変数の名前。</summary>
	public const string ColorMapTexture2D = "ColorMapTexture";

	/// <summary>位置のセマンティクス名。</summary>
	public const string Position = "POSITION";

	/// <summary>色のセマンティクス名。</summary>
	public const string Color = "COLOR";
}
