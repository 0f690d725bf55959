using System;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// 要素ブロックを、描画断片が渡されるその場で WPF の描画へ描く描画器を表します。
	/// 描画は描画先の <see cref="BaseRenderTargetWpf2D.Drawing"/> に重なります。
	/// </summary>
	public sealed class DirectElementRenderer : IDisposable
	{
		readonly BaseRenderTargetWpf2D renderTarget;
		readonly DrawingGroup drawing = new DrawingGroup();
		ViewFragmentContextWpf2D fragmentContext;

		/// <summary>描画先を指定して、新しい描画器を初期化します。</summary>
		/// <param name="renderTarget">描画先。</param>
		public DirectElementRenderer(BaseRenderTargetWpf2D renderTarget)
		{
			this.renderTarget = renderTarget;
			renderTarget.Drawing.Children.Add(this.drawing);
		}

		/// <summary>要素ブロックを描き直します。前に描いた内容は消えます。</summary>
		/// <param name="blocks">描く要素ブロック。</param>
		public void Render(ElementBlock[] blocks)
		{
			var view = this.renderTarget.View;
			using (var drawingContext = this.drawing.Open())
			{
				if (view == null || blocks.Length == 0)
					return;

				using (var context = new ViewFragmentContextWpf2D(view))
				{
					context.Render(this.renderTarget.RenderContext, drawingContext);
					this.fragmentContext = context;
					try
					{
						var drawer = view.CreateElementsDrawer();
						drawer.GetContext = block => this.renderTarget.GetElementDrawContext(ElementDrawMethod.Synchronous, block);
						drawer.Blocks = blocks;
						while (drawer.Draw() == ElementsDrawerResult.ContinueDrawing)
						{
						}
					}
					finally
					{
						this.fragmentContext = null;
						context.EndRender();
					}
				}
			}
		}

		/// <summary>描画断片をその場で描きます。描き直しの最中でなければ何もしません。</summary>
		/// <param name="fragment">描画断片。</param>
		public void AddFragment(ElementDrawFragmentWpf2D fragment)
		{
			if (this.fragmentContext != null)
				fragment.DrawSafely(this.fragmentContext);
		}

		/// <summary>描画を描画先から取り除きます。</summary>
		public void Dispose()
		{
			this.renderTarget.Drawing.Children.Remove(this.drawing);
		}
	}
}
