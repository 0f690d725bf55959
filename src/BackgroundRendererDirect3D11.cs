/*
 * Draws a scene background with Direct3D 11 by choosing one of seven passes of a single effect and
 * issuing a one-vertex draw with no vertex buffer. DrawBackground first builds the effect,
 * samplers and a per-model constant buffer on first use. It then tries the normal-texture pass,
 * and only if no effect view is available does it pick a solid, gradient or texture method from
 * the background's type and shape. Each draw method sets the topology, binds any texture and
 * sampler, applies its pass, then fills the BackgroundConstants buffer before Draw.
 * ReleaseResources disposes what initialization created, so the next draw rebuilds it.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Vector4 = CyteNo.TrendX.Math.Geometry.Vector4;

internal sealed class BackgroundRendererDirect3D11 : BackgroundRenderer2
{
//BackgroundEffect
    ConstantBuffer<BackgroundConstants> backgroundConstantBuffer = null;
    /// <summary>
    /// Both samplers repeat only along U (wrap or mirror) and clamp V and W; the mirror one is
    /// chosen only for radial textures with mirror tiling.
    /// </summary>
    SamplerState backgroundWrapSamplerState = null;
    SamplerState backgroundMirrorSamplerState = null;
    Effect backgroundEffect = null;
    /// <summary>
    /// The seven pass fields are taken by index from the effect's first technique, so their order
    /// must match the pass order in the shader.
    /// </summary>
    EffectPass backgroundSolidColorPass = null;
    EffectPass backgroundGradientColorPass = null;
    EffectPass backgroundShapedGradientColorPass = null;
    EffectPass backgroundLinearTexturePass = null;
    EffectPass backgroundRadialTexturePass = null;
    EffectPass backgroundTunnelTexturePass = null;
    EffectPass backgroundNormalTexturePass = null;
    /// <summary>
    /// Effect variables are resolved once during initialization and are written before a pass is
    /// applied.
    /// </summary>
    EffectShaderResourceVariable backgroundParallaxTexture = null;
    EffectShaderResourceVariable backgroundTexture = null;
    EffectSamplerVariable backgroundSampler = null;


    /// <summary>
    /// Creates the GPU objects on first use and returns at once on later calls. The non-null effect
    /// acts as the flag, and ReleaseResources clears it so a later draw rebuilds everything.
    /// </summary>
    void BackgroundInitialize(ElementDrawFragmentContextDirect3D11 ctx)
    {
        if (this.backgroundEffect != null)
        { return; }

        var device = ctx.D3d11Device;
        this.backgroundConstantBuffer = new ConstantBuffer<BackgroundConstants>(device, true);

        var wrapSampler = new SamplerDescription();
        var mirrorSampler = new SamplerDescription();
        // Linear minification and magnification with point mip selection; the level-of-detail
        // range set below is left fully open, so no mip level is clamped away.
        wrapSampler.Filter = Filter.MinimumMagnificationLinearMipPoint;
        mirrorSampler.Filter = Filter.MinimumMagnificationLinearMipPoint;
        wrapSampler.AddressU = TextureAddressMode.Wrap;
        mirrorSampler.AddressU = TextureAddressMode.Mirror;
        wrapSampler.AddressV = TextureAddressMode.Clamp;
        mirrorSampler.AddressV = TextureAddressMode.Clamp;
        wrapSampler.AddressW = TextureAddressMode.Clamp;
        mirrorSampler.AddressW = TextureAddressMode.Clamp;
        wrapSampler.MinimumLevelOfDetail = float.MinValue;
        mirrorSampler.MinimumLevelOfDetail = float.MinValue;
        wrapSampler.MaximumLevelOfDetail = float.MaxValue;
        mirrorSampler.MaximumLevelOfDetail = float.MaxValue;

        this.backgroundWrapSamplerState = device.CreateSamplerState(wrapSampler);
        this.backgroundMirrorSamplerState = device.CreateSamplerState(mirrorSampler);

        var type = this.GetType();
        var resourceName = "";
        this.backgroundEffect = ShaderUtility.CreateEffect(device, type, resourceName, EffectFlags.None);

        this.backgroundSolidColorPass = this.backgroundEffect.Techniques[0].Passes[0];
        this.backgroundGradientColorPass = this.backgroundEffect.Techniques[0].Passes[1];
        this.backgroundShapedGradientColorPass = this.backgroundEffect.Techniques[0].Passes[2];
        this.backgroundLinearTexturePass = this.backgroundEffect.Techniques[0].Passes[3];
        this.backgroundRadialTexturePass = this.backgroundEffect.Techniques[0].Passes[4];
        this.backgroundTunnelTexturePass = this.backgroundEffect.Techniques[0].Passes[5];
        this.backgroundNormalTexturePass = this.backgroundEffect.Techniques[0].Passes[6];

        var commonConstantBuffer = this.backgroundEffect.ConstantBuffers["Common"];
        var constants = this.backgroundEffect.ConstantBuffers["cbPerModel"];
        
        // Common points at the context's shared buffer, while cbPerModel points at this renderer's
        // own buffer, so SetData in the draw methods changes what the shader reads.
        commonConstantBuffer.ConstantBuffer = ctx.CommonConstantBuffer;
        constants.ConstantBuffer = this.backgroundConstantBuffer.Buffer;

        this.backgroundTexture = this.backgroundEffect.Variables[""].AsShaderResource;
        this.backgroundParallaxTexture = this.backgroundEffect.Variables[""].AsShaderResource;
        this.backgroundSampler = this.backgroundEffect.Variables[""].AsSampler;
        
        this.backgroundEffect.Optimize();
    }


    /// <summary>
    /// Disposes each object that initialization created and nulls it, so a repeat call does nothing
    /// and the next DrawBackground re-runs initialization; the base class releases its own
    /// resources last.
    /// </summary>
    public override void ReleaseResources()
    {
        if (this.backgroundEffect != null)
        {
            this.backgroundEffect.Dispose();
            this.backgroundEffect = null;
        }

        if (this.backgroundWrapSamplerState != null)
        {
            this.backgroundWrapSamplerState.Dispose();
            this.backgroundWrapSamplerState = null;
        }

        if (this.backgroundMirrorSamplerState != null)
        {
            this.backgroundMirrorSamplerState.Dispose();
            this.backgroundMirrorSamplerState = null;
        }

        if (this.backgroundConstantBuffer != null)
        {
            this.backgroundConstantBuffer.Dispose();
            this.backgroundConstantBuffer = null;
        }

        base.ReleaseResources();
    }


    /// <summary>
    /// Fills only TopColor; every other constant stays zero from the default struct.
    /// </summary>
    void BackgroundSolid(ElementDrawFragmentContextDirect3D11 ctx, EffectPass pass)
    {
        var device = ctx.D3d11Context;
        var bgOwningSourceRef = ctx.BackgroundSource;
        var background = bgOwningSourceRef.Background;

        // With no input layout and a single point, the shader builds the covering geometry itself
        // from vertex ID 0, so no vertex buffer is needed.
        device.IA.InputLayout = null;
        device.IA.PrimitiveTopology = PrimitiveTopology.PointList; // SV_VertexID = 0
        pass.Apply(0, device);

        var constants = new BackgroundConstants();
        constants.TopColor = ColorConverter.ToDirect3D(background.Color0);
        this.backgroundConstantBuffer.SetData(device, constants);

        // Constants are written after Apply; the buffer object stays bound, so its updated
        // contents still reach this draw.
        device.Draw(1, 0);
    }


    void BackgroundGradient(ElementDrawFragmentContextDirect3D11 ctx, EffectPass pass)
    {
        var device = ctx.D3d11Context;
        var bgOwningSourceRef = ctx.BackgroundSource;
        var background = bgOwningSourceRef.Background;

        // Tunnel shapes are drawn as a one-control-point patch, which sends the point through the
        // pass's tessellation stages; other shapes use a plain point.
        var topology =
            background.ShapeType == Background3DShapeType.Tunnel
            ? PrimitiveTopology.PatchList1ControlPoint
            : PrimitiveTopology.PointList; // SV_VertexID = 0

        device.IA.InputLayout = null;
        device.IA.PrimitiveTopology = topology;
        pass.Apply(0, device);

        var constants = new BackgroundConstants();
        // X is zero for gradients and Y carries the plane angle; the plane vector packs the normal
        // in XYZ and the depth in W.
        var mapping = new Vector4(0, bgOwningSourceRef.PlaneAngle, 0, 0);
        var plane =
            new Vector4(bgOwningSourceRef.PlaneNormal.X, bgOwningSourceRef.PlaneNormal.Y, bgOwningSourceRef.PlaneNormal.Z, bgOwningSourceRef.PlaneDepth);

        constants.TopColor = ColorConverter.ToDirect3D(background.Color0);
        constants.BottomColor = ColorConverter.ToDirect3D(background.Color1);
        constants.ShapeParameters = GeometryConverter.ToDirect3D(mapping);
        constants.DirectionVector = GeometryConverter.ToDirect3D(plane);
        this.backgroundConstantBuffer.SetData(device, constants);

        device.Draw(1, 0);
    }


    /// <summary>
    /// Draws nothing when CreateTextureView yields no view. Otherwise it picks the sampler and
    /// repeat counts from the shape and tile type, binds texture and sampler, applies the pass and
    /// fills all mapping constants.
    /// </summary>
    void BackgroundTexture(ElementDrawFragmentContextDirect3D11 ctx, EffectPass pass)
    {
        var device = ctx.D3d11Context;
        var bgOwningSourceRef = ctx.BackgroundSource;
        var background = bgOwningSourceRef.Background;
        var bitmap = this.CreateTextureView(ctx);

        if (bitmap == null)
        { return; }

        var topology =
            background.ShapeType == Background3DShapeType.Tunnel
            ? PrimitiveTopology.PatchList1ControlPoint
            : PrimitiveTopology.PointList; // SV_VertexID = 0

        var sampler = this.backgroundWrapSamplerState;
        // Defaults are one repeat across and no Y value; radial and tunnel shapes overwrite these
        // below.
        var repeatX = 1d;
        var repeatY = 0d;

        if (background.ShapeType == Background3DShapeType.Radial)
        {
            if (background.TileType == Background3DTileType.Mirror)
            { sampler = this.backgroundMirrorSamplerState; }

            switch (background.TileType)
            {
                case Background3DTileType.Tile:
                case Background3DTileType.Mirror:
                    // angle1 evaluates to Pi. The repeat count is rounded up to a whole multiple
                    // of count, so a mirrored texture always ends on a full mirror pair. Example:
                    // PlaneScale 2 gives scale 0.5; tiling gives ceil(3.14/0.5) = 7 repeats, and
                    // mirroring gives ceil(3.14/1) * 2 = 8.
                    double angle1 = 2 * AngleType.Pi / 2;
                    double scale = 1 / bgOwningSourceRef.PlaneScale;
                    int count = background.TileType == Background3DTileType.Mirror ? 2 : 1;
                    repeatX = System.Math.Ceiling(angle1 / (scale * count)) * count;
                    break;
            }
        }

        switch (background.ShapeType)
        {
            case Background3DShapeType.Radial:
            case Background3DShapeType.Tunnel:
                // For radial and tunnel shapes, the background's Direction goes into the W slot of
                // ShapeParameters.
                repeatY = background.Direction;
                break;
        }

        device.IA.InputLayout = null;
        device.IA.PrimitiveTopology = topology; // SV_VertexID = 0
        // The texture and sampler are set before Apply because applying the pass is what binds the
        // current variable values to the pipeline.
        this.backgroundTexture.Resource = bitmap;
        this.backgroundSampler.SetSampler(0, sampler);
        pass.Apply(0, device);

        var constants = new BackgroundConstants();
        // ShapeParameters holds the plane scale, the plane angle and the two repeat values
        // computed above.
        var mapping = new Vector4(bgOwningSourceRef.PlaneScale, bgOwningSourceRef.PlaneAngle, repeatX, repeatY);
        var plane =
            new Vector4(bgOwningSourceRef.PlaneNormal.X, bgOwningSourceRef.PlaneNormal.Y, bgOwningSourceRef.PlaneNormal.Z, bgOwningSourceRef.PlaneDepth);

        constants.TopColor = ColorConverter.ToDirect3D(background.Color0);
        constants.BottomColor = ColorConverter.ToDirect3D(background.Color1);
        constants.ShapeParameters = GeometryConverter.ToDirect3D(mapping);
        constants.DirectionVector = GeometryConverter.ToDirect3D(plane);
        this.backgroundConstantBuffer.SetData(device, constants);

        device.Draw(1, 0);
    }


    /// <summary>
    /// Returns false without touching the pipeline when GetEffectView gives no view. Otherwise it
    /// draws the normal-texture pass and returns true, which makes DrawBackground skip the
    /// type-based drawing.
    /// </summary>
    bool BackgroundNormal(ElementDrawFragmentContextDirect3D11 ctx)
    {
        var bitmap = this.GetEffectView(ctx);

        if (bitmap == null)
        { return false; }

        var device = ctx.D3d11Context;
        var bgOwningSourceRef = ctx.BackgroundSource;

        device.IA.InputLayout = null;
        device.IA.PrimitiveTopology = PrimitiveTopology.PointList; // SV_VertexID = 0
        this.backgroundParallaxTexture.Resource = bitmap;
        this.backgroundNormalTexturePass.Apply(0, device);

        var constants = new BackgroundConstants();
        // Only TileScale is set, from the source's normal content mapping; colours and shape data
        // stay zero.
        constants.TileScale = GeometryConverter.ToDirect3D(bgOwningSourceRef.NormalContentMapping);
        this.backgroundConstantBuffer.SetData(device, constants);

        device.Draw(1, 0);

        return true;
    }


    /// <summary>
    /// Initialization runs first on every call and does nothing after the first.
    /// </summary>
    protected override void DrawBackground(ElementDrawFragmentContextDirect3D11 ctx)
    {
        this.BackgroundInitialize(ctx);

        if (this.BackgroundNormal(ctx))
        { return; }

        var ownerRef = ctx.BackgroundSource;
        var background = ownerRef.Background;

        // Combinations not listed, such as a gradient or texture with another shape type, or any
        // other background type, draw nothing.
        switch (background.Type)
        {
            case Background3DType.Solid:
                this.BackgroundSolid(ctx, this.backgroundSolidColorPass);
                break;
            case Background3DType.Gradient:
                switch (background.ShapeType)
                {
                    case Background3DShapeType.Linear:
                        this.BackgroundGradient(ctx, this.backgroundGradientColorPass);
                        break;
                    case Background3DShapeType.Radial:
                    case Background3DShapeType.Tunnel:
                        this.BackgroundGradient(ctx, this.backgroundShapedGradientColorPass);
                        break;
                }
                break;
            case Background3DType.Texture:
                switch (background.ShapeType)
                {
                    case Background3DShapeType.Linear:
                        this.BackgroundTexture(ctx, this.backgroundLinearTexturePass);
                        break;
                    case Background3DShapeType.Radial:
                        this.BackgroundTexture(ctx, backgroundRadialTexturePass);
                        break;
                    case Background3DShapeType.Tunnel:
                        this.BackgroundTexture(ctx, backgroundTunnelTexturePass);
                        break;
                }
                break;
        }
    }


    /// <summary>
    /// Written into the cbPerModel buffer, so its field order and sizes must match that buffer's
    /// declaration in the shader.
    /// </summary>
    struct BackgroundConstants
    {
        public CyteNo.TrendX.Graphics.Direct3D.Color TopColor;
        public CyteNo.TrendX.Graphics.Direct3D.Color BottomColor;
        public CyteNo.TrendX.Graphics.Direct3D.Vector4 ShapeParameters;
        public CyteNo.TrendX.Graphics.Direct3D.Vector2 TileScale;
        /// <summary>
        /// The two padding floats complete the 16-byte register begun by the two-float TileScale,
        /// so DirectionVector starts on a new register as HLSL constant buffer packing expects.
        /// </summary>
        float padding0;
        float padding1;
        public CyteNo.TrendX.Graphics.Direct3D.Vector4 DirectionVector;
    }
}
