using System;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using D2DRenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using D3D11Texture2D = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.Texture2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 一枚の描画面を表します。Direct3D 11 のテクスチャと、同じ面へ描く Direct2D の描画先を持ちます。
	/// 与えられた Direct2D の描画先だけを包む場合は、Direct3D 11 のテクスチャを持ちません。
	/// </summary>
	public sealed class DeviceRenderTarget : IDisposable
	{
		private readonly DeviceRenderTargetContext context;
		private readonly bool ownsDirect2D;
		private D3D11Texture2D d3d11Texture2D;
		private RenderTargetView d3d11RenderTarget;
		private Surface1 sharedSurface;
		private D2DRenderTarget d2dRenderTarget;
		private KeyedMutex direct3DMutex;
		private KeyedMutex direct2DMutex;
		private bool isDisposed;

		/// <summary>既にある Direct2D の描画先へ描く描画面を初期化します。</summary>
		/// <param name="context">描画先のコンテキスト。</param>
		/// <param name="d2dRenderTarget">Direct2D の描画先。この描画面は解放しません。</param>
		public DeviceRenderTarget(DeviceRenderTargetContext context, D2DRenderTarget d2dRenderTarget)
		{
			this.context = context;
			this.d2dRenderTarget = d2dRenderTarget;
		}

		/// <summary>
		/// 描画先のコンテキストの大きさで、Direct3D 11 のテクスチャを作り、Direct3D 10.1 で開いた同じ面に Direct2D の描画先を作ります。
		/// 二つのデバイスはキー付きミューテックスで面を受け渡します。
		/// </summary>
		/// <param name="context">描画先のコンテキスト。</param>
		public DeviceRenderTarget(DeviceRenderTargetContext context)
		{
			this.context = context;
			this.ownsDirect2D = true;
			DeviceRenderContext renderContext = context.RenderContext;

			var description = new Texture2DDescription
			{
				Width = (uint)context.SurfaceWidth,
				Height = (uint)context.SurfaceHeight,
				MipLevels = 1,
				ArraySize = 1,
				Format = Format.B8G8R8A8UNorm,
				SampleDescription = new SampleDescription(1, 0),
				BindingOptions = BindingOptions.RenderTarget | BindingOptions.ShaderResource,
				MiscellaneousResourceOptions = MiscellaneousResourceOptions.SharedKeyedMutex,
			};
			this.d3d11Texture2D = context.D3d11Device.CreateTexture2D(description);
			this.d3d11RenderTarget = context.D3d11Device.CreateRenderTargetView(this.d3d11Texture2D);

			IntPtr handle;
			using (var resource = this.d3d11Texture2D.QueryInterface<Resource>())
				handle = resource.SharedHandle;
			this.sharedSurface = renderContext.D3d10Device.OpenSharedResource<Surface1>(handle);

			var properties = new RenderTargetProperties(RenderTargetType.Default, new PixelFormat(Format.Unknown, AlphaMode.Premultiplied), 96f, 96f, RenderTargetUsages.None, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Default);
			this.d2dRenderTarget = renderContext.D2dFactory.CreateGraphicsSurfaceRenderTarget(this.sharedSurface, properties);

			// Direct3D 11 holds the surface (key 0) except while Direct2D draws on it (key 1).
			this.direct3DMutex = this.d3d11Texture2D.QueryInterface<KeyedMutex>();
			this.direct2DMutex = this.sharedSurface.QueryInterface<KeyedMutex>();
			this.direct3DMutex.AcquireSync(0, uint.MaxValue);
		}

		/// <summary>描画先のコンテキストを取得します。</summary>
		public DeviceRenderTargetContext Context
		{
			get { return this.context; }
		}

		/// <summary>Direct3D 11 のテクスチャを取得します。Direct2D の描画先だけを包む場合は <see langword="null"/> です。</summary>
		public D3D11Texture2D D3d11Texture2D
		{
			get { return this.d3d11Texture2D; }
		}

		/// <summary>Direct3D 11 の描画先ビューを取得します。Direct2D の描画先だけを包む場合は <see langword="null"/> です。</summary>
		public RenderTargetView D3d11RenderTarget
		{
			get { return this.d3d11RenderTarget; }
		}

		/// <summary>同じ面へ描く Direct2D の描画先を取得します。</summary>
		public D2DRenderTarget D2dRenderTarget
		{
			get { return this.d2dRenderTarget; }
		}

		/// <summary>面を Direct2D（Direct3D 10.1）へ渡します。</summary>
		internal void AcquireDirect2D()
		{
			if (this.direct3DMutex == null)
				return;

			this.direct3DMutex.ReleaseSync(1);
			this.direct2DMutex.AcquireSync(1, uint.MaxValue);
		}

		/// <summary>面を Direct2D から Direct3D 11 へ戻します。</summary>
		internal void ReleaseDirect2D()
		{
			if (this.direct3DMutex == null)
				return;

			this.direct2DMutex.ReleaseSync(0);
			this.direct3DMutex.AcquireSync(0, uint.MaxValue);
		}

		/// <summary>描画面が作成した資源を解放します。</summary>
		public void Dispose()
		{
			if (this.isDisposed)
				return;

			this.isDisposed = true;
			if (this.direct3DMutex != null)
			{
				this.direct3DMutex.ReleaseSync(0);
				this.direct3DMutex.Dispose();
				this.direct2DMutex.Dispose();
				this.direct3DMutex = this.direct2DMutex = null;
			}

			if (this.ownsDirect2D && this.d2dRenderTarget != null)
				this.d2dRenderTarget.Dispose();
			this.d2dRenderTarget = null;

			if (this.sharedSurface != null)
			{
				this.sharedSurface.Dispose();
				this.sharedSurface = null;
			}

			if (this.d3d11RenderTarget != null)
			{
				this.d3d11RenderTarget.Dispose();
				this.d3d11RenderTarget = null;
			}

			if (this.d3d11Texture2D != null)
			{
				this.d3d11Texture2D.Dispose();
				this.d3d11Texture2D = null;
			}
		}
	}
}
