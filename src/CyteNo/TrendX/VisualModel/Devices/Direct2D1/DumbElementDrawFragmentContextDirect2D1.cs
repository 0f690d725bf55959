namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// 与えられた大きさと拡大率で、描画断片をダムな描画モードのまま Direct2D の描画先へ描く描画断片コンテキストです。
	/// </summary>
	public sealed class DumbElementDrawFragmentContextDirect2D1 : ElementDrawFragmentContextDirect2D1
	{
		/// <summary>描く大きさと拡大率を指定して初期化します。ビューポートはここで決まります。</summary>
		/// <param name="quality">描画の品質設定。</param>
		/// <param name="rootScale">ルート要素のスケール。</param>
		/// <param name="devicePixelWidth">デバイスの幅（ピクセル）。</param>
		/// <param name="devicePixelHeight">デバイスの高さ（ピクセル）。</param>
		/// <param name="scale">拡大率。</param>
		/// <param name="maxPenThickness">ペンの太さの最大値。</param>
		/// <param name="capsPenDashStyle">線の端の形に関わらず点線の端を長めにとるかどうか。</param>
		public DumbElementDrawFragmentContextDirect2D1(RenderQualityDirect2D1 quality, double rootScale, int devicePixelWidth, int devicePixelHeight, double scale, double maxPenThickness, bool capsPenDashStyle)
			: base(true, quality)
		{
			this.SetDumbRenderViewport(rootScale, devicePixelWidth, devicePixelHeight, scale, maxPenThickness, capsPenDashStyle);
		}

		/// <summary>描画先のコンテキストの面への描画を始めます。</summary>
		/// <param name="renderTargetContext">描画先のコンテキスト。</param>
		public void BeginDraw(DumbDeviceRenderTargetContext renderTargetContext)
		{
			this.BeginDraw(renderTargetContext.DumbRenderTarget, this.Quality.AntiAliasMode == Microsoft.WindowsAPICodePack.DirectX.Direct2D1.AntiAliasMode.PerPrimitive);
		}
	}
}
