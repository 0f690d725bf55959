using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// Direct2D で描画する描画先の基底を表します。すべての描画先がデバイスのコンテキストを共有し、それぞれ描画の品質設定を持ちます。
	/// </summary>
	public abstract class RenderTargetDirect2D1 : RenderTarget2D
	{
		private readonly RenderQualityDirect2D1 quality = new RenderQualityDirect2D1();

		/// <summary>既定のデバイス解像度で、新しい描画先を初期化します。</summary>
		protected RenderTargetDirect2D1()
		{
		}

		/// <summary>デバイス解像度を指定して、新しい描画先を初期化します。</summary>
		/// <param name="deviceResolution">デバイス解像度。</param>
		protected RenderTargetDirect2D1(double deviceResolution)
			: base(deviceResolution)
		{
		}

		/// <summary>描画の品質設定を取得します。</summary>
		public RenderQualityDirect2D1 Quality
		{
			get { return this.quality; }
		}

		/// <summary>Direct2D の描画先が共有するデバイスのコンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return GetContext<DeviceRenderContext>(); }
		}

		/// <summary>元の描画先の品質設定を写します。</summary>
		/// <param name="source">元の描画先。</param>
		public override void CloneCore(RenderTarget source)
		{
			base.CloneCore(source);
			var direct2DSource = source as RenderTargetDirect2D1;
			if (direct2DSource != null)
				this.quality.CopyFrom(direct2DSource.quality);
		}
	}
}
