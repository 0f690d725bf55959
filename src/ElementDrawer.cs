using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

/// <summary>
/// 要素の描画フラグメントを、描画面へ描く描画先へ渡す Direct3D 9 の描画コンテキストです。
/// </summary>
internal abstract class ElementDrawer : ElementDrawContextDirect3D9
{
	private readonly ElementRenderTarget cache;

	protected ElementDrawer(RenderTarget3D renderTarget, ElementDrawMethod method, ElementRenderTarget cache)
		: base(renderTarget, method)
	{
		this.cache = cache;
	}

	/// <summary>描画フラグメントを受け取る描画先を取得します。</summary>
	protected ElementRenderTarget Cache
	{
		get { return this.cache; }
	}
}
