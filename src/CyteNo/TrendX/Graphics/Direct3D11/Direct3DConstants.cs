namespace CyteNo.TrendX.Graphics.Direct3D11
{
	/// <summary>Direct3D 11 の定数です。</summary>
	public static class Direct3DConstants
	{
		/// <summary>入力要素のオフセットを前の要素の直後にします。</summary>
		public const uint AppendAlignedElement = 0xffffffff;

		/// <summary>定数バッファーの要素数の上限です。</summary>
		public const int ReqConstantBufferElementCount = 4096;

		/// <summary>2D テクスチャーの幅と高さの上限です。</summary>
		public const int ReqTexture2DUOrVDimension = 16384;
	}
}
