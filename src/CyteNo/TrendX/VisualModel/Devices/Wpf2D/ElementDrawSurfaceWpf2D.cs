using System;
using System.Windows.Media;
using System.Windows.Threading;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// 画面の描画先で、1 つの要素ブロックを描く WPF の描画面を表します。
	/// </summary>
	/// <remarks>
	/// <see cref="Render"/> はブロック全体を描き直します。その外で渡された描画断片は今の描画の上へすぐに重ねて描かれ、
	/// 渡された範囲は、あとでブロックを描き直して正しい重なりにするために記録されます。
	/// </remarks>
	internal sealed class ElementDrawSurfaceWpf2D
	{
		readonly ControlRenderTargetWpf2D renderTarget;
		readonly DrawingGroup drawing = new DrawingGroup();
		readonly FragmentBatchWpf2D fragments = new FragmentBatchWpf2D();
		Rect2D? dirtyRect;
		bool isRendering;
		DispatcherOperation redrawOperation;

		/// <summary>描画先を指定して、新しい描画面を初期化します。</summary>
		/// <param name="renderTarget">描画先。</param>
		public ElementDrawSurfaceWpf2D(ControlRenderTargetWpf2D renderTarget)
		{
			this.renderTarget = renderTarget;
		}

		/// <summary>描画面の描画を取得します。</summary>
		public DrawingGroup Drawing
		{
			get { return this.drawing; }
		}

		/// <summary>描き直しの必要な範囲を広げます。描き直しの外では、その範囲の描き直しを後で要求します。</summary>
		/// <param name="bounds">範囲（断面座標系）。</param>
		public void ExpandDirtyRect(Rect2D bounds)
		{
			this.dirtyRect = this.dirtyRect.HasValue ? Rect2D.Unite(this.dirtyRect.Value, bounds) : bounds;
			if (this.isRendering || this.redrawOperation != null)
				return;

			this.redrawOperation = Dispatcher.CurrentDispatcher.BeginInvoke(new Action(this.RequestRedraw), DispatcherPriority.Background);
		}

		void RequestRedraw()
		{
			this.redrawOperation = null;
			var view = this.renderTarget.View;
			if (view == null || !this.dirtyRect.HasValue)
				return;
			view.UpdateRender(UpdateRenderContent.Element, (Rect3D)this.dirtyRect.Value);
		}

		/// <summary>描画断片を加えます。描き直しの外では、今の描画の上へすぐに描きます。</summary>
		/// <param name="fragment">描画断片。</param>
		public void AddFragment(ElementDrawFragmentWpf2D fragment)
		{
			this.fragments.Add(fragment);
			if (!this.isRendering)
			{
				using (var context = this.drawing.Append())
					this.DrawFragments(context);
			}
		}

		void DrawFragments(DrawingContext drawingContext)
		{
			var view = this.renderTarget.View;
			if (view == null)
			{
				this.fragments.Clear();
				return;
			}

			using (var context = new ViewFragmentContextWpf2D(view))
			{
				context.Render(this.renderTarget.RenderContext, drawingContext);
				foreach (var fragment in this.fragments)
					fragment.DrawSafely(context);
				context.EndRender();
			}
			this.fragments.Clear();
		}

		/// <summary>要素ブロック全体を描き直します。</summary>
		/// <param name="block">描く要素ブロック。</param>
		public void Render(ElementBlock block)
		{
			var view = this.renderTarget.View;
			if (view == null)
				return;

			this.isRendering = true;
			try
			{
				var drawer = view.CreateElementsDrawer();
				drawer.GetContext = b => this.renderTarget.GetElementDrawContext(ElementDrawMethod.Normal, b);
				drawer.Blocks = new[] { block };
				while (drawer.Draw() == ElementsDrawerResult.ContinueDrawing)
				{
				}

				using (var context = this.drawing.Open())
					this.DrawFragments(context);
			}
			finally
			{
				this.isRendering = false;
				this.dirtyRect = null;
			}
		}
	}
}
