/*
 * Base for drawing fragments: it holds the context given at construction and exposes that context
 * and its render context's feature level to subclasses.
 */
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;

internal abstract class ElementDrawFragment
{
    private readonly ElementDrawFragmentContextDirect3D112D p_onDrawingElementFragmentContext;

    protected ElementDrawFragment(ElementDrawFragmentContextDirect3D112D p_onDrawingElementFragmentContext)
    {
        this.p_onDrawingElementFragmentContext = p_onDrawingElementFragmentContext;
    }

    protected ElementDrawFragmentContextDirect3D112D DrawContext => p_onDrawingElementFragmentContext;
    private DeviceRenderContext p_deviceBoundedRenderContext => DrawContext.RenderContext;

    /// <summary>
    /// Read through the context on each access, never cached.
    /// </summary>
    protected FeatureLevel FeatureLevel => p_deviceBoundedRenderContext.FeatureLevel;

    /// <summary>
    /// Does nothing unless a subclass overrides it.
    /// </summary>
    public virtual void Reset()
    {
    }
}
