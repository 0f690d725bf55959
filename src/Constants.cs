/// <summary>
/// Direct3D 11 の背景の描画 (<see cref="BackgroundRenderer"/>) のエフェクトの定数バッファー、変数と頂点の意味の名前です。
/// </summary>
internal static class Constants
{
	/// <summary>背景の色、行列と向きを持つ定数バッファーです。</summary>
	internal const string ConstantBuffer = "cbPerModel";

	/// <summary>背景の画像のテクスチャの変数です。</summary>
	internal const string ShaderResourceVariable = "BackgroundTexture";

	/// <summary>背景の画像のサンプラーの変数です。</summary>
	internal const string SamplerVariable = "BackgroundSampler";

	/// <summary>頂点の位置の意味です。</summary>
	internal const string Position = "POSITION";
}
