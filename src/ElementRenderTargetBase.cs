using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

/// <summary>
/// Direct3D 9 のビューコントロールの描画先に代わって描画面へ描く描画先の基底です。
/// 元の描画先、そのビュー、ビューコントロールとデバイスの描画コンテキストを提供します。
/// </summary>
internal abstract class ElementRenderTargetBase
{
	private readonly ControlRenderTargetDirect3D9 controlTarget;

	protected ElementRenderTargetBase(ControlRenderTargetDirect3D9 controlTarget)
	{
		this.controlTarget = controlTarget;
	}

	/// <summary>元の描画先を取得します。</summary>
	protected ControlRenderTargetDirect3D9 ControlTarget
	{
		get { return this.controlTarget; }
	}

	/// <summary>描画するビューを取得します。</summary>
	protected View3D TargetView
	{
		get { return this.controlTarget.View; }
	}

	/// <summary>描画するビューコントロールを取得します。ビューがない場合は <see langword="null"/> です。</summary>
	protected ViewControl TargetControl
	{
		get { return this.TargetView != null ? this.TargetView.Control : null; }
	}

	/// <summary>デバイスを保持する描画コンテキストを取得します。</summary>
	protected Direct3DRenderContext RenderContext
	{
		get { return this.controlTarget.RenderContext; }
	}
}
