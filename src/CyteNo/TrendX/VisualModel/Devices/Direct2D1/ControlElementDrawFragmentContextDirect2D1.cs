using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// ビューの描画断片を、ビューのビューポートのまま Direct2D の面へ描く描画断片コンテキストです。
	/// </summary>
	public sealed class ControlElementDrawFragmentContextDirect2D1 : ElementDrawFragmentContextDirect2D1
	{
		/// <summary>描画の品質設定を指定して初期化します。</summary>
		/// <param name="quality">描画の品質設定。</param>
		internal ControlElementDrawFragmentContextDirect2D1(RenderQualityDirect2D1 quality)
			: base(false, quality)
		{
		}

		/// <summary>ビューのビューポートを写して、面への描画を始めます。</summary>
		/// <param name="view">描画断片を描くビュー。</param>
		/// <param name="renderTarget">描く面。</param>
		/// <param name="useAntialias">図形の縁を滑らかにするかどうか。</param>
		internal void BeginDraw(View2D view, RenderTargetHolder renderTarget, bool useAntialias)
		{
			// The viewport follows the view on every draw, so scrolling and zooming need no other call.
			this.SetViewport(view);
			this.BeginDraw(renderTarget, useAntialias);
		}
	}
}
