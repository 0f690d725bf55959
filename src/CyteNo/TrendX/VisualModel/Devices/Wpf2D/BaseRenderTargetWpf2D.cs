using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// 画面に表示する WPF の描画を持つ描画先の基底を表します。
	/// </summary>
	/// <remarks>
	/// 同期の描画（コマンドの描く要素など）は <see cref="DirectElementRenderer"/> がその場で WPF の描画へ描きます。
	/// ほかのデバイスの描画先も、WPF で重ねて描く内容のためにこのクラスを基底にできます。
	/// </remarks>
	public abstract class BaseRenderTargetWpf2D : RenderTargetWpf2D, IControlRenderTarget
	{
		readonly DrawingGroup drawing = new DrawingGroup();
		readonly ElementRendererHolder rendererHolder;
		RendererDrawContext rendererDrawContext;

		/// <summary>新しい描画先を初期化します。</summary>
		protected BaseRenderTargetWpf2D()
		{
			this.rendererHolder = new ElementRendererHolder(this);
		}

		/// <summary>コントロールに表示する描画を取得します。</summary>
		public DrawingGroup Drawing
		{
			get { return this.drawing; }
		}

		System.Windows.Media.Drawing IControlRenderTarget.Drawing
		{
			get { return this.drawing; }
		}

		/// <summary>同期の描画で要素を描く描画器を取得します。最初に使うときに作成されます。</summary>
		internal DirectElementRenderer Renderer
		{
			get { return this.rendererHolder.LazyRenderer; }
		}

		/// <summary>同期の描画では、描画断片をその場で描く描画コンテキストを返します。</summary>
		protected override ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock)
		{
			if (method != ElementDrawMethod.Synchronous)
				return null;
			if (this.rendererDrawContext == null)
				this.rendererDrawContext = new RendererDrawContext(this, this.Renderer);
			return this.rendererDrawContext;
		}

		/// <summary>ビットマップへ WPF で描く描画先を作成します。</summary>
		/// <param name="bitmap">描画するビットマップ。</param>
		public override RenderTarget CreateBitmapRenderTarget(RenderTargetBitmap bitmap)
		{
			return new BitmapRenderTargetWpf2D(bitmap);
		}

		/// <summary>コマンドの描く要素（カーソルのブロック）の再描画を受け付けます。</summary>
		/// <param name="parameter">再描画する内容。</param>
		protected override void UpdateRenderCore(UpdateRenderParameter parameter)
		{
			if (parameter.Contains(UpdateRenderContent.Command))
				this.Renderer.Render(this.Model.ElementBlocks.Visibles.Where(block => block.IsCursor).ToArray());
		}

		/// <summary>描画器を解放します。</summary>
		/// <param name="disposing">マネージ リソースを解放する場合は <see langword="true"/>。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.rendererHolder.Renderer != null)
			{
				this.rendererHolder.Renderer.Dispose();
				this.rendererHolder.Renderer = null;
			}
			base.Dispose(disposing);
		}
	}
}
