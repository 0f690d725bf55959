using System;
using CyteNo.TrendX.Graphics.Direct3D9;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using D3D9Format = CyteNo.TrendX.Graphics.Direct3D9.Format;
using D3D9Surface = CyteNo.TrendX.Graphics.Direct3D9.Surface;
using D3D9Texture = CyteNo.TrendX.Graphics.Direct3D9.Texture;
using D3D9Usage = CyteNo.TrendX.Graphics.Direct3D9.Usage;
using DxgiFormat = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using DxgiResource = Microsoft.WindowsAPICodePack.DirectX.Graphics.Resource;
using SampleDescription = Microsoft.WindowsAPICodePack.DirectX.Graphics.SampleDescription;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// Direct3D 11 で描いた面を、WPF の D3DImage が表示できる Direct3D 9 の面へ渡す共有テクスチャを表します。
	/// Direct3D 11 側で作った共有テクスチャを、Direct3D 9Ex のデバイスが共有ハンドルで開きます。
	/// </summary>
	internal sealed class InteropBridge : IDisposable
	{
		private readonly DeviceRenderContext renderContext;
		private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.Texture2D sharedTexture;
		private D3D9Surface d3d9Surface;

		/// <summary>指定した大きさの共有テクスチャと、それを開いた Direct3D 9 の面を作成します。</summary>
		/// <param name="renderContext">デバイスのコンテキスト。</param>
		/// <param name="pixelWidth">幅（ピクセル）。</param>
		/// <param name="pixelHeight">高さ（ピクセル）。</param>
		public InteropBridge(DeviceRenderContext renderContext, int pixelWidth, int pixelHeight)
		{
			this.renderContext = renderContext;
			this.sharedTexture = CreateSharedTexture(renderContext.D3d11Device, (uint)pixelWidth, (uint)pixelHeight);
			this.d3d9Surface = OpenSurface(renderContext.D3d9Device, this.sharedTexture, (uint)pixelWidth, (uint)pixelHeight);
		}

		/// <summary>D3DImage の裏バッファにする Direct3D 9 の面を取得します。</summary>
		public D3D9Surface D3d9Surface
		{
			get { return this.d3d9Surface; }
		}

		/// <summary>Direct3D 11 で描いた面の内容を、共有テクスチャへ写します。</summary>
		/// <param name="source">写す描画面。</param>
		public void CopyFrom(DeviceRenderTarget source)
		{
			var box = new Box { Right = (uint)source.Context.SurfaceWidth, Bottom = (uint)source.Context.SurfaceHeight, Back = 1 };
			using (var immediate = this.renderContext.ImmediateContext)
			{
				immediate.Context.CopySubresourceRegion(this.sharedTexture, 0, 0, 0, 0, source.D3d11Texture2D, 0, box);
				immediate.Context.Flush();
			}
		}

		/// <summary>
		/// Direct3D 11 のデバイスで作った共有テクスチャを Direct3D 9 のデバイスが開けるかを、1 ピクセルの面で確かめます。
		/// 開けない場合は例外が起きます。
		/// </summary>
		/// <param name="d3d11Device">Direct3D 11 のデバイス。</param>
		/// <param name="d3d9Device">Direct3D 9Ex のデバイス。</param>
		public static void CheckCompatibility(D3DDevice d3d11Device, DeviceEx d3d9Device)
		{
			using (var texture = CreateSharedTexture(d3d11Device, 1, 1))
			using (OpenSurface(d3d9Device, texture, 1, 1))
			{
			}
		}

		private static Microsoft.WindowsAPICodePack.DirectX.Direct3D11.Texture2D CreateSharedTexture(D3DDevice device, uint pixelWidth, uint pixelHeight)
		{
			var description = new Texture2DDescription
			{
				Width = pixelWidth,
				Height = pixelHeight,
				MipLevels = 1,
				ArraySize = 1,
				Format = DxgiFormat.B8G8R8A8UNorm,
				SampleDescription = new SampleDescription(1, 0),
				BindingOptions = BindingOptions.RenderTarget | BindingOptions.ShaderResource,
				MiscellaneousResourceOptions = MiscellaneousResourceOptions.Shared,
			};
			return device.CreateTexture2D(description);
		}

		/// <summary>共有テクスチャを Direct3D 9 のテクスチャとして開き、その最上位の面を返します。</summary>
		private static D3D9Surface OpenSurface(DeviceEx device, Microsoft.WindowsAPICodePack.DirectX.Direct3D11.Texture2D texture, uint pixelWidth, uint pixelHeight)
		{
			IntPtr handle;
			using (var resource = texture.QueryInterface<DxgiResource>())
				handle = resource.SharedHandle;

			// The size and the A8R8G8B8 format must match the Direct3D 11 texture (B8G8R8A8 in
			// DXGI's order).
			using (var opened = new D3D9Texture(device, pixelWidth, pixelHeight, 1, D3D9Usage.RenderTarget, D3D9Format.A8R8G8B8, Pool.Default, ref handle))
				return opened.GetSurfaceLevel(0);
		}

		/// <summary>共有テクスチャと Direct3D 9 の面を解放します。</summary>
		public void Dispose()
		{
			if (this.d3d9Surface != null)
			{
				this.d3d9Surface.Dispose();
				this.d3d9Surface = null;
			}

			if (this.sharedTexture != null)
			{
				this.sharedTexture.Dispose();
				this.sharedTexture = null;
			}
		}
	}
}
