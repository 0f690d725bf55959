/*
 * Holds per-element rendering resources tied to one control render target. The base host stores a
 * single element model and can release it, and the block and model hosts hide the base members so
 * that the model slot holds a view created lazily on first access from the render target and, for
 * blocks, the block.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;



abstract class ElementHostBase
{
    readonly ControlRenderTargetDirect3D112D _renderTarget;
    ElementModel _element;

    protected ElementHostBase(ControlRenderTargetDirect3D112D rt)
    {
        _renderTarget = rt;
    }

    protected ControlRenderTargetDirect3D112D ControlTarget
    {
        get
        {
            return _renderTarget;
        }
    }

    public ElementModel Element
    {
        get
        {
            return _element;
        }
        protected set
        {
            _element = value;
        }
    }

    /// <summary>
    /// Does nothing when no element is held; otherwise the element is released and cleared, so a
    /// later View or Element access on a derived host builds a fresh view.
    /// </summary>
    public void ReleaseElement()
    {
        if (Element == null)
            return;

        Element.Release();
        Element = null;
    }
}

// ElementBlockレンダリングリソース
sealed class BlockElementHost : ElementHostBase
{
    readonly ElementBlock _block;

    /// <summary>
    /// In this class ControlTarget is the view kept in the base Element slot, whereas
    /// base.ControlTarget is still the render target.
    /// </summary>
    public new BlockView ControlTarget
    {
        get
        {
            return (BlockView)base.Element;
        }
        set
        {
            base.Element = value;
        }
    }
    public new ElementBlock Element
    {
        get
        {
            return _block;
        }
    }
    public BlockView View
    {
        get
        {
            // The view is created once and reused until ReleaseElement clears it.
            if (ControlTarget == null)
            {
                ControlTarget = new BlockView(base.ControlTarget, Element);
            }
            return ControlTarget;
        }
    }

    public BlockElementHost(ControlRenderTargetDirect3D112D rt, ElementBlock block)
        : base(rt)
    {
        _block = block;
    }
}

sealed class ModelElementHost : ElementHostBase
{
    /// <summary>
    /// Same swap as in BlockElementHost: this property stores the ElementView in the base Element
    /// slot, and its setter is private so only the lazy getter below fills it.
    /// </summary>
    public new ElementView ControlTarget
    {
        get
        {
            return (ElementView)base.Element;
        }
        private set
        {
            base.Element = value;
        }
    }
    public new ElementView Element
    {
        get
        {
            if (ControlTarget == null)
            {
                ControlTarget = new ElementView(base.ControlTarget);
            }
            return ControlTarget;
        }
    }

    public ModelElementHost(ControlRenderTargetDirect3D112D rt)
        : base(rt)
    {
    }
}
