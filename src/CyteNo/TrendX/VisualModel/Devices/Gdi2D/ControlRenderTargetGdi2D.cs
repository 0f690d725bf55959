using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	/// <summary>
	/// <see cref="ViewControl"/> の画面へ GDI で描く描画先を表します。
	/// </summary>
	/// <remarks>
	/// 要素ブロックごとに GDI のビットマップへ背後で描き、描けた分を <see cref="Drawing"/> に表示します。
	/// 背景は WPF で描きます。
	/// </remarks>
	public sealed class ControlRenderTargetGdi2D : RenderTargetGdi2D, IControlRenderTarget2D
	{
		readonly DrawingGroup drawing = new DrawingGroup();
		readonly DrawingGroup backgroundDrawing = new DrawingGroup();
		readonly Dictionary<ElementBlock, ElementRenderer> renderers = new Dictionary<ElementBlock, ElementRenderer>();
		readonly Dictionary<ElementBlock, DrawingGroup> blockDrawings = new Dictionary<ElementBlock, DrawingGroup>();
		EnvironmentRenderer2D environmentRenderer;
		int pixelWidth;
		int pixelHeight;

		/// <summary>新しい描画先を初期化します。</summary>
		public ControlRenderTargetGdi2D()
		{
			this.drawing.Children.Add(this.backgroundDrawing);
		}

		/// <summary>コントロールに表示する描画を取得します。背景、要素ブロックの順に重なります。</summary>
		public Drawing Drawing
		{
			get { return this.drawing; }
		}

		/// <summary>新しい描画先を作成します。</summary>
		public override RenderTarget CreateInstance()
		{
			return new ControlRenderTargetGdi2D();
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
			this.UpdateRender(CreateParameter(UpdateRenderContent.Command));
		}

		static UpdateRenderParameter CreateParameter(UpdateRenderContent content)
		{
			var parameter = new UpdateRenderParameter();
			parameter.Add(content);
			return parameter;
		}

		ElementRenderer GetRenderer(ElementBlock block)
		{
			ElementRenderer renderer;
			if (!this.renderers.TryGetValue(block, out renderer))
			{
				renderer = new ElementRenderer(this, block);
				this.renderers.Add(block, renderer);
				var blockDrawing = new DrawingGroup();
				this.blockDrawings.Add(block, blockDrawing);
				this.drawing.Children.Add(blockDrawing);
			}
			return renderer;
		}

		/// <summary>背後の描画では描画断片を描き直しの一覧へ、直接の描画では描画済みの上へ集める描画コンテキストを返します。</summary>
		protected override ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock)
		{
			if (referentialBlock == null)
				return null;

			switch (method)
			{
				case ElementDrawMethod.Block:
					return this.GetRenderer(referentialBlock).Painter.GetBlockContext();
				case ElementDrawMethod.Drawing:
					return this.GetRenderer(referentialBlock).Painter.GetFragmentContext();
				default:
					return null;
			}
		}

		/// <summary>要求された内容を描き直します。大きさが変わった場合はビットマップを作り直します。</summary>
		/// <param name="parameter">描き直す内容と範囲。</param>
		protected override void UpdateRenderCore(UpdateRenderParameter parameter)
		{
			var view = this.View;
			var width = (int)System.Math.Ceiling(view.DeviceSize.X);
			var height = (int)System.Math.Ceiling(view.DeviceSize.Y);
			if (width < 1 || height < 1)
				return;

			var resized = width != this.pixelWidth || height != this.pixelHeight;
			if (resized)
			{
				this.pixelWidth = width;
				this.pixelHeight = height;
				foreach (var renderer in this.renderers.Values)
					renderer.Painter.ResetState();
			}

			if (resized || parameter.Contains(UpdateRenderContent.Background))
				this.RenderBackground();

			var blocks = this.Model.ElementBlocks.Visibles.ToArray();
			if (resized || parameter.Contains(UpdateRenderContent.Element))
			{
				foreach (var block in blocks.Where(b => !b.IsCursor))
					this.RenderBlock(block, resized ? null : parameter.GetBounds(UpdateRenderContent.Element));
			}
			if (resized || parameter.Contains(UpdateRenderContent.Command))
			{
				foreach (var block in blocks.Where(b => b.IsCursor))
					this.RenderBlock(block, null);
			}
		}

		void RenderBackground()
		{
			if (this.environmentRenderer == null)
				this.environmentRenderer = new EnvironmentRenderer2D(this);
			using (var context = this.backgroundDrawing.Open())
			{
				this.environmentRenderer.RenderBackground(context);
			}
		}

		void RenderBlock(ElementBlock block, Rect3D? bounds)
		{
			var painter = this.GetRenderer(block).Painter;
			painter.SetDrawingRoot(this.blockDrawings[block], this.pixelWidth, this.pixelHeight);
			// 範囲がなければ（null）ブロック全体を消して描き直します。
			var rects = bounds.HasValue ? new[] { new RotatedRect2D((Rect2D)bounds.Value) } : null;
			painter.RequestDraw(null, rects, block, null, default(ElementIteratorFilter), !block.IsCursor);
		}

		/// <summary>ビューから切り離されるとき、背後の描画を止めて描画を消します。</summary>
		protected override void OnViewDetaching()
		{
			this.CloseRenderers();
			base.OnViewDetaching();
		}

		void CloseRenderers()
		{
			foreach (var renderer in this.renderers.Values)
				renderer.Painter.CloseRenderer();
			this.renderers.Clear();
			this.blockDrawings.Clear();
			this.drawing.Children.Clear();
			this.drawing.Children.Add(this.backgroundDrawing);
			this.pixelWidth = this.pixelHeight = 0;
		}

		/// <summary>背後の描画を止め、ビットマップを解放します。</summary>
		/// <param name="disposing">マネージ リソースを解放する場合は <see langword="true"/>。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.CloseRenderers();
			base.Dispose(disposing);
		}
	}
}
