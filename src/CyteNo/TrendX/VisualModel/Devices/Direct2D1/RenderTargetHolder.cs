using System;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using D3D10 = Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
using DxgiFormat = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using DxgiSurface = Microsoft.WindowsAPICodePack.DirectX.Graphics.Surface;
using D2DRenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
using SampleDescription = Microsoft.WindowsAPICodePack.DirectX.Graphics.SampleDescription;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// Direct2D で描く一枚の面を保持します。Direct3D 10.1 の共有テクスチャの上に Direct2D の描画先を作るか、
	/// 与えられた Direct2D の描画先をそのまま包みます。
	/// </summary>
	public class RenderTargetHolder : IDisposable
	{
		private readonly DeviceRenderTargetContext context;
		private readonly int pixelWidth;
		private readonly int pixelHeight;
		private readonly bool ownsTarget;
		private D3D10.Texture2D texture;
		private D3D10.RenderTargetView renderTargetView;
		private D2DRenderTarget d2dRenderTarget;

		/// <summary>描画先のコンテキストと大きさを指定して、テクスチャの上に描く面を初期化します。面は <see cref="Initialize"/> で作ります。</summary>
		/// <param name="context">描画先のコンテキスト。</param>
		/// <param name="pixelWidth">幅（ピクセル）。</param>
		/// <param name="pixelHeight">高さ（ピクセル）。</param>
		public RenderTargetHolder(DeviceRenderTargetContext context, int pixelWidth, int pixelHeight)
		{
			this.context = context;
			this.pixelWidth = pixelWidth;
			this.pixelHeight = pixelHeight;
			this.ownsTarget = true;
		}

		/// <summary>与えられた Direct2D の描画先を包む面を初期化します。描画先は解放しません。</summary>
		/// <param name="context">描画先のコンテキスト。</param>
		/// <param name="d2dRenderTarget">Direct2D の描画先。</param>
		public RenderTargetHolder(DeviceRenderTargetContext context, D2DRenderTarget d2dRenderTarget)
		{
			this.context = context;
			this.d2dRenderTarget = d2dRenderTarget;
			this.pixelWidth = (int)d2dRenderTarget.PixelSize.Width;
			this.pixelHeight = (int)d2dRenderTarget.PixelSize.Height;
		}

		/// <summary>描画先のコンテキストを取得します。</summary>
		public DeviceRenderTargetContext Context
		{
			get { return this.context; }
		}

		/// <summary>面の幅（ピクセル）を取得します。</summary>
		public int PixelWidth
		{
			get { return this.pixelWidth; }
		}

		/// <summary>面の高さ（ピクセル）を取得します。</summary>
		public int PixelHeight
		{
			get { return this.pixelHeight; }
		}

		/// <summary>面の Direct3D 10.1 のテクスチャを取得します。描画先を包むだけの面では <see langword="null"/> です。</summary>
		public D3D10.Texture2D Texture
		{
			get { return this.texture; }
		}

		/// <summary>面の Direct3D 10.1 の資源（テクスチャ）を取得します。</summary>
		public D3D10.D3DResource Resource
		{
			get { return this.texture; }
		}

		/// <summary>面の Direct3D 10.1 の描画先ビューを取得します。</summary>
		public D3D10.RenderTargetView RenderTargetView
		{
			get { return this.renderTargetView; }
		}

		/// <summary>面へ描く Direct2D の描画先を取得します。</summary>
		public D2DRenderTarget D2dRenderTarget
		{
			get { return this.d2dRenderTarget; }
		}

		/// <summary>
		/// 面を作ります。Direct3D 10.1 のデバイスで、ほかのデバイスと共有できる BGRA のテクスチャを作り、その DXGI の面に Direct2D の描画先を作ります。
		/// </summary>
		public virtual void Initialize()
		{
			if (!this.ownsTarget || this.texture != null)
				return;

			D3D10.D3DDevice1 device = this.context.D3d10Device;
			this.texture = (D3D10.Texture2D)CreateCompatibleTexture(device, (uint)this.pixelWidth, (uint)this.pixelHeight);
			this.renderTargetView = device.CreateRenderTargetView(this.texture);
			using (var surface = this.texture.QueryInterface<DxgiSurface>())
			{
				var properties = new RenderTargetProperties(RenderTargetType.Default, new PixelFormat(DxgiFormat.Unknown, AlphaMode.Premultiplied), 96f, 96f, RenderTargetUsages.None, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Default);
				this.d2dRenderTarget = this.context.RenderContext.D2dFactory.CreateGraphicsSurfaceRenderTarget(surface, properties);
			}
		}

		/// <summary><see cref="Initialize"/> で作った面を解放します。</summary>
		public virtual void Release()
		{
			if (!this.ownsTarget)
				return;

			if (this.d2dRenderTarget != null)
			{
				this.d2dRenderTarget.Dispose();
				this.d2dRenderTarget = null;
			}

			if (this.renderTargetView != null)
			{
				this.renderTargetView.Dispose();
				this.renderTargetView = null;
			}

			if (this.texture != null)
			{
				this.texture.Dispose();
				this.texture = null;
			}
		}

		/// <summary>Direct2D が描けて、Direct3D 9 と共有できる（BGRA、共有の）描画先のテクスチャを作ります。</summary>
		/// <param name="device">Direct3D 10.1 のデバイス。</param>
		/// <param name="pixelWidth">幅（ピクセル）。</param>
		/// <param name="pixelHeight">高さ（ピクセル）。</param>
		public static D3D10.D3DResource CreateCompatibleTexture(D3D10.D3DDevice1 device, uint pixelWidth, uint pixelHeight)
		{
			var description = new D3D10.Texture2DDescription
			{
				Width = pixelWidth,
				Height = pixelHeight,
				MipLevels = 1,
				ArraySize = 1,
				Format = DxgiFormat.B8G8R8A8UNorm,
				SampleDescription = new SampleDescription(1, 0),
				BindingOptions = D3D10.BindingOptions.RenderTarget | D3D10.BindingOptions.ShaderResource,
				MiscellaneousResourceOptions = D3D10.MiscellaneousResourceOptions.Shared,
			};
			return device.CreateTexture2D(description);
		}

		/// <summary>面を解放します。</summary>
		public void Dispose()
		{
			this.Release();
			GC.SuppressFinalize(this);
		}
	}
}
