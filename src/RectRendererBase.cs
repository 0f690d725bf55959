/*
 * Shared base for the two box renderers. It holds the render target context and a constant buffer
 * and exposes the device, immediate context and buffer to subclasses. Create picks the subclass
 * from the device's feature level.
 */
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

abstract class RectRendererBase
{
    private readonly DeviceRenderTargetContext renderTargetContext;

    private readonly D3DBuffer constantBuffer;

    protected RectRendererBase(DeviceRenderTargetContext renderTargetContext, D3DBuffer constantBuffer)
    {
        this.renderTargetContext = renderTargetContext;
        this.constantBuffer = constantBuffer;
    }

    protected D3DDevice Device
    {
        get { return this.renderTargetContext.D3d11Device; }
    }

    protected DeviceContext ImmediateContext
    {
        get { return this.renderTargetContext.D3d11Context; }
    }

    protected D3DBuffer ConstantBuffer
    {
        get { return this.constantBuffer; }
    }

	/// <summary>
	/// Devices below feature level 10 get StripRectRenderer, which expands each box into eight
	/// corner vertices on the CPU. Level 10 and above get PointRectRenderer, which sends one vertex
	/// per box.
	/// </summary>
	public static RectRendererBase Create(DeviceRenderTargetContext rt, D3DBuffer cb)
	{
		var rc = rt.RenderContext;
		if (rc.FeatureLevel < FeatureLevel.Ten)
			return new StripRectRenderer(rt, cb);
		return new PointRectRenderer(rt, cb);
	}

    public abstract void ReleaseResources();

    public abstract void Draw(IEnumerable<Rect3D> rects, bool alternate);
}
