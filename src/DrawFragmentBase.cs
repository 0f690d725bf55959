using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

/// <summary>
/// Direct3D11を用いる描画フラグメントの基本クラスです。
/// </summary>
internal abstract class DrawFragmentBase
{
    /// <summary>
    /// 描画フラグメント コンテキストです。
    /// </summary>
    private readonly ElementDrawFragmentContextDirect3D112D fragmentContext;

    /// <summary>
    /// <see cref="DrawFragmentBase"/> クラスの新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="context">描画フラグメント コンテキスト</param>
    protected DrawFragmentBase(ElementDrawFragmentContextDirect3D112D context)
    {
        this.fragmentContext = context;
    }

    /// <summary>
    /// 描画フラグメント コンテキストを取得します。
    /// </summary>
    protected ElementDrawFragmentContextDirect3D112D FragmentContext
    {
        get
        {
            return this.fragmentContext;
        }
    }

    /// <summary>
    /// レンダー コンテキストを取得します。
    /// </summary>
    protected DeviceRenderContext RenderContext
    {
        get
        {
            return this.FragmentContext.RenderContext;
        }
    }

    /// <summary>
    /// レンダー ターゲット コンテキストを取得します。
    /// </summary>
    protected DeviceRenderTargetContext RenderTarget
    {
        get
        {
            return this.FragmentContext.RenderTargetContext;
        }
    }

    /// <summary>
    /// D3Dデバイスを取得します。
    /// </summary>
    protected D3DDevice Device
    {
        get
        {
            return this.FragmentContext.D3d11Device;
        }
    }

    /// <summary>
    /// イミディエイト コンテキストを取得します。
    /// </summary>
    protected DeviceContext ImmediateContext
    {
        get
        {
            return this.FragmentContext.D3d11Context;
        }
    }

    /// <summary>
    /// リソースを解放します。
    /// </summary>
    public virtual void Reset()
    {
    }
}
