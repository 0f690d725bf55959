namespace CyteNo.TrendX.Graphics.Direct3D10
{
	/// <summary>Direct3D 10 の定数です。</summary>
	public static class Direct3DConstants
	{
		/// <summary>2D テクスチャーの幅と高さの上限です。</summary>
		public const int ReqTexture2DUOrVDimension = 8192;
	}
}
