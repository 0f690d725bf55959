using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// <see cref="ViewControl"/> の画面へ Direct2D で描く描画先を表します。
	/// </summary>
	/// <remarks>
	/// 見える要素ブロックは、ブロックごとに描画断片（<see cref="ElementDrawFragment2"/>）が自分の面へ描き、
	/// その面をデバイスの大きさの共有面へ重ねます。共有面は Direct3D 9 を通して D3DImage に渡し、WPF で描いた背景の上に
	/// <see cref="Drawing"/> で表示します。
	/// </remarks>
	public sealed class ControlRenderTargetDirect2D1 : RenderTargetDirect2D1, IControlRenderTarget2D
	{
		private readonly DrawingGroup drawing = new DrawingGroup();
		private readonly Dictionary<ElementBlock, ElementBlockRenderer> blockRenderers = new Dictionary<ElementBlock, ElementBlockRenderer>();
		private readonly DrawingGroup backgroundDrawing = new DrawingGroup();
		private readonly DrawingGroup imageDrawing = new DrawingGroup();
		private EnvironmentRenderer2D environmentRenderer;
		private D3DImageRenderContext targetContext;
		private SharedSurfaceContext surface;
		private D3DImage image;

		/// <summary>新しい描画先を初期化します。</summary>
		public ControlRenderTargetDirect2D1()
		{
			this.drawing.Children.Add(this.backgroundDrawing);
			this.drawing.Children.Add(this.imageDrawing);
		}

		/// <summary>コントロールに表示する描画を取得します。</summary>
		public Drawing Drawing
		{
			get { return this.drawing; }
		}

		/// <summary>新しい描画先を作成します。</summary>
		public override RenderTarget CreateInstance()
		{
			return new ControlRenderTargetDirect2D1();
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

		/// <summary>要素ブロックを描画断片へ集める描画コンテキストを返します。</summary>
		protected override ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock)
		{
			if (referentialBlock == null)
				return null;

			return new Direct2DElementTarget(this, this.GetRenderer(referentialBlock).GetFragment);
		}

		private ElementBlockRenderer GetRenderer(ElementBlock block)
		{
			ElementBlockRenderer renderer;
			if (!this.blockRenderers.TryGetValue(block, out renderer))
			{
				renderer = new ElementBlockRenderer(this, block);
				this.blockRenderers.Add(block, renderer);
			}

			return renderer;
		}

		/// <summary>
		/// 要求された内容を描き直して表示します。背景は WPF で描き、要素ブロックはブロックごとの描画断片が自分の面へ描き（要素は本体の、
		/// コマンドはカーソルのブロック）、描く順にそれぞれの面を共有面へ重ねます。面を共有するデバイスがなければ背景だけを描きます。
		/// </summary>
		/// <param name="parameter">描き直す内容と範囲。</param>
		protected override void UpdateRenderCore(UpdateRenderParameter parameter)
		{
			int width = (int)System.Math.Ceiling(this.View.DeviceSize.X);
			int height = (int)System.Math.Ceiling(this.View.DeviceSize.Y);
			if (width < 1 || height < 1)
				return;

			DeviceRenderContext renderContext = this.RenderContext;
			bool resized = this.targetContext == null || this.targetContext.SurfaceWidth != width || this.targetContext.SurfaceHeight != height;
			if (resized || parameter.Contains(UpdateRenderContent.Background))
				this.RenderBackground();

			if (renderContext.D3d10Device == null)
				return;

			if (resized)
				this.CreateSurfaces(renderContext, width, height);

			var deviceRect = new Rect2D(0d, 0d, width, height);
			var area = new Int32Rect(0, 0, width, height);
			bool clears = true;
			foreach (ElementBlock block in this.Model.ElementBlocks.Visibles)
			{
				BlockDrawFragment fragment = this.GetRenderer(block).GetFragment;
				if (resized || parameter.Contains(block.IsCursor ? UpdateRenderContent.Command : UpdateRenderContent.Element))
					fragment.Draw(null, CompositeShape.FromRect(deviceRect));

				// The first surface replaces what the shared surface held; the later ones go on top.
				if (fragment.RenderContext == null)
					continue;
				this.targetContext.CopyDirtyRect(fragment.RenderContext, this.surface, area, 0, 0, clears);
				clears = false;
			}

			this.targetContext.UpdateImage(this.surface, this.image);
		}

		private void RenderBackground()
		{
			if (this.environmentRenderer == null)
				this.environmentRenderer = new EnvironmentRenderer2D(this);
			using (DrawingContext context = this.backgroundDrawing.Open())
				this.environmentRenderer.RenderBackground(context);
		}

		private void CreateSurfaces(DeviceRenderContext renderContext, int width, int height)
		{
			this.ReleaseSurfaces();
			this.targetContext = new D3DImageRenderContext(renderContext, width, height, 1d);
			this.surface = new SharedSurfaceContext(this.targetContext, width, height);
			this.surface.Initialize();
			if (this.image == null)
				this.image = new D3DImage();

			using (DrawingContext context = this.imageDrawing.Open())
				context.DrawImage(this.image, new Rect(0, 0, width, height));
		}

		private void ReleaseSurfaces()
		{
			foreach (ElementBlockRenderer renderer in this.blockRenderers.Values)
				renderer.Release();
			this.blockRenderers.Clear();

			if (this.surface != null)
			{
				this.surface.Release();
				this.surface = null;
			}

			if (this.targetContext != null)
			{
				this.targetContext.Dispose();
				this.targetContext = null;
			}
		}

		/// <summary>ビューから切り離されるとき、面を解放して表示を消します。</summary>
		protected override void OnViewDetaching()
		{
			this.ReleaseSurfaces();
			this.imageDrawing.Children.Clear();
			base.OnViewDetaching();
		}

		/// <summary>面と描画断片を解放します。</summary>
		/// <param name="disposing">マネージ リソースを解放する場合は <see langword="true"/>。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.ReleaseSurfaces();
			base.Dispose(disposing);
		}
	}
}
