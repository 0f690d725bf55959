/*
 * Creates a DirectElementRenderer for a fixed WPF render target on first demand and keeps it until
 * it is released. LazyRenderer builds the renderer when none is held. ElementRenderer only reads
 * the current renderer and may return null. ReleaseRenderer disposes the renderer and drops it, so
 * the next LazyRenderer access builds a new one for the same target.
 */
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.DXGI;
using CyteNo.TrendX.VisualModel.Base2D;

/// <summary>
/// Erzeugt bei Bedarf einen <see cref="DirectElementRenderer"/> und hält ihn vor.
/// </summary>
internal sealed class LazyRendererHolder
{
    private readonly BaseRenderTargetWpf2D _renderTargetWpf2D;

    private DirectElementRenderer _element;


    public LazyRendererHolder(BaseRenderTargetWpf2D renderTargetWpf2D)
    {
        _renderTargetWpf2D = renderTargetWpf2D;
    }

    public DirectElementRenderer ElementRenderer
    {
        get
        {
            return _element;
        }

        private set
        {
            _element = value;
        }
    }

    public DirectElementRenderer LazyRenderer
    {
        get
        {
            // An existing renderer is returned unchanged, and only a missing one is created.
            if ((ElementRenderer != null))
            {

            }
            else
            {
                ElementRenderer = new DirectElementRenderer(_renderTargetWpf2D);
            }

            return ElementRenderer;
        }
    }

    public void ReleaseRenderer()
    {
        if (ElementRenderer != null)
        {
            ElementRenderer.Dispose();
            ElementRenderer = null;
        }
    }
}
