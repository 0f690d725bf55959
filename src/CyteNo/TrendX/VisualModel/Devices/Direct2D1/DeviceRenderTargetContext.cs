using System;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Graphics.Direct3D9;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using D3D10 = Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
using D2DRenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// 一つの大きさの面（<see cref="RenderTargetHolder"/>）に共通する、描画の状態を保持します。描いている面を覚え、その面へのブラシを作ります。
	/// </summary>
	public class DeviceRenderTargetContext : IDisposable
	{
		private readonly DeviceRenderContext renderContext;
		private readonly int surfaceWidth;
		private readonly int surfaceHeight;
		private RenderTargetHolder renderTarget;
		private bool isDisposed;

		/// <summary>デバイスのコンテキストと面の大きさを指定して初期化します。</summary>
		/// <param name="renderContext">デバイスのコンテキスト。</param>
		/// <param name="surfaceWidth">面の幅（ピクセル）。</param>
		/// <param name="surfaceHeight">面の高さ（ピクセル）。</param>
		/// <param name="scale">面のピクセルと、論理的なデバイスのピクセルの比。</param>
		public DeviceRenderTargetContext(DeviceRenderContext renderContext, int surfaceWidth, int surfaceHeight, double scale)
		{
			this.renderContext = renderContext;
			this.surfaceWidth = surfaceWidth;
			this.surfaceHeight = surfaceHeight;
		}

		/// <summary>デバイスのコンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return this.renderContext; }
		}

		/// <summary>面を共有する Direct3D 10.1 のデバイスを取得します。</summary>
		public D3D10.D3DDevice1 D3d10Device
		{
			get { return this.renderContext.D3d10Device; }
		}

		/// <summary>D3DImage へ面を渡す Direct3D 9Ex のデバイスを取得します。</summary>
		public DeviceEx D3d9Device
		{
			get { return this.renderContext.D3d9Device; }
		}

		/// <summary>面の幅（ピクセル）を取得します。</summary>
		public int SurfaceWidth
		{
			get { return this.surfaceWidth; }
		}

		/// <summary>面の高さ（ピクセル）を取得します。</summary>
		public int SurfaceHeight
		{
			get { return this.surfaceHeight; }
		}

		/// <summary>描くデバイスの幅（ピクセル）を取得します。</summary>
		public int DeviceWidth
		{
			get { return this.surfaceWidth; }
		}

		/// <summary>描くデバイスの高さ（ピクセル）を取得します。</summary>
		public int DeviceHeight
		{
			get { return this.surfaceHeight; }
		}

		/// <summary>描いている面を取得します。描いていなければ <see langword="null"/> です。</summary>
		public RenderTargetHolder RenderTarget
		{
			get { return this.renderTarget; }
		}

		/// <summary>描いている面の Direct2D の描画先を取得します。</summary>
		public D2DRenderTarget D2dRenderTarget
		{
			get { return this.renderTarget.D2dRenderTarget; }
		}

		/// <summary>面への描画を始めます。</summary>
		/// <param name="renderTarget">面。</param>
		/// <param name="useAntialias">図形の縁を滑らかにするかどうか。</param>
		internal void BeginDraw(RenderTargetHolder renderTarget, bool useAntialias)
		{
			this.renderTarget = renderTarget;
			D2DRenderTarget d2dRenderTarget = renderTarget.D2dRenderTarget;
			d2dRenderTarget.AntiAliasMode = useAntialias ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
			d2dRenderTarget.BeginDraw();
		}

		/// <summary>面への描画を終えます。</summary>
		internal void EndDraw()
		{
			if (this.renderTarget == null)
				return;

			this.renderTarget.D2dRenderTarget.EndDraw();
			this.renderTarget = null;
		}

		/// <summary>描いている面へ塗る単色のブラシを作成します。</summary>
		/// <param name="color">色（ARGB）。</param>
		public SolidColorBrushValue CreateSolidColorBrush(uint color)
		{
			return new SolidColorBrushValue(this.D2dRenderTarget.CreateSolidColorBrush(ColorConverter.ToDirect2DColor(color)));
		}

		/// <summary>派生クラスで、描画先のコンテキストが作成した資源を解放します。</summary>
		internal virtual void DestroyResources()
		{
			this.EndDraw();
		}

		/// <summary>描画先のコンテキストが作成した資源を解放します。</summary>
		public void Dispose()
		{
			if (this.isDisposed)
				return;

			this.isDisposed = true;
			this.DestroyResources();
			GC.SuppressFinalize(this);
		}
	}
}
