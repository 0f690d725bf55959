/// <summary>
/// Direct3D 11 の背景の描画 (<see cref="BackgroundRenderer"/>) が読む、埋め込みリソースのエフェクトの名前です。
/// </summary>
internal static class ShaderResources
{
	/// <summary>背景を立方体テクスチャの面へ描くエフェクトです。</summary>
	internal const string Background = "Background.fx";
}
