/*
 * Base for render resources that keep the draw context given at construction and reach the
 * Direct3D device, immediate context, render context and render target context through it. Each
 * property reads from the context on every access instead of caching, so it returns whatever the
 * context currently holds. Derived classes supply ReleaseResources to free what they hold.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

/// <summary>
/// Direct3D11.1/Direct2D1.1向けの描画リソースを表す基本機能を提供する抽象クラス
/// </summary>
internal abstract class RenderResourceBase
{
    /// <summary>
    /// ドローの親コンテキスト
    /// </summary>
    private readonly ElementDrawFragmentContextDirect3D112D context;

    /// <summary>
    /// 派生したクラスが保持するリソースを解放する
    /// </summary>
    public abstract void ReleaseResources();

    /// <summary>
    /// Direct3D11.1/Direct2D1.1向けの描画リソースを表す基本機能を提供する抽象クラスのコンストラクタ
    /// </summary>
    /// <param name="drawContext">ドローの親コンテキスト</param>
    protected RenderResourceBase(ElementDrawFragmentContextDirect3D112D drawContext)
    {
        // The context is kept for the object's lifetime and is the single source for every
        // property below.
        context = drawContext;
    }


    #region プロパティ

    /// <summary>
    /// ドローの親コンテキスト
    /// </summary>
    protected ElementDrawFragmentContextDirect3D112D Context
    {
        get
        {
            return context;
        }
    }

    /// <summary>
    /// 描画ContextのRenderContext
    /// </summary>
    protected DeviceRenderContext RenderContext
    {
        get
        {
            // The private FeatureVersion property also reads the feature level from this render
            // context.
            return Context.RenderContext;
        }
    }

    /// <summary>
    /// 描画ContextのRenderTargetContext
    /// </summary>
    protected DeviceRenderTargetContext RenderTargetContext
    {
        get
        {
            return Context.RenderTargetContext;
        }
    }

    /// <summary>
    /// 描画ContextのD3d11Device
    /// </summary>
    protected D3DDevice Direct3DDevice
    {
        get
        {
            return Context.D3d11Device;
        }
    }

    /// <summary>
    /// 描画ContextのD3d11Context
    /// </summary>
    protected DeviceContext ImmediateContext
    {
        get
        {
            return Context.D3d11Context;
        }
    }

    /// <summary>
    /// 描画ContextのFeatureLevel
    /// </summary>
    private FeatureLevel FeatureVersion
    {
        get
        {
            return RenderContext.FeatureLevel;
        }
    }

    #endregion
}
