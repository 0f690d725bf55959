namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 2D ビューの描画先を表します。
	/// </summary>
	public abstract class RenderTarget2D : RenderTarget
	{
		/// <summary>既定のデバイス解像度（1 ミリメートルあたりのピクセル数、96 DPI）。</summary>
		public const double DefaultDeviceResolution = 96.0 / 25.4;

		double deviceResolution = DefaultDeviceResolution;

		/// <summary>2D ビューを取得します。</summary>
		public new View2D View
		{
			get { return (View2D)base.View; }
		}

		/// <summary>デバイス解像度（1 ミリメートルあたりのピクセル数）を取得または設定します。</summary>
		public double DeviceResolution
		{
			get { return this.deviceResolution; }
			set
			{
				if (this.deviceResolution == value)
					return;

				this.deviceResolution = value;
				if (this.View != null)
					this.View.UpdateRender(UpdateRenderContent.All);
			}
		}
	}
}
