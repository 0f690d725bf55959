using System.Drawing;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	/// <summary>
	/// 与えられた <see cref="System.Drawing.Graphics"/>（印刷のページやビットマップ）へ、ビューを一度に描画する描画先を表します。
	/// </summary>
	public sealed class GraphicsRenderTargetGdi2D : DumbRenderTargetGdi2D
	{
		readonly System.Drawing.Graphics graphics;
		readonly Vector2 origin;

		/// <summary>描画面と、デバイスの原点を置く位置を指定して、新しい描画先を初期化します。</summary>
		/// <param name="graphics">描画面。</param>
		/// <param name="origin">デバイスの原点を置く、描画面のピクセルの位置。</param>
		public GraphicsRenderTargetGdi2D(System.Drawing.Graphics graphics, Vector2 origin)
			: base(1.0)
		{
			this.graphics = graphics;
			this.origin = origin;
		}

		/// <summary>同じ描画面へ描く新しい描画先を作成します。</summary>
		public override RenderTarget CreateInstance()
		{
			return new GraphicsRenderTargetGdi2D(this.graphics, this.origin);
		}

		/// <summary>背景と要素ブロックを描画面へ描きます。背景は要素の下に描かれます。</summary>
		/// <param name="parameter">描画する内容。<see langword="null"/> ならすべて。</param>
		/// <param name="block">描画する要素ブロック。</param>
		public override void RenderStill(UpdateRenderParameter parameter, ElementBlock block)
		{
			if (this.View == null)
				return;

			if (parameter == null || parameter.Contains(UpdateRenderContent.Background))
				this.RenderBackground();
			if (parameter == null || parameter.Contains(UpdateRenderContent.Element))
				this.RenderElementBlock(block);
		}

		void RenderBackground()
		{
			var size = this.View.DeviceSize;
			using (var brush = new SolidBrush(this.View.EnabledBackground.Color.ToGdi()))
			{
				this.graphics.FillRectangle(brush, (float)this.origin.X, (float)this.origin.Y, (float)size.X, (float)size.Y);
			}
		}

		void RenderElementBlock(ElementBlock block)
		{
			using (var fragmentContext = new GdiDrawFragment(this.Quality, this.graphics, this.View, this.origin))
			{
				fragmentContext.BeginRender(this.RenderContext);
				try
				{
					var drawer = this.View.CreateElementsDrawer();
					// 1 回の Draw で描く要素の数。集まった断片はそのたびに描いて手放します。
					drawer.InstallmentCount = 1000;
					drawer.GetContext = b => this.GetElementDrawContext(ElementDrawMethod.Synchronous, b);
					drawer.Blocks = new[] { block };

					ElementsDrawerResult result;
					do
					{
						result = drawer.Draw();
						foreach (var fragment in this.Fragments)
							fragment.DrawSafely(fragmentContext);
						this.Fragments.Clear();
					}
					while (result == ElementsDrawerResult.ContinueDrawing);
				}
				finally
				{
					fragmentContext.EndRender();
				}
			}
		}
	}
}
