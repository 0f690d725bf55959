/*
 * Draws tracker points and gradient rectangles through Direct3D 11 effects. Each drawer builds its
 * effect, its input layout or its constant buffer lazily on the first draw and frees them in
 * ReleaseResources, after which the next draw builds them again. Point drawers write vertices into
 * the context's shared vertex buffer between MapCommonVertexBuffer and UnmapCommonVertexBuffer,
 * then draw from the start location the unmap returns. One point drawer emits a four-vertex strip
 * per entry; the other emits one point-list vertex per entry, in batches. RectDrawer.Create picks
 * a rect drawer by device feature level, and RenderRect activates the transform before drawing.
 */
using System;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using D3D11 = Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using D3D = Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using DeviceRenderContext = CyteNo.TrendX.VisualModel.Devices.Direct3D11.DeviceRenderContext;
using DeviceRenderTargetContext = CyteNo.TrendX.VisualModel.Devices.Direct3D11.DeviceRenderTargetContext;

/// <summary>
/// Draws each tracker entry as a four-vertex triangle strip, with one map and one draw call per
/// entry.
/// </summary>
internal sealed class SpriteQuadDrawer : PenRendererBase
{
    /// <summary>
    /// Vertex matched by the four input elements built in EnsureResources: three floats cover
    /// Position and Depth, then Tint, Style and Corner are each read as four 8-bit unsigned values.
    /// The two trailing padding floats have no input element.
    /// </summary>
    private struct QuadVertex
    {
        public Vector2 Position;
        public Single Depth;
        public UInt32 Tint;
        public UInt32 Style;
        /// <summary>
        /// The only field that differs among an entry's four vertices: 0 to 3 in strip order.
        /// </summary>
        public UInt32 Corner;
        private Single padding1;
        private Single padding2;
    }

    private D3D11.InputLayout inputLayout;

    private Effect effect;

    private EffectPass pass;

    public SpriteQuadDrawer(ElementDrawFragmentContextDirect3D112D @base) : base(@base)
    {
    }

    /// <summary>
    /// Builds the effect and input layout once, and a non-null effect marks that the build is done.
    /// The shader resource view comes only from the resource passed on the first call. Later calls
    /// with another resource keep that first view until ReleaseResources clears the effect. The
    /// common constant buffer is attached before Optimize is called.
    /// </summary>
    private void EnsureResources(TrackerImageResource2D resource)
    {
        if ((Object)this.effect != null)
        {
            return;
        }
        D3D11.D3DDevice d3DDevice = Direct3DDevice;
        Type type = base.GetType();
        String resourceName = SectionElement.b("", 18);
        this.effect = ShaderUtility.CreateEffect(d3DDevice, type, resourceName, default(EffectFlags));
        this.pass = this.effect.Techniques[0u].Passes[0u];
        EffectConstantBuffer effectConstantBuffer = this.effect.ConstantBuffers[SectionElement.b("", 18)];
        EffectShaderResourceVariable asShaderResource = this.effect.Variables[SectionElement.b("", 18)].AsShaderResource;
        effectConstantBuffer.ConstantBuffer = Context.CommonConstantBuffer;
        asShaderResource.Resource = resource.GetShaderView(d3DDevice);
        this.effect.Optimize();
        InputElementDescription[] inputElements = new InputElementDescription[4];
        inputElements[0] = new InputElementDescription
        {
            SemanticName = SectionElement.b("", 18),
            Format = Format.R32G32B32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };
        inputElements[1] = new InputElementDescription
        {
            SemanticName = SectionElement.b("", 18),
            SemanticIndex = 0u,
            Format = Format.R8G8B8A8UInt,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };
        inputElements[2] = new InputElementDescription
        {
            SemanticName = SectionElement.b("", 18),
            SemanticIndex = 1u,
            Format = Format.R8G8B8A8UInt,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };
        inputElements[3] = new InputElementDescription
        {
            SemanticName = SectionElement.b("", 18),
            Format = Format.R8G8B8A8UInt,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };
        // The layout is checked against the input signature of the first pass of the first
        // technique, which is the same pass that DrawPoint applies.
        PassDescription description = this.pass.Description;
        this.inputLayout = d3DDevice.CreateInputLayout(inputElements, description.IAInputSignature, description.IAInputSignatureSize);
    }

    /// <summary>
    /// Nulling the fields lets EnsureResources rebuild both on the next draw. The pass needs no
    /// reset because it is taken again from the rebuilt effect.
    /// </summary>
    public override void ReleaseResources()
    {
        if ((Object)this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }
        if ((Object)this.inputLayout != null)
        {
            this.inputLayout.Dispose();
            this.inputLayout = null;
        }
    }

    /// <summary>
    /// Binds state, writes four vertices into the shared vertex buffer and draws them as one strip.
    /// </summary>
    public unsafe override void DrawPoint(TrackerImageResource2D renderer, Single renderPositionZ, DrawEntries.TrackerEntry entry)
    {
        EnsureResources(renderer);
        D3D11.DeviceContext d3DDeviceContext = Context.D3d11Context;
        Context.SetBlendMode(BlendMode.Blend);
        // The input layout, topology and pass are bound only when SetGeometryMode returns true.
        // When it returns false, the draw relies on whatever state is already bound on the device
        // context.
        if (Context.SetGeometryMode(GetType(), 0u, true, null))
        {
            d3DDeviceContext.IA.InputLayout = this.inputLayout;
            d3DDeviceContext.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
            this.pass.Apply(0u, d3DDeviceContext);
        }
        UInt32 num = 4u;
        // Maps room for exactly num vertices, so the pointer writes below must stay within these
        // four.
        IntPtr intPtr = Context.MapCommonVertexBuffer<QuadVertex>(num);
        QuadVertex* ptr = (QuadVertex*)intPtr.ToPointer();
        // Corner keeps its default 0 for the first vertex and is set to 1, 2 and 3 before each
        // following copy. The four vertices therefore differ only in Corner.
        QuadVertex vertex = new QuadVertex
        {
            Position = GeometryConverter.ToDirect3D(entry.Position2D),
            Depth = renderPositionZ,
            Tint = (UInt32)entry.Tracker,
            Style = (UInt32)TrackerImages.bz
        };
        *ptr = vertex;
        ptr++;
        vertex.Corner = 1u;
        *ptr = vertex;
        ptr++;
        vertex.Corner = 2u;
        *ptr = vertex;
        ptr++;
        vertex.Corner = 3u;
        *ptr = vertex;
        // The unmap returns where the written vertices start in the shared buffer, and Draw uses
        // that as its start vertex.
        UInt32 startIndexLocation = Context.UnmapCommonVertexBuffer();
        d3DDeviceContext.Draw(num, startIndexLocation);
    }

    /// <summary>
    /// Issues one map and one draw per entry. An empty array draws nothing and builds no resources.
    /// </summary>
    public override void DrawPoints(TrackerImageResource2D renderer, Single renderPositionZ, DrawEntries.TrackerEntry[] entries)
    {
        foreach (DrawEntries.TrackerEntry entry in entries)
        {
            DrawPoint(renderer, renderPositionZ, entry);
        }
    }
}

/// <summary>
/// Draws tracker entries as point-list vertices, one vertex per entry. Its effect is set up lazily
/// as in the quad drawer, but its input layout has two elements.
/// </summary>
internal sealed class TrackerPointSpriteDrawer : PenRendererBase
{
    private D3D11.InputLayout inputLayout;

    private Effect effect;

    private EffectPass pass;

    public TrackerPointSpriteDrawer(ElementDrawFragmentContextDirect3D112D context) : base(context)
    {
    }

    /// <summary>
    /// Uses the same once-only build as the quad drawer: the first call's resource supplies the
    /// shader view, and a non-null effect marks that the build is done.
    /// </summary>
    private void EnsureResources(TrackerImageResource2D resource)
    {
        if ((Object)this.effect != null)
        {
            return;
        }
        D3D11.D3DDevice d3DDevice = Direct3DDevice;
        Type type = base.GetType();
        String resourceName = SectionElement.b("", 8);
        this.effect = ShaderUtility.CreateEffect(d3DDevice, type, resourceName, default(EffectFlags));
        this.pass = this.effect.Techniques[0u].Passes[0u];
        EffectConstantBuffer effectConstantBuffer = this.effect.ConstantBuffers[SectionElement.b("", 8)];
        EffectShaderResourceVariable asShaderResource = this.effect.Variables[SectionElement.b("", 8)].AsShaderResource;
        effectConstantBuffer.ConstantBuffer = Context.CommonConstantBuffer;
        asShaderResource.Resource = resource.GetShaderView(d3DDevice);
        this.effect.Optimize();
        // The two elements cover PointVertex: three floats for Position and Depth, then two 32-bit
        // unsigned integers for Tint and Style.
        InputElementDescription[] inputElements = new InputElementDescription[2];
        inputElements[0] = new InputElementDescription
        {
            SemanticName = SectionElement.b("", 8),
            Format = Format.R32G32B32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };
        inputElements[1] = new InputElementDescription
        {
            SemanticName = SectionElement.b("", 8),
            Format = Format.R32G32UInt,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };
        PassDescription description = this.pass.Description;
        this.inputLayout = d3DDevice.CreateInputLayout(inputElements, description.IAInputSignature, description.IAInputSignatureSize);
    }

    public override void ReleaseResources()
    {
        if ((Object)this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }
        if ((Object)this.inputLayout != null)
        {
            this.inputLayout.Dispose();
            this.inputLayout = null;
        }
    }

    /// <summary>
    /// Single-entry path: maps one vertex, fills it and draws it as a point.
    /// </summary>
    public unsafe override void DrawPoint(TrackerImageResource2D renderer, Single renderPositionZ, DrawEntries.TrackerEntry entry)
    {
        EnsureResources(renderer);
        D3D11.DeviceContext d3DDeviceContext = ImmediateContext;
        Context.SetBlendMode(BlendMode.Blend);
        if (Context.SetGeometryMode(GetType(), 0u, true, null))
        {
            d3DDeviceContext.IA.InputLayout = this.inputLayout;
            d3DDeviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
            this.pass.Apply(0u, d3DDeviceContext);
        }
        UInt32 num = 1u;
        IntPtr intPtr = Context.MapCommonVertexBuffer<PointVertex>(num);
        PointVertex* ptr = (PointVertex*)intPtr.ToPointer();
        (*ptr).Position = GeometryConverter.ToDirect3D(entry.Position2D);
        (*ptr).Depth = renderPositionZ;
        (*ptr).Tint = (UInt32)entry.Tracker;
        (*ptr).Style = (UInt32)TrackerImages.bz;
        UInt32 startIndexLocation = Context.UnmapCommonVertexBuffer();
        d3DDeviceContext.Draw(num, startIndexLocation);
    }

    /// <summary>
    /// Batched path: state is bound once, then entries are written and drawn in chunks so that each
    /// map fits the shared buffer.
    /// </summary>
    public unsafe override void DrawPoints(TrackerImageResource2D renderer, Single renderPositionZ, DrawEntries.TrackerEntry[] entries)
    {
        EnsureResources(renderer);
        D3D11.DeviceContext d3DDeviceContext = ImmediateContext;
        Context.SetBlendMode(BlendMode.Blend);
        if (Context.SetGeometryMode(GetType(), 0u, true, null))
        {
            d3DDeviceContext.IA.InputLayout = this.inputLayout;
            d3DDeviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
            this.pass.Apply(0u, d3DDeviceContext);
        }
        // With an empty array num is 0, so the loop never runs and only the state setup happens.
        UInt32 num = (UInt32)entries.Length;
        // The batch size is a tenth of the shared buffer's capacity, capped at the entry count.
        // Example: 1000 entries with a capacity of 4000 give batches of 400, 400 and 200.
        UInt32 num2 = System.Math.Min(num, Context.CommonVertexMaxCount / 10u);
        UInt32 num3 = 0u;
        while (num3 < num)
        {
            // The last batch takes whatever remains, so no more than num2 vertices are mapped at
            // once.
            UInt32 num4 = System.Math.Min(num - num3, num2);
            IntPtr intPtr = Context.MapCommonVertexBuffer<PointVertex>(num4);
            PointVertex* ptr = (PointVertex*)intPtr.ToPointer();
            for (Int32 num5 = 0; num5 < num4; num5++)
            {
                // num3 counts the entries drawn in earlier batches, so num3 + num5 is this entry's
                // index in the whole array.
                DrawEntries.TrackerEntry entry = entries[num3 + num5];
                (*ptr).Position = GeometryConverter.ToDirect3D(entry.Position2D);
                (*ptr).Depth = renderPositionZ;
                (*ptr).Tint = (UInt32)entry.Tracker;
                (*ptr).Style = (UInt32)TrackerImages.bz;
                ptr++;
            }
            UInt32 startIndexLocation = Context.UnmapCommonVertexBuffer();
            d3DDeviceContext.Draw(num4, startIndexLocation);
            num3 += num4;
        }
    }

    /// <summary>
    /// Vertex written by both draw paths. Only Position, Depth, Tint and Style are described by the
    /// input layout, and this class never writes the four padding floats.
    /// </summary>
    private struct PointVertex
    {
        public Vector2 Position;

        public Single Depth;

        public UInt32 Tint;

        public UInt32 Style;

        private Single padding1;

        private Single padding2;

        private Single padding3;

        private Single padding4;
    }
}

/// <summary>
/// Base for drawers that hold a fragment context and expose its device, immediate context and
/// render contexts as shortcuts. ReleaseResources does nothing unless a subclass overrides it.
/// </summary>
internal abstract class DrawerBase
{
    private readonly ElementDrawFragmentContextDirect3D11 context;

    protected DrawerBase(ElementDrawFragmentContextDirect3D11 @base)
    {
        this.context = @base;
    }

    protected ElementDrawFragmentContextDirect3D11 Context
    {
        get
        {
            return this.context;
        }
    }

    protected DeviceRenderContext RenderContext
    {
        get
        {
            return Context.RenderContext;
        }
    }

    protected DeviceRenderTargetContext RenderTargetContext
    {
        get
        {
            return Context.RenderTargetContext;
        }
    }

    protected D3D11.D3DDevice Device
    {
        get
        {
            return Context.D3d11Device;
        }
    }

    protected D3D11.DeviceContext ImmediateContext
    {
        get
        {
            return Context.D3d11Context;
        }
    }

    private D3D.FeatureLevel CurrentFeatureLevel
    {
        get
        {
            return RenderContext.FeatureLevel;
        }
    }

    public virtual void ReleaseResources()
    {
    }
}

internal abstract class RectDrawer : DrawerBase
{
    /// <summary>
    /// 0xB000 is the Direct3D feature level 11_0 value, and feature levels are compared as plain
    /// integers.
    /// </summary>
    private const Int32 Direct3D11FeatureLevel = 0xB000;

    protected abstract void DrawRect(UInt32 startColor, UInt32 endColor, Rect3D bounds);

    protected RectDrawer(ElementDrawFragmentContextDirect3D11 @base) : base(@base)
    {
    }

    /// <summary>
    /// Devices below feature level 11_0 get a BoxOutlineFragment and all others a
    /// GradientRectDrawer. Example: a 10_1 device reports 0xA100, which is less than 0xB000, so it
    /// takes the first branch.
    /// </summary>
    public static RectDrawer Create(ElementDrawFragmentContextDirect3D11 context)
    {
        DeviceRenderContext renderContext = context.RenderContext;
        if ((Int32)renderContext.FeatureLevel < Direct3D11FeatureLevel)
        {
            return new BoxOutlineFragment(context);
        }
        return new GradientRectDrawer(context);
    }

    /// <summary>
    /// The transform is activated before the subclass's DrawRect runs, so each rect is drawn with
    /// the context's current transform in place.
    /// </summary>
    public void RenderRect(UInt32 startColor, UInt32 endColor, Rect3D bounds)
    {
        base.Context.ActivateTransform();
        this.DrawRect(startColor, endColor, bounds);
    }
}

/// <summary>
/// Draws a rect by passing its origin, size and two colors to an effect through its own constant
/// buffer. It then runs two effect passes, each drawing one point.
/// </summary>
internal sealed class GradientRectDrawer : RectDrawer
{
    /// <summary>
    /// Each Vector3 is followed by a float so that Origin and Size each fill one 16-byte HLSL
    /// constant register. Without the padding, every later field would shift against the shader's
    /// layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct GradientRectConstants
    {
        public Vector3 Origin;
        private Single padding1;
        public Vector3 Size;
        private Single padding2;
        public Color StartColor;
        public Color EndColor;
    }

    private ConstantBuffer<GradientRectConstants> constantBuffer;

    private Effect effect;

    private EffectPass firstPass;
    private EffectPass secondPass;

    public GradientRectDrawer(ElementDrawFragmentContextDirect3D11 context) : base(context)
    {
    }

    /// <summary>
    /// Builds the constant buffer and the effect once, and caches passes 0 and 1 of the first
    /// technique. One effect constant buffer is bound to the context's shared constants and the
    /// other to this drawer's own buffer.
    /// </summary>
    private void EnsureEffect()
    {
        if ((Object)effect != null)
        {
            return;
        }
        D3D11.D3DDevice d3DDevice = Context.D3d11Device;
        constantBuffer = new ConstantBuffer<GradientRectConstants>(d3DDevice, true);
        Type type = base.GetType();
        String resourceName = SectionElement.b("", 13);
        effect = ShaderUtility.CreateEffect(d3DDevice, type, resourceName, default(EffectFlags));
        firstPass = effect.Techniques[0u].Passes[0u];
        secondPass = effect.Techniques[0u].Passes[1u];
        EffectConstantBuffer effectConstantBuffer = effect.ConstantBuffers[SectionElement.b("", 13)];
        EffectConstantBuffer effectConstantBuffer2 = effect.ConstantBuffers[SectionElement.b("", 13)];
        effectConstantBuffer.ConstantBuffer = Context.CommonConstantBuffer;
        effectConstantBuffer2.ConstantBuffer = constantBuffer.Buffer;
        effect.Optimize();
    }

    public override void ReleaseResources()
    {
        if ((Object)effect != null)
        {
            effect.Dispose();
            effect = null;
        }
        if ((Object)constantBuffer != null)
        {
            constantBuffer.Dispose();
            constantBuffer = null;
        }
    }

    /// <summary>
    /// Uploads the rect's constants, then draws one point with each pass. No input layout is bound,
    /// so the point carries no vertex data and its geometry must come from the constants the effect
    /// reads.
    /// </summary>
    protected override void DrawRect(UInt32 startColor, UInt32 endColor, Rect3D bounds)
    {
        this.EnsureEffect();
        D3D11.DeviceContext d3DDeviceContext = Context.D3d11Context;
        GradientRectConstants constants = default(GradientRectConstants);
        constants.Origin = GeometryConverter.ToDirect3D(bounds.Origin);
        constants.Size = GeometryConverter.ToDirect3D(bounds.Size);
        constants.StartColor = ColorConverter.ToDirect3DColor(startColor);
        constants.EndColor = ColorConverter.ToDirect3DColor(endColor);
        // The constants are written before either pass is applied, so both draws read the same
        // rect and colors.
        constantBuffer.SetData(d3DDeviceContext, constants);
        d3DDeviceContext.IA.InputLayout = null;
        firstPass.Apply(0u, d3DDeviceContext);
        d3DDeviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
        d3DDeviceContext.Draw(1u, 0u);
        // The second pass draws the same single point from the same uploaded constants.
        secondPass.Apply(0u, d3DDeviceContext);
        d3DDeviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
        d3DDeviceContext.Draw(1u, 0u);
    }
}
