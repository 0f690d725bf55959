using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// <see cref="ViewControl"/> の画面へ Direct3D 11 と Direct2D で描く描画先を表します。
	/// </summary>
	/// <remarks>
	/// 要素を描画断片として集め（見える要素ブロックはまとめて、コマンドのブロックはブロックごと）、デバイスの大きさの描画面へ描きます。
	/// 描き上げた面は Direct3D 9 の共有面を通して D3DImage に渡し、<see cref="Drawing"/> に表示します。
	/// </remarks>
	public sealed class ControlRenderTargetDirect3D112D : RenderTargetDirect3D112D, IControlRenderTarget2D
	{
		private readonly DrawingGroup drawing = new DrawingGroup();
		private readonly Dictionary<ElementBlock, BlockElementHost> blockHosts = new Dictionary<ElementBlock, BlockElementHost>();
		private readonly ModelElementHost modelHost;
		private readonly ControlElementDrawFragmentContextDirect3D112D fragmentContext = new ControlElementDrawFragmentContextDirect3D112D();
		private InteropRenderTarget targetContext;
		private DeviceRenderTarget backBuffer;
		private InteropBridge bridge;
		private D3DImage image;

		/// <summary>新しい描画先を初期化します。</summary>
		public ControlRenderTargetDirect3D112D()
		{
			this.modelHost = new ModelElementHost(this);
		}

		/// <summary>コントロールに表示する描画を取得します。</summary>
		public Drawing Drawing
		{
			get { return this.drawing; }
		}

		/// <summary>描き上げる描画面を取得します。まだ描いていなければ <see langword="null"/> です。</summary>
		internal DeviceRenderTarget BackBuffer
		{
			get { return this.backBuffer; }
		}

		/// <summary>新しい描画先を作成します。</summary>
		public override RenderTarget CreateInstance()
		{
			return new ControlRenderTargetDirect3D112D();
		}

		/// <summary>ビットマップへ描く描画先を作成します。ビットマップへは WPF で描きます。</summary>
		/// <param name="bitmap">描画するビットマップ。</param>
		public override RenderTarget CreateBitmapRenderTarget(RenderTargetBitmap bitmap)
		{
			return new BitmapRenderTargetWpf2D(bitmap);
		}

		/// <summary>コマンドが変わったとき、コマンドの描く要素を描き直します。</summary>
		/// <param name="cursorDepth">コマンドの座標系の深さ。</param>
		public void OnActiveCommandChanged(int? cursorDepth)
		{
			var parameter = new UpdateRenderParameter();
			parameter.Add(UpdateRenderContent.Command);
			this.UpdateRender(parameter);
		}

		/// <summary>要素ブロックの描画断片を集める描画コンテキストを返します。</summary>
		protected override ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock)
		{
			if (referentialBlock == null)
				return null;

			return this.GetHost(referentialBlock).View.DrawContext;
		}

		private BlockElementHost GetHost(ElementBlock block)
		{
			BlockElementHost host;
			if (!this.blockHosts.TryGetValue(block, out host))
			{
				host = new BlockElementHost(this, block);
				this.blockHosts.Add(block, host);
			}

			return host;
		}

		/// <summary>
		/// 要求された内容を集め直し、描画面へ描いて表示します。要素の内容は見える要素ブロックをまとめて、コマンドの内容はカーソルのブロックごとに集めます。
		/// デバイスが使えなければ何もしません。
		/// </summary>
		/// <param name="parameter">描き直す内容と範囲。</param>
		protected override void UpdateRenderCore(UpdateRenderParameter parameter)
		{
			int width = (int)System.Math.Ceiling(this.View.DeviceSize.X);
			int height = (int)System.Math.Ceiling(this.View.DeviceSize.Y);
			DeviceRenderContext renderContext = this.RenderContext;
			if (width < 1 || height < 1 || renderContext.D3d11Device == null)
				return;

			bool resized = this.targetContext == null || this.targetContext.SurfaceWidth != width || this.targetContext.SurfaceHeight != height;
			if (resized)
				this.CreateSurfaces(renderContext, width, height);

			ElementBlock[] cursors = this.Model.ElementBlocks.Visibles.Where(block => block.IsCursor).ToArray();
			if (resized || parameter.Contains(UpdateRenderContent.Element))
				this.modelHost.Element.Collect();
			if (resized || parameter.Contains(UpdateRenderContent.Command))
			{
				foreach (ElementBlock block in cursors)
					this.GetHost(block).View.Collect();
			}

			this.fragmentContext.BeginDraw(this.View, this.backBuffer);
			try
			{
				this.modelHost.Element.Draw(this.fragmentContext);
				foreach (ElementBlock block in cursors)
					this.GetHost(block).View.Draw(this.fragmentContext);
			}
			finally
			{
				this.fragmentContext.EndDraw(this.backBuffer);
			}

			this.bridge.CopyFrom(this.backBuffer);
			this.targetContext.UpdateFrontBuffer(this.bridge, this.image);
		}

		private void CreateSurfaces(DeviceRenderContext renderContext, int width, int height)
		{
			this.ReleaseSurfaces();
			this.targetContext = new InteropRenderTarget(renderContext, width, height, 1d);
			this.backBuffer = new DeviceRenderTarget(this.targetContext);
			this.bridge = new InteropBridge(renderContext, width, height);
			if (this.image == null)
				this.image = new D3DImage();

			using (DrawingContext context = this.drawing.Open())
				context.DrawImage(this.image, new Rect(0, 0, width, height));
		}

		private void ReleaseSurfaces()
		{
			this.modelHost.ReleaseElement();
			foreach (BlockElementHost host in this.blockHosts.Values)
				host.ReleaseElement();
			this.blockHosts.Clear();
			this.fragmentContext.DisposeResources();

			if (this.bridge != null)
			{
				this.bridge.Dispose();
				this.bridge = null;
			}

			if (this.backBuffer != null)
			{
				this.backBuffer.Dispose();
				this.backBuffer = null;
			}

			if (this.targetContext != null)
			{
				this.targetContext.Dispose();
				this.targetContext = null;
			}
		}

		/// <summary>デバイスが作り直されるとき、描画面と集めた描画断片を解放します。次の描き直しで作り直します。</summary>
		protected override void OnDeviceChanged(DeviceRenderContext context)
		{
			this.ReleaseSurfaces();
		}

		/// <summary>ビューから切り離されるとき、描画面を解放して表示を消します。</summary>
		protected override void OnViewDetaching()
		{
			this.ReleaseSurfaces();
			this.drawing.Children.Clear();
			base.OnViewDetaching();
		}

		/// <summary>描画面と描画断片コンテキストを解放します。</summary>
		/// <param name="disposing">マネージ リソースを解放する場合は <see langword="true"/>。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ReleaseSurfaces();
				this.fragmentContext.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
