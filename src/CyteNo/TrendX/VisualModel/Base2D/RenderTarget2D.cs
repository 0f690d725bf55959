namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 2D ビューの描画先を表します。
	/// </summary>
	public abstract class RenderTarget2D : RenderTarget
	{
		/// <summary>既定のデバイス解像度（1 ミリメートルあたりのピクセル数、96 DPI）。</summary>
		public const double DefaultDeviceResolution = 96.0 / 25.4;

		double deviceResolution;

		/// <summary>既定のデバイス解像度で、新しい描画先を初期化します。</summary>
		protected RenderTarget2D()
			: this(DefaultDeviceResolution)
		{
		}

		/// <summary>デバイス解像度を指定して、新しい描画先を初期化します。</summary>
		/// <param name="deviceResolution">デバイス解像度（1 ミリメートルあたりのピクセル数）。</param>
		protected RenderTarget2D(double deviceResolution)
		{
			this.deviceResolution = deviceResolution;
		}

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

		/// <summary>元の描画先のデバイス解像度を写します。</summary>
		/// <param name="source">元の描画先。</param>
		public override void CloneCore(RenderTarget source)
		{
			base.CloneCore(source);
			var source2D = source as RenderTarget2D;
			if (source2D != null)
				this.deviceResolution = source2D.deviceResolution;
		}
	}
}
