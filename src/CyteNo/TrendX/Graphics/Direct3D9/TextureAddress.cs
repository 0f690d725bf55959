namespace CyteNo.TrendX.Graphics.Direct3D9
{
	/// <summary>
	/// テクスチャ座標が 0 から 1 の範囲を出たときの扱いを表します (D3DTEXTUREADDRESS)。
	/// </summary>
	public enum TextureAddress
	{
		/// <summary>繰り返します。</summary>
		Wrap = 1,
		/// <summary>反転しながら繰り返します。</summary>
		Mirror = 2,
		/// <summary>端の色を伸ばします。</summary>
		Clamp = 3,
	}
}
