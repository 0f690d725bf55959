/*
 * Draws the 3D background of a model view with Direct3D 11 and keeps its GPU resources between
 * frames. BackgroundRenderer2 picks a concrete renderer by feature level. It caches a texture view
 * and a color view built from the context's BackgroundSource, and rebuilds each only when the
 * source marks that part as updated. EffectBackgroundRenderer binds the render target, builds its
 * effect, samplers and constant buffer on the first draw, then picks a gradient or textured path
 * by background type and shape. Each path fills one constant buffer and issues a six-vertex draw
 * with no input layout.
 */
using System;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using MicrosoftFeatureLevel = Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using Matrix = CyteNo.TrendX.Graphics.Direct3D.Matrix;
using Direct3DColor = CyteNo.TrendX.Graphics.Direct3D.Color;
using Direct3DVector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;
using GeometryVector3 = CyteNo.TrendX.Math.Geometry.Vector3;

abstract class BackgroundRenderer2
{
    /// <summary>
    /// Cached views, kept across frames; null means nothing is cached and the next request may
    /// rebuild it.
    /// </summary>
    ShaderResourceView textureView;
    ShaderResourceView colorView;

    protected abstract void DrawBackground(ElementDrawFragmentContextDirect3D11 context);

    /// <summary>
    /// Feature levels below Eleven get BackgroundRenderer3, and Eleven or above gets
    /// BackgroundRenderer3's Direct3D 11 counterpart.
    /// </summary>
    public static BackgroundRenderer2 Create(MicrosoftFeatureLevel featureLevel)
    {
        if (featureLevel < MicrosoftFeatureLevel.Eleven)
        {
            return new BackgroundRenderer3();
        }
        return new BackgroundRendererDirect3D11();
    }

    /// <summary>
    /// Disposing and nulling makes the release idempotent, so the two release helpers can be called
    /// in any order or repeatedly.
    /// </summary>
    void ReleaseTextureResource()
    {
        if (textureView != null)
        {
            textureView.Dispose();
            textureView = null;
        }
    }

    void ReleaseColorResource()
    {
        if (colorView != null)
        {
            colorView.Dispose();
            colorView = null;
        }
    }

    /// <summary>
    /// Returns the cached texture view, rebuilding it only after the source reports a texture
    /// change. It returns null when the source has no TextureData.
    /// </summary>
    protected ShaderResourceView CreateTextureView(
        ElementDrawFragmentContextDirect3D11 context)
    {
        D3DDevice d3d11Device;
        BackgroundSource2 source;
        Background3D s;
        Texture2D texture;

        d3d11Device = context.D3d11Device;
        source = context.BackgroundSource;
        s = source.Background;
        if (source.IsTextureUpdated)
        {
            ReleaseTextureResource();
        }
        if (textureView == null)
        {
            if (source.TextureData != null)
            {
                texture = TextureUtility.CreateTexture(d3d11Device, source.TextureData, 1);
                // The texture wrapper is disposed whether or not view creation throws; only the
                // view is kept in the cache.
                try
                {
                    textureView = d3d11Device.CreateShaderResourceView(texture);
                }
                finally
                {
                    if (texture != null)
                    {
                        texture.Dispose();
                    }
                }
            }
        }

        return textureView;
    }

    /// <summary>
    /// The color view is rebuilt only when IsColorUpdated is set, so it stays null until the first
    /// color update. A successful rebuild also drops the cached texture view, which forces
    /// CreateTextureView to recreate it on its next call.
    /// </summary>
    protected ShaderResourceView GetEffectView(
        ElementDrawFragmentContextDirect3D11 context)
    {
        BackgroundSource2 source;
        BackgroundDrawer drawer;

        source = context.BackgroundSource;
        if (source.IsColorUpdated)
        {
            ReleaseColorResource();
            drawer = BackgroundDrawer.Create(context.FeatureLevel);
            colorView = drawer.CreateEffectView(context);
            if (colorView != null)
            {
                ReleaseTextureResource();
            }
        }

        return colorView;
    }

    /// <summary>
    /// Pure delegation; all drawing work lives in the subclass's DrawBackground.
    /// </summary>
    public void Render(ElementDrawFragmentContextDirect3D11 context)
    {
        DrawBackground(context);
    }

    public virtual void ReleaseResources()
    {
        ReleaseTextureResource();
        ReleaseColorResource();
    }
}

/// <summary>
/// Renders gradient and textured backgrounds through one effect with three passes. All device
/// objects are created lazily by InitializeEffect and dropped by ReleaseResources.
/// </summary>
sealed class EffectBackgroundRenderer : BackgroundDrawer
{
    /// <summary>
    /// Layout of the effect's constant buffer. The six transforms receive the six inherited
    /// world-view-projection matrices in order. Direction is written only by the textured path.
    /// </summary>
    struct BackgroundConstants
    {
        public Matrix Transform0;
        public Matrix Transform1;
        public Matrix Transform2;
        public Matrix Transform3;
        public Matrix Transform4;
        public Matrix Transform5;
        public Direct3DColor Color0;
        public Direct3DColor Color1;
        public Direct3DVector3 Direction;
        /// <summary>
        /// Never written; it only fills out the layout after Direction.
        /// </summary>
        float Padding;
    }

    ConstantBuffer<BackgroundConstants> globalCBuffer;
    SamplerState sampler;
    SamplerState colorSampler;
    Effect effect;
    EffectPass pass0;
    EffectPass pass1;
    EffectPass pass2;
    EffectShaderResourceVariable mapVariable;
    EffectSamplerVariable mapSVariable;

    /// <summary>
    /// Creates the effect objects once. Later calls return immediately until ReleaseResources nulls
    /// effect, and the next draw then rebuilds everything.
    /// </summary>
    void InitializeEffect(ElementDrawFragmentContextDirect3D11 context)
    {
        D3DDevice devcie;
        Type t = this.GetType();
        SamplerDescription sdesc;
        SamplerDescription csdesc;
        EffectConstantBuffer tcb;

        if (effect != null)
        {
            return;
        }
        devcie = context.D3d11Device;
        globalCBuffer =
            new ConstantBuffer<BackgroundConstants>(devcie, true);

        // The two samplers differ only in AddressU: Wrap for normal tiling and Mirror for mirrored
        // radial tiling. Both clamp V and W and allow the full mip range.
        sdesc = new SamplerDescription();
        csdesc = new SamplerDescription();
        sdesc.Filter = Filter.MinMagMipLinear;
        csdesc.Filter = Filter.MinMagMipLinear;
        sdesc.AddressU = TextureAddressMode.Wrap;
        csdesc.AddressU = TextureAddressMode.Mirror;
        sdesc.AddressV = TextureAddressMode.Clamp;
        csdesc.AddressV = TextureAddressMode.Clamp;
        sdesc.AddressW = TextureAddressMode.Clamp;
        csdesc.AddressW = TextureAddressMode.Clamp;
        sdesc.MinimumLevelOfDetail = float.MinValue;
        csdesc.MinimumLevelOfDetail = float.MinValue;
        sdesc.MaximumLevelOfDetail = float.MaxValue;
        csdesc.MaximumLevelOfDetail = float.MaxValue;
        sampler = devcie.CreateSamplerState(sdesc);
        colorSampler = devcie.CreateSamplerState(csdesc);

        effect =
            ShaderUtility.CreateEffect(
            devcie,
            t,
            ModelViewControlDirect3D11.b("VleV", 9),
            EffectFlags.None);
        // The first technique must provide at least three passes: pass0 for gradients, pass1 for
        // radial textures and pass2 for tunnel textures.
        pass0 = effect.Techniques[0].Passes[0];
        pass1 = effect.Techniques[0].Passes[1];
        pass2 = effect.Techniques[0].Passes[2];
        tcb = effect.ConstantBuffers[ModelViewControlDirect3D11.b("aZtg", 9)];
        // Redirects the effect's named constant buffer to globalCBuffer, so SetData on that buffer
        // feeds the shaders directly.
        tcb.ConstantBuffer = globalCBuffer.Buffer;
        mapVariable = effect.Variables[ModelViewControlDirect3D11.b("JaWrYLO", 9)].AsShaderResource;
        mapSVariable = effect.Variables[ModelViewControlDirect3D11.b("OaVlWA", 9)].AsSampler;

        effect.Optimize();
    }

    /// <summary>
    /// Nulling effect re-arms InitializeEffect. The base release runs last, after this class's
    /// objects are gone.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (effect != null)
        {
            effect.Dispose();
            effect = null;
        }
        if (sampler != null)
        {
            sampler.Dispose();
            sampler = null;
        }
        if (colorSampler != null)
        {
            colorSampler.Dispose();
            colorSampler = null;
        }
        if (globalCBuffer != null)
        {
            globalCBuffer.Dispose();
            globalCBuffer = null;
        }
        base.ReleaseResources();
    }

    /// <summary>
    /// Draws a two-color gradient. The map variable is not set here and Direction keeps its zero
    /// default from the new struct.
    /// </summary>
    void DrawColor(
        ElementDrawFragmentContextDirect3D11 context,
        Matrix[] matrices, EffectPass epass)
    {
        DeviceContext d3d11Context;
        BackgroundSource2 source;
        Background3D s;
        PrimitiveTopology t;
        BackgroundConstants cb;

        d3d11Context = context.D3d11Context;
        source = context.BackgroundSource;
        s = source.Background;
        // Tunnel shapes draw single-control-point patches, which need tessellation stages in the
        // pass; every other shape draws points.
        switch (s.ShapeType)
        {
            case Background3DShapeType.Tunnel:
                t = PrimitiveTopology.PatchList1ControlPoint;
                break;
            default:
                t = PrimitiveTopology.PointList;
                break;
        }
        // With no input layout the six vertices carry no buffer data, so the pass's shaders alone
        // produce the geometry.
        d3d11Context.IA.InputLayout = null;
        d3d11Context.IA.PrimitiveTopology = t;
        // Apply binds the pass state first. SetData then fills the buffer contents before Draw
        // reads them.
        epass.Apply(0, d3d11Context);
        cb = new BackgroundConstants();
        cb.Transform0 = matrices[0];
        cb.Transform1 = matrices[1];
        cb.Transform2 = matrices[2];
        cb.Transform3 = matrices[3];
        cb.Transform4 = matrices[4];
        cb.Transform5 = matrices[5];
        cb.Color0 = ColorConverter.ToDirect3D(s.Color0);
        cb.Color1 = ColorConverter.ToDirect3D(s.Color1);
        globalCBuffer.SetData(d3d11Context, cb);
        d3d11Context.Draw(6, 0);
    }

    /// <summary>
    /// Draws the texture background. It skips drawing entirely when no texture view is available,
    /// leaving the render target bound but untouched.
    /// </summary>
    void DrawTextured(
        ElementDrawFragmentContextDirect3D11 context,
        Matrix[] matrices, EffectPass epass)
    {
        PrimitiveTopology t;
        double s_phi;
        double div_factor;
        double repeat;
        int div_count;
        DeviceContext d3d11Context;
        BackgroundSource2 source;
        Background3D s;
        ShaderResourceView view;
        SamplerState state;
        BackgroundConstants cb;
        GeometryVector3 fogging;

        d3d11Context = context.D3d11Context;
        source = context.BackgroundSource;
        s = source.Background;
        view = GetTextureView(context);
        if (view == null)
        {
            return;
        }
        switch (s.ShapeType)
        {
            case Background3DShapeType.Tunnel:
                t = PrimitiveTopology.PatchList1ControlPoint;
                break;
            default:
                t = PrimitiveTopology.PointList;
                break;
        }
        // Mirror tiling swaps in the Mirror-addressed sampler, but only for radial shapes; tunnels
        // always use the Wrap sampler with repeat 1.
        state = sampler;
        repeat = 1d;
        if (s.ShapeType == Background3DShapeType.Radial)
        {
            if (s.TileType == Background3DTileType.Mirror)
            {
                state = colorSampler;
            }
            switch (s.TileType)
            {
                case Background3DTileType.Tile:
                case Background3DTileType.Mirror:
                    // This gives repeat = ceil(Pi·PlaneScale/div_count)·div_count. With π and
                    // PlaneScale 2, Tile gives ceil(6.28)=7, and Mirror gives ceil(3.14)·2=8.
                    // Mirror always yields an even count, so the mirrored halves pair up.
                    // PlaneScale 0 makes div_factor infinite and repeat 0.
                    s_phi = 2d * AngleType.Pi / 2d;
                    div_factor = 1d / source.PlaneScale;
                    if (s.TileType == Background3DTileType.Mirror)
                    {
                        div_count = 2;
                    }
                    else
                    {
                        div_count = 1;
                    }
                    repeat = System.Math.Ceiling(s_phi / (div_factor * div_count)) * div_count;
                    break;
            }
        }
        d3d11Context.IA.InputLayout = null;
        d3d11Context.IA.PrimitiveTopology = t;
        // The texture and sampler are set on effect variables before Apply, so the pass picks them
        // up when it binds.
        mapVariable.Resource = view;
        mapSVariable.SetSampler(0, state);
        epass.Apply(0, d3d11Context);
        cb = new BackgroundConstants();
        // PlaneScale, the computed repeat count and the background's direction travel to the
        // shader packed together in the Direction field.
        fogging = new GeometryVector3(source.PlaneScale, repeat, s.Direction);
        cb.Transform0 = matrices[0];
        cb.Transform1 = matrices[1];
        cb.Transform2 = matrices[2];
        cb.Transform3 = matrices[3];
        cb.Transform4 = matrices[4];
        cb.Transform5 = matrices[5];
        cb.Color0 = ColorConverter.ToDirect3D(s.Color0);
        cb.Color1 = ColorConverter.ToDirect3D(s.Color1);
        cb.Direction = GeometryConverter.ToDirect3D(fogging);
        globalCBuffer.SetData(d3d11Context, cb);
        d3d11Context.Draw(6, 0);
    }

    /// <summary>
    /// Binds the render target, then dispatches on type and shape. Gradient backgrounds with radial
    /// or tunnel shapes use pass0, and texture backgrounds use pass1 for radial and pass2 for
    /// tunnel. Any other combination draws nothing.
    /// </summary>
    protected override void DrawBackground(ElementDrawFragmentContextDirect3D11 context)
    {
        Matrix[] matrices;
        DeviceContext d3d11Context;
        BackgroundSource2 source;
        Background3D s;
        RenderTargetView view;
        Background3DType t;
        Background3DShapeType vt;
        Background3DShapeType ht;

        d3d11Context = context.D3d11Context;
        source = context.BackgroundSource;
        s = source.Background;
        view = CreateRenderTargetView(context);
        // The local view wrapper is disposed right after it is bound to the output merger.
        using (view)
        {
            d3d11Context.OM.RenderTargets =
                new OutputMergerRenderTargets(new RenderTargetView[] { view });
        }
        matrices = GetWorldViewProjectionMatrices();
        // Runs on every draw but builds the effect only once.
        InitializeEffect(context);
        t = s.Type;
        switch (t)
        {
            case Background3DType.Gradient:
                ht = s.ShapeType;
                switch (ht)
                {
                    case Background3DShapeType.Radial:
                    case Background3DShapeType.Tunnel:
                        this.DrawColor(context, matrices, this.pass0);
                        break;
                }
                break;
            case Background3DType.Texture:
                vt = s.ShapeType;
                switch (vt)
                {
                    case Background3DShapeType.Radial:
                        this.DrawTextured(context, matrices, this.pass1);
                        break;
                    case Background3DShapeType.Tunnel:
                        this.DrawTextured(context, matrices, this.pass2);
                        break;
                }
                break;
        }
    }
}
