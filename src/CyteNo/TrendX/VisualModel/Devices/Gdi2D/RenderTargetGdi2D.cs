using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	/// <summary>
	/// GDI で描画する描画先の基底を表します。
	/// </summary>
	public abstract class RenderTargetGdi2D : RenderTarget2D
	{
		readonly RenderQualityGdi2D quality = new RenderQualityGdi2D();

		/// <summary>既定のデバイス解像度で、新しい描画先を初期化します。</summary>
		protected RenderTargetGdi2D()
		{
		}

		/// <summary>デバイス解像度を指定して、新しい描画先を初期化します。</summary>
		/// <param name="deviceResolution">デバイス解像度。</param>
		protected RenderTargetGdi2D(double deviceResolution)
			: base(deviceResolution)
		{
		}

		/// <summary>描画の品質設定を取得します。</summary>
		public RenderQualityGdi2D Quality
		{
			get { return this.quality; }
		}

		/// <summary>GDI の描画先が共有する描画コンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return GetContext<DeviceRenderContext>(); }
		}

		/// <summary>元の描画先の品質設定を写します。</summary>
		/// <param name="source">元の描画先。</param>
		public override void CloneCore(RenderTarget source)
		{
			base.CloneCore(source);
			var gdiSource = source as RenderTargetGdi2D;
			if (gdiSource != null)
				this.quality.CopyFrom(gdiSource.quality);
		}
	}
}
