using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ビューの描画先を表します。描画先はビューの要素を描画コンテキストを通してデバイスへ描きます。
	/// </summary>
	public abstract class RenderTarget : IDisposable
	{
		static readonly Dictionary<Type, DeviceRenderContextBase> contexts = new Dictionary<Type, DeviceRenderContextBase>();

		View view;
		bool isDisposed;

		/// <summary>
		/// デバイスのすべての描画先が共有する描画コンテキストを取得します。最初の呼び出しで作成し、資源を作ります。
		/// </summary>
		/// <typeparam name="T">デバイスの描画コンテキストの型。</typeparam>
		public static T GetContext<T>() where T : DeviceRenderContextBase, new()
		{
			lock (contexts)
			{
				DeviceRenderContextBase context;
				if (!contexts.TryGetValue(typeof(T), out context))
				{
					context = new T();
					context.CreateResources();
					contexts.Add(typeof(T), context);
				}
				return (T)context;
			}
		}

		/// <summary>描画先が接続されているビューを取得します。</summary>
		public View View
		{
			get { return this.view; }
		}

		/// <summary>接続されているビューのモデルを取得します。</summary>
		public Model Model
		{
			get { return this.view != null ? this.view.Model : null; }
		}

		/// <summary>破棄されたかどうかを取得します。</summary>
		public bool IsDisposed
		{
			get { return this.isDisposed; }
		}

		internal void AttachView(View view)
		{
			if (this.view == view)
				return;
			if (this.view != null)
				this.view.RenderTarget = null;

			this.view = view;
		}

		internal void DetachView(View view)
		{
			if (this.view != view)
				return;

			this.OnViewDetaching();
			this.view = null;
		}

		/// <summary>派生クラスで、ビューから切り離される直前の処理を行います。</summary>
		protected virtual void OnViewDetaching()
		{
		}

		/// <summary>再描画を要求します。</summary>
		/// <param name="parameter">再描画する内容と範囲。</param>
		public void UpdateRender(UpdateRenderParameter parameter)
		{
			if (this.isDisposed || this.view == null)
				return;
			this.UpdateRenderCore(parameter);
		}

		/// <summary>派生クラスで、再描画の要求を受け付けます。既定では何もしません（要求されるたびに描く描画先はありません）。</summary>
		protected virtual void UpdateRenderCore(UpdateRenderParameter parameter)
		{
		}

		/// <summary>要素ブロックを描画する描画コンテキストを取得します。</summary>
		/// <param name="method">描画の方法。</param>
		/// <param name="referentialBlock">描画する要素ブロック。</param>
		/// <returns>描画コンテキスト。この方法で描けない場合は <see langword="null"/>。</returns>
		public ElementDrawContext GetElementDrawContext(ElementDrawMethod method, ElementBlock referentialBlock)
		{
			var context = this.GetElementDrawContextCore(method, referentialBlock);
			if (context != null)
				context.ReferentialBlock = referentialBlock;
			return context;
		}

		/// <summary>派生クラスで、要素ブロックを描画する描画コンテキストを作成または取得します。</summary>
		protected abstract ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock);

		/// <summary>派生クラスで、同じ型の新しい描画先を作成します。</summary>
		public abstract RenderTarget CreateInstance();

		/// <summary>派生クラスで、元の描画先の設定をこの描画先へ写します。既定では写す設定はありません。</summary>
		/// <param name="source">元の描画先。</param>
		public virtual void CloneCore(RenderTarget source)
		{
		}

		/// <summary>要素ブロックを、描き終えるまで一度に描画します（印刷やスナップショット用）。</summary>
		/// <param name="parameter">描画する内容。</param>
		/// <param name="block">描画する要素ブロック。</param>
		public virtual void RenderStill(UpdateRenderParameter parameter, ElementBlock block)
		{
			if (this.view == null || !parameter.Contains(UpdateRenderContent.Element))
				return;

			var drawer = new ElementsDrawer(this.view);
			drawer.Blocks = new[] { block };
			drawer.GetContext = b => this.GetElementDrawContext(ElementDrawMethod.Synchronous, b);
			while (drawer.Draw() != ElementsDrawerResult.Completed)
			{
			}
		}

		/// <summary>描画先が持つ資源を解放します。</summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>派生クラスで、描画先が持つ資源を解放します。</summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.isDisposed)
				return;

			this.isDisposed = true;
			if (disposing && this.view != null)
				this.view.RenderTarget = null;
		}

		// Mono reads the signatures of the virtuals declared before an overridden one; this one names PresentationCore, so it comes last.
		/// <summary>この描画先と同じ方法でビットマップへ描く描画先を作成します。</summary>
		/// <param name="bitmap">描画するビットマップ。</param>
		/// <returns>描画先。ビットマップへ描けない場合は <see langword="null"/>。</returns>
		public virtual RenderTarget CreateBitmapRenderTarget(RenderTargetBitmap bitmap)
		{
			return null;
		}
	}
}
