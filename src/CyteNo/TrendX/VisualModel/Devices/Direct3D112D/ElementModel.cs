using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using D2DRenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 画面へ描く描画先（<see cref="ControlRenderTargetDirect3D112D"/>）で、要素の描画断片を集め、描画面へ描く単位を表します。
	/// 集めるときの描画コンテキストは <see cref="Direct2DRenderLayer"/> です。
	/// </summary>
	internal abstract class ElementModel
	{
		private readonly ControlRenderTargetDirect3D112D renderTarget;
		private readonly List<ElementDrawFragmentDirect3D112D> fragments = new List<ElementDrawFragmentDirect3D112D>();
		private readonly List<Rect2D> drawingRects = new List<Rect2D>();
		private Direct2DRenderLayer drawContext;

		/// <summary>画面へ描く描画先を指定して初期化します。</summary>
		protected ElementModel(ControlRenderTargetDirect3D112D renderTarget)
		{
			this.renderTarget = renderTarget;
		}

		/// <summary>画面へ描く描画先を取得します。</summary>
		protected ControlRenderTargetDirect3D112D RenderTarget
		{
			get { return this.renderTarget; }
		}

		/// <summary>描画面へ Direct2D で描く描画先を取得します。</summary>
		public D2DRenderTarget D2dRenderTarget
		{
			get { return this.renderTarget.BackBuffer.D2dRenderTarget; }
		}

		/// <summary>要素を集める描画コンテキストを取得します。</summary>
		public ElementDrawContext DrawContext
		{
			get { return this.drawContext ?? (this.drawContext = new Direct2DRenderLayer(this.renderTarget, this)); }
		}

		/// <summary>描画断片を加えます。資源を保てない断片は加えません。</summary>
		/// <param name="fragment">描画断片。</param>
		public void AddFragment(ElementDrawFragmentDirect3D112D fragment)
		{
			if (!fragment.KeepResources())
				return;

			this.fragments.Add(fragment);
		}

		/// <summary>次に描くとき、断片を描く範囲（セグメントの座標）を加えます。範囲がなければ全体を描きます。</summary>
		/// <param name="drawingRect">描く範囲。</param>
		public void PushDrawingRect(Rect2D drawingRect)
		{
			this.drawingRects.Add(drawingRect);
		}

		/// <summary>ビューの要素描画クラスで、要素を描画断片として集め直します。</summary>
		public void Collect()
		{
			this.Release();
			var drawer = this.renderTarget.View.CreateElementsDrawer();
			drawer.GetContext = block => this.DrawContext;
			drawer.Blocks = this.GetBlocks();
			this.Configure(drawer);
			while (drawer.Draw() == ElementsDrawerResult.ContinueDrawing)
			{
			}
		}

		/// <summary>集めた描画断片を描きます。描く範囲があれば、その長方形の形で切り抜いて（ステンシルで）描きます。</summary>
		/// <param name="context">描画断片コンテキスト。</param>
		public void Draw(ElementDrawFragmentContextDirect3D112D context)
		{
			Rect2D[] rects = this.drawingRects.ToArray();
			this.drawingRects.Clear();
			if (rects.Length != 0)
				context.PushClip(() => { foreach (Rect2D rect in rects) context.Drawers.PolylineDrawer.Draw(rect.Points); }, false);
			try
			{
				foreach (ElementDrawFragmentDirect3D112D fragment in this.fragments)
					fragment.DrawSafely(context);
			}
			finally
			{
				if (rects.Length != 0)
					context.PopClip();
			}
		}

		/// <summary>派生クラスで、描く要素ブロックを返します。</summary>
		protected abstract ElementBlock[] GetBlocks();

		/// <summary>派生クラスで、要素描画クラスの設定を加えます。</summary>
		protected virtual void Configure(ElementsDrawer2D drawer)
		{
		}

		/// <summary>集めた描画断片の資源を手放し、断片を捨てます。</summary>
		public void Release()
		{
			foreach (ElementDrawFragmentDirect3D112D fragment in this.fragments)
				fragment.UnkeepResources();
			this.fragments.Clear();
		}
	}
}
