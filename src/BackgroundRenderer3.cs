/*
 * Draws a 3D view's background with one Direct3D 11 effect, choosing a pass and a geometry from
 * the background's type and shape. DrawBackground first tries an effect texture supplied by the
 * base class; otherwise it dispatches on solid, gradient or texture, and each branch calls a
 * Prepare method and then a Draw method. The Prepare methods record the current geometry in
 * lastRenderState, so the grid vertex and index buffers are rebuilt only when that state changes.
 * They also build the effect, samplers, constant buffer and input layout once, through
 * CreateResources. The Draw methods bind either the grid buffers or the render context's shared
 * unit buffer, fill ShaderConstants, upload them and issue the draw. ReleaseResources disposes
 * everything and resets the state, so the next frame rebuilds it.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using AngleType = CyteNo.TrendX.Math.Geometry.AngleType;
using Color = CyteNo.TrendX.Graphics.Direct3D.Color;
using Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using GeometryVector4 = CyteNo.TrendX.Math.Geometry.Vector4;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Vector4 = CyteNo.TrendX.Graphics.Direct3D.Vector4;

internal sealed class BackgroundRenderer3 : BackgroundRenderer2
{
    /// <summary>
    /// Geometry set up by the last Prepare call that changed state; None means nothing is built,
    /// which forces the next Prepare call to rebuild.
    /// </summary>
    private RenderState lastRenderState;
    /// <summary>
    /// Count passed to Draw for the shared unit buffer (4 vertices) or to DrawIndexed for the grid
    /// (93 indices), depending on whether indicesBuffer is set.
    /// </summary>
    private uint indexCount;
    /// <summary>
    /// Grid vertices and strip indices built by RenderCalcIndex; both are null for the solid and
    /// textured states, and the Draw methods then fall back to the render context's shared unit
    /// buffer and a non-indexed draw.
    /// </summary>
    private VertexBuffer<Vector2> unitVertexBuffer2;
    private IndexBuffer<ushort> indicesBuffer;
    private ConstantBuffer<ShaderConstants> constantBuffer;
    private SamplerState tileTypeWrapSampler;
    private SamplerState tileTypeMirrorSampler;
    private Effect effect;
    /// <summary>
    /// Passes 0 to 6 of the effect's first technique, assigned in this order by CreateResources and
    /// picked by DrawBackground and DrawEffect.
    /// </summary>
    private EffectPass value_shape2d_tile0_image2d;
    private EffectPass value_shape2d_tile1_image2d;
    private EffectPass value_shape2d_tile2_image2d;
    private EffectPass value_shape2d_tile3_image2d;
    private EffectPass value_shape2d_tile0_image3d;
    private EffectPass value_shape2d_tile1_image3d;
    private EffectPass value_shape2d_tile2_image3d;
    private EffectShaderResourceVariable image2dSource;
    private EffectShaderResourceVariable image3dSource;
    private EffectSamplerVariable tileTypeSampler;
    private InputLayout inputLayout;

    public BackgroundRenderer3()
    {
    }

    /// <summary>
    /// Builds a 16 by 4 grid of unit-square vertices and a triangle-strip index list over it,
    /// stores both in the fields and returns the index count. It overwrites the fields without
    /// disposing them, so SetRenderState must release the previous buffers first.
    /// </summary>
    private uint RenderCalcIndex(ElementDrawFragmentContextDirect3D11 fragmentContext, bool mirror)
    {
        D3DDevice d3d11Device = fragmentContext.D3d11Device;
        int resolution_x = 15;
        int resolution_y = 3;

        int columns = resolution_x + 1;
        int rows = resolution_y + 1;
        int vertex_max = columns * rows;
        Vector2[] vertices = new Vector2[vertex_max];
        for (int i = 0; i < rows; i++)
        {
            for (int index = 0; index < columns; index++)
            {
                int vertexIndex = columns * i + index;
                // x runs from 1 at column 0 down to 0 at column 15; y runs from 0 to 1 in steps of
                // 1/3 across rows 0 to 3.
                float x = (float)(resolution_x - index) / (float)resolution_x;
                float y = (float)i / (float)resolution_y;
                // Without mirror, y snaps to 0 for rows 0 and 1 (y 0 and 1/3) and to 1 for rows 2
                // and 3 (y 2/3 and 1).
                if (!mirror)
                {
                    y = (y < 0.5f) ? 0f : 1f;
                }
                vertices[vertexIndex] = new Vector2(x, y);
            }
        }

        // The first row then collapses to the point (0,0) and the last row to (0,1), so the outer
        // strips fan out from those points.
        if (!mirror)
        {
            for (int motion = 0; motion < columns; motion++)
            {
                vertices[motion] = Vector2.Zero;
                vertices[vertex_max - columns + motion] = Vector2.UnitY;
            }
        }

        this.unitVertexBuffer2 = new VertexBuffer<Vector2>(d3d11Device, vertices);

        int segments = resolution_x + 1;
        int strips = resolution_y;
        // Each strip interleaves one row with the row below it: 16 top vertices plus 15 bottom
        // vertices give 31 indices, and 3 strips give 93. The largest vertex index, 63, fits in a
        // ushort.
        int index_max = (2 * segments - 1) * strips;
        ushort[] indices = new ushort[index_max];
        for (int strip = 0; strip < strips; strip++)
        {
            int stripStart = (2 * segments - 1) * strip;
            int rowStart = columns * strip;
            for (int segment = 0; segment < segments; segment++)
            {
                int index_pointer = stripStart + 2 * segment;
                // Odd strips walk the columns right to left, so each strip starts in the column
                // where the previous strip ended.
                int column = (strip % 2 != 0) ? columns - 1 - segment : segment;
                int vertex = rowStart + column;
                indices[index_pointer] = (ushort)vertex;
                // The last column emits only its top vertex, which keeps each strip at 2 × 16 − 1
                // entries.
                if (segment != segments - 1)
                {
                    indices[index_pointer + 1] = (ushort)(vertex + columns);
                }
            }
        }

        this.indicesBuffer = new IndexBuffer<ushort>(d3d11Device, indices);
        return (uint)index_max;
    }

    /// <summary>
    /// Builds the effect and the device objects tied to it only while effect is null.
    /// ReleaseResources sets it back to null, so one build serves every render state until then.
    /// </summary>
    private void CreateResources(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        int key = 2;
        if (this.effect != null)
        {
            return;
        }

        D3DDevice d3d11Device = fragmentContext.D3d11Device;
        this.constantBuffer = new ConstantBuffer<ShaderConstants>(d3d11Device, true);

        // The two samplers differ only in U addressing, wrap or mirror, which DrawImage chooses
        // between for radial tiling. V and W are clamped, and the level-of-detail range is left
        // unbounded.
        SamplerDescription wrapDescription = new SamplerDescription();
        SamplerDescription mirrorDescription = new SamplerDescription();
        wrapDescription.Filter = Filter.MinMagLinearMipPoint;
        mirrorDescription.Filter = Filter.MinMagLinearMipPoint;
        wrapDescription.AddressU = TextureAddressMode.Wrap;
        mirrorDescription.AddressU = TextureAddressMode.Mirror;
        wrapDescription.AddressV = TextureAddressMode.Clamp;
        mirrorDescription.AddressV = TextureAddressMode.Clamp;
        wrapDescription.AddressW = TextureAddressMode.Clamp;
        mirrorDescription.AddressW = TextureAddressMode.Clamp;
        wrapDescription.MinimumLevelOfDetail = float.MinValue;
        mirrorDescription.MinimumLevelOfDetail = float.MinValue;
        wrapDescription.MaximumLevelOfDetail = float.MaxValue;
        mirrorDescription.MaximumLevelOfDetail = float.MaxValue;
        this.tileTypeWrapSampler = d3d11Device.CreateSamplerState(wrapDescription);
        this.tileTypeMirrorSampler = d3d11Device.CreateSamplerState(mirrorDescription);

        Type type = GetType();
        string effectName = ModelViewControlDirect3D11.GetString("", key);
        this.effect = ShaderUtility.CreateEffect(d3d11Device, type, effectName, EffectFlags.None);
        // This pass order fixes what each pass field means; DrawBackground and DrawEffect rely on
        // it.
        this.value_shape2d_tile0_image2d = this.effect.Techniques[0u].Passes[0u];
        this.value_shape2d_tile1_image2d = this.effect.Techniques[0u].Passes[1u];
        this.value_shape2d_tile2_image2d = this.effect.Techniques[0u].Passes[2u];
        this.value_shape2d_tile3_image2d = this.effect.Techniques[0u].Passes[3u];
        this.value_shape2d_tile0_image3d = this.effect.Techniques[0u].Passes[4u];
        this.value_shape2d_tile1_image3d = this.effect.Techniques[0u].Passes[5u];
        this.value_shape2d_tile2_image3d = this.effect.Techniques[0u].Passes[6u];

        EffectConstantBuffer commonBuffer = this.effect.ConstantBuffers[ModelViewControlDirect3D11.GetString("", key)];
        EffectConstantBuffer localBuffer = this.effect.ConstantBuffers[ModelViewControlDirect3D11.GetString("", key)];
        // One effect constant buffer is bound to the context's shared buffer and the other to this
        // renderer's ShaderConstants buffer, which each Draw method fills with SetData before its
        // draw call.
        commonBuffer.ConstantBuffer = fragmentContext.CommonConstantBuffer;
        localBuffer.ConstantBuffer = this.constantBuffer.Buffer;

        this.image2dSource = this.effect.Variables[ModelViewControlDirect3D11.GetString("", key)].AsShaderResource;
        this.image3dSource = this.effect.Variables[ModelViewControlDirect3D11.GetString("", key)].AsShaderResource;
        this.tileTypeSampler = this.effect.Variables[ModelViewControlDirect3D11.GetString("", key)].AsSampler;
        this.effect.Optimize();

        // A single two-float element matches the Vector2 vertices of both the grid buffer and the
        // shared unit buffer. The layout is checked against pass 0's input signature and bound for
        // every draw.
        InputElementDescription[] elements = new InputElementDescription[1];
        elements[0] = new InputElementDescription
        {
            SemanticName = ModelViewControlDirect3D11.GetString("", key),
            Format = Format.R32G32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };
        PassDescription passDescription = this.value_shape2d_tile0_image2d.Description;
        this.inputLayout = d3d11Device.CreateInputLayout(elements, passDescription.IAInputSignature, passDescription.IAInputSignatureSize);
    }

    /// <summary>
    /// Returns false when the state is unchanged, so callers skip rebuilding. On a change it drops
    /// the grid buffers, leaving the caller to create new ones if its state needs them.
    /// </summary>
    private bool SetRenderState(RenderState state)
    {
        if (this.lastRenderState == state)
        {
            return false;
        }
        this.lastRenderState = state;
        ReleaseBuffers();
        return true;
    }

    private void PrepareSolid(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        if (!SetRenderState(RenderState.Solid))
        {
            return;
        }
        // The solid and textured states draw the shared unit buffer without indices, so indexCount
        // is 4 vertices and no grid is built.
        this.indexCount = 4u;
        // Called on every state change, but CreateResources builds only once.
        CreateResources(fragmentContext);
    }

    private void PrepareGrid(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        if (!SetRenderState(RenderState.Grid))
        {
            return;
        }
        // The flat grid passes mirror false, giving collapsed outer rows; PrepareCurvedGrid passes
        // true, giving evenly spaced rows. Both produce 93 indices.
        this.indexCount = RenderCalcIndex(fragmentContext, false);
        CreateResources(fragmentContext);
    }

    private void PrepareCurvedGrid(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        if (!SetRenderState(RenderState.CurvedGrid))
        {
            return;
        }
        this.indexCount = RenderCalcIndex(fragmentContext, true);
        CreateResources(fragmentContext);
    }

    private void PrepareTextured(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        if (!SetRenderState(RenderState.Textured))
        {
            return;
        }
        this.indexCount = 4u;
        CreateResources(fragmentContext);
    }

    /// <summary>
    /// Disposes only the per-state geometry; the effect and samplers survive state changes.
    /// </summary>
    private void ReleaseBuffers()
    {
        if (this.unitVertexBuffer2 != null)
        {
            this.unitVertexBuffer2.Dispose();
            this.unitVertexBuffer2 = null;
        }
        if (this.indicesBuffer != null)
        {
            this.indicesBuffer.Dispose();
            this.indicesBuffer = null;
        }
    }

    /// <summary>
    /// Resetting lastRenderState to None lets the next Prepare call pass SetRenderState and reach
    /// CreateResources. Without the reset, that call would return early while effect is null.
    /// </summary>
    public override void ReleaseResources()
    {
        if (this.inputLayout != null)
        {
            this.inputLayout.Dispose();
            this.inputLayout = null;
        }
        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }
        if (this.tileTypeWrapSampler != null)
        {
            this.tileTypeWrapSampler.Dispose();
            this.tileTypeWrapSampler = null;
        }
        if (this.tileTypeMirrorSampler != null)
        {
            this.tileTypeMirrorSampler.Dispose();
            this.tileTypeMirrorSampler = null;
        }
        if (this.constantBuffer != null)
        {
            this.constantBuffer.Dispose();
            this.constantBuffer = null;
        }
        ReleaseBuffers();
        this.lastRenderState = RenderState.None;
        base.ReleaseResources();
    }

    /// <summary>
    /// Always uses the shared unit buffer and a non-indexed Draw, and sets only Color0 in the
    /// constants.
    /// </summary>
    private void DrawSolid(ElementDrawFragmentContextDirect3D11 fragmentContext, EffectPass pass)
    {
        DeviceContext d3d11Context = fragmentContext.D3d11Context;
        DeviceRenderContext renderContext = fragmentContext.RenderContext;
        BackgroundSource2 source = fragmentContext.BackgroundSource;
        Background3D element = source.Background;

        d3d11Context.IA.SetVertexBuffers(0u, new VertexBuffer[] { renderContext.UnitVertexBuffer2.Buffer });
        d3d11Context.IA.InputLayout = this.inputLayout;
        d3d11Context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
        pass.Apply(0u, d3d11Context);

        ShaderConstants d = new ShaderConstants();
        d.Color0 = ColorConverter.ToDirect3D(element.Color0);
        this.constantBuffer.SetData(d3d11Context, d);
        d3d11Context.Draw(this.indexCount, 0u);
    }

    private void DrawGradient(ElementDrawFragmentContextDirect3D11 fragmentContext, EffectPass pass)
    {
        DeviceContext d3d11Context = fragmentContext.D3d11Context;
        DeviceRenderContext renderContext = fragmentContext.RenderContext;
        BackgroundSource2 source = fragmentContext.BackgroundSource;
        Background3D element = source.Background;

        // Uses the grid buffers when the current state built them, else the shared unit buffer.
        // The same null test below chooses between DrawIndexed and Draw.
        VertexBuffer<Vector2> vertexBuffer = this.unitVertexBuffer2 ?? renderContext.UnitVertexBuffer2;
        d3d11Context.IA.SetVertexBuffers(0u, new VertexBuffer[] { vertexBuffer.Buffer });
        if (this.indicesBuffer != null)
        {
            d3d11Context.IA.IndexBuffer = this.indicesBuffer.Buffer;
        }
        d3d11Context.IA.InputLayout = this.inputLayout;
        d3d11Context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
        pass.Apply(0u, d3d11Context);

        ShaderConstants d = new ShaderConstants();
        // For gradients, Shape carries only PlaneAngle, in its second component. Extents packs the
        // plane normal with PlaneDepth in w.
        GeometryVector4 shape = new GeometryVector4(0d, source.PlaneAngle, 0d, 0d);
        GeometryVector4 extents = new GeometryVector4(source.PlaneNormal.X, source.PlaneNormal.Y, source.PlaneNormal.Z, source.PlaneDepth);
        d.Color0 = ColorConverter.ToDirect3D(element.Color0);
        d.Color1 = ColorConverter.ToDirect3D(element.Color1);
        d.Shape = GeometryConverter.ToDirect3D(shape);
        d.Extents = GeometryConverter.ToDirect3D(extents);
        this.constantBuffer.SetData(d3d11Context, d);

        if (this.indicesBuffer == null)
        {
            d3d11Context.Draw(this.indexCount, 0u);
            return;
        }
        d3d11Context.DrawIndexed(this.indexCount, 0u, 0);
    }

    private void DrawImage(ElementDrawFragmentContextDirect3D11 fragmentContext, EffectPass pass)
    {
        DeviceContext d3d11Context = fragmentContext.D3d11Context;
        DeviceRenderContext renderContext = fragmentContext.RenderContext;
        BackgroundSource2 source = fragmentContext.BackgroundSource;
        Background3D element = source.Background;
        // Returns without drawing when the base class yields no texture view.
        ShaderResourceView textureView = base.CreateTextureView(fragmentContext);
        if (textureView == null)
        {
            return;
        }

        // The wrap sampler is the default; the mirror sampler is chosen only for radial shapes
        // with Mirror tiling.
        SamplerState sampler = this.tileTypeWrapSampler;
        double times = 1d;
        double angle = 0d;
        if (element.ShapeType == Background3DShapeType.Radial)
        {
            if (element.TileType == Background3DTileType.Mirror)
            {
                sampler = this.tileTypeMirrorSampler;
            }
            Background3DTileType tileType = element.TileType;
            if (tileType == Background3DTileType.Tile || tileType == Background3DTileType.Mirror)
            {
                // times counts the tiles of width 1 / PlaneScale that cover a range of
                // AngleType.Pi (2 × Pi / 2), rounded up. For Mirror, each unit is two tiles, so
                // the count is even. If Pi is π and PlaneScale is 2, Tile gives ceil(π / 0.5) = 7
                // and Mirror gives ceil(π / 1) × 2 = 8. Other shapes and tile types keep times at
                // 1.
                double range = 2d * AngleType.Pi / 2d;
                double tileWidth = 1d / source.PlaneScale;
                int tileTypeCoefficient = (element.TileType == Background3DTileType.Mirror) ? 2 : 1;
                times = Math.Ceiling(range / (tileWidth * tileTypeCoefficient)) * tileTypeCoefficient;
            }
        }

        Background3DShapeType shapeType = element.ShapeType;
        if (shapeType == Background3DShapeType.Radial || shapeType == Background3DShapeType.Tunnel)
        {
            // Only radial and tunnel shapes pass Direction to the shader; linear shapes keep 0.
            angle = element.Direction;
        }

        VertexBuffer<Vector2> vertexBuffer = this.unitVertexBuffer2 ?? renderContext.UnitVertexBuffer2;
        d3d11Context.IA.SetVertexBuffers(0u, new VertexBuffer[] { vertexBuffer.Buffer });
        if (this.indicesBuffer != null)
        {
            d3d11Context.IA.IndexBuffer = this.indicesBuffer.Buffer;
        }
        d3d11Context.IA.InputLayout = this.inputLayout;
        d3d11Context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
        // The texture and sampler go onto the effect variables before Apply, so the pass binds
        // them.
        this.image2dSource.Resource = textureView;
        this.tileTypeSampler.SetSampler(0u, sampler);
        pass.Apply(0u, d3d11Context);

        ShaderConstants d = new ShaderConstants();
        // Shape packs the scale, plane angle, tile count and direction into x, y, z and w.
        GeometryVector4 shape = new GeometryVector4(source.PlaneScale, source.PlaneAngle, times, angle);
        GeometryVector4 extents = new GeometryVector4(source.PlaneNormal.X, source.PlaneNormal.Y, source.PlaneNormal.Z, source.PlaneDepth);
        d.Color0 = ColorConverter.ToDirect3D(element.Color0);
        d.Color1 = ColorConverter.ToDirect3D(element.Color1);
        d.Shape = GeometryConverter.ToDirect3D(shape);
        d.Extents = GeometryConverter.ToDirect3D(extents);
        this.constantBuffer.SetData(d3d11Context, d);

        if (this.indicesBuffer == null)
        {
            d3d11Context.Draw(this.indexCount, 0u);
            return;
        }
        d3d11Context.DrawIndexed(this.indexCount, 0u, 0);
    }

    /// <summary>
    /// When the base class supplies an effect view, draws that view through pass 6 over the shared
    /// unit buffer, with NormalContentMapping as the offset, and returns true. Otherwise it returns
    /// false before changing any state, and DrawBackground draws the background settings instead.
    /// </summary>
    private bool DrawEffect(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        ShaderResourceView effectView = base.GetEffectView(fragmentContext);
        if (effectView == null)
        {
            return false;
        }
        // Ensures the effect exists and indexCount is 4 before anything is bound.
        PrepareTextured(fragmentContext);

        DeviceContext d3d11Context = fragmentContext.D3d11Context;
        DeviceRenderContext renderContext = fragmentContext.RenderContext;
        BackgroundSource2 source = fragmentContext.BackgroundSource;
        VertexBuffer<Vector2> vertexBuffer = renderContext.UnitVertexBuffer2;

        d3d11Context.IA.SetVertexBuffers(0u, new VertexBuffer[] { vertexBuffer.Buffer });
        d3d11Context.IA.InputLayout = this.inputLayout;
        d3d11Context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
        this.image3dSource.Resource = effectView;
        this.value_shape2d_tile2_image3d.Apply(0u, d3d11Context);

        ShaderConstants d = new ShaderConstants();
        d.Offset = GeometryConverter.ToDirect3D(source.NormalContentMapping);
        this.constantBuffer.SetData(d3d11Context, d);
        d3d11Context.Draw(this.indexCount, 0u);
        return true;
    }

    protected override void DrawBackground(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        // An effect view takes precedence over the background's own type and shape.
        if (DrawEffect(fragmentContext))
        {
            return;
        }

        BackgroundSource2 source = fragmentContext.BackgroundSource;
        Background3D element = source.Background;
        // Background types or shape types not handled below draw nothing.
        switch (element.Type)
        {
            case Background3DType.Solid:
                PrepareSolid(fragmentContext);
                DrawSolid(fragmentContext, this.value_shape2d_tile0_image2d);
                return;

            case Background3DType.Gradient:
                switch (element.ShapeType)
                {
                    case Background3DShapeType.Linear:
                        // Linear gradients need no grid and use the shared quad; radial and tunnel
                        // gradients use the evenly spaced curved grid.
                        PrepareSolid(fragmentContext);
                        DrawGradient(fragmentContext, this.value_shape2d_tile1_image2d);
                        return;

                    case Background3DShapeType.Radial:
                    case Background3DShapeType.Tunnel:
                        PrepareCurvedGrid(fragmentContext);
                        DrawGradient(fragmentContext, this.value_shape2d_tile2_image2d);
                        return;
                }
                return;

            case Background3DType.Texture:
                switch (element.ShapeType)
                {
                    case Background3DShapeType.Linear:
                        PrepareSolid(fragmentContext);
                        DrawImage(fragmentContext, this.value_shape2d_tile3_image2d);
                        return;

                    case Background3DShapeType.Radial:
                        // Radial textures use the grid with collapsed outer rows; tunnel textures
                        // use the evenly spaced one.
                        PrepareGrid(fragmentContext);
                        DrawImage(fragmentContext, this.value_shape2d_tile0_image3d);
                        return;

                    case Background3DShapeType.Tunnel:
                        PrepareCurvedGrid(fragmentContext);
                        DrawImage(fragmentContext, this.value_shape2d_tile1_image3d);
                        return;
                }
                return;
        }
    }

    /// <summary>
    /// None marks that no geometry is built, both after construction, as the field's default value
    /// 0, and after ReleaseResources.
    /// </summary>
    private enum RenderState : int
    {
        None = 0,
        Solid = 1,
        Grid = 2,
        CurvedGrid = 3,
        Textured = 4,
    }

    /// <summary>
    /// Layout uploaded to the effect's local constant buffer through SetData, so field order and
    /// sizes have to match the shader's buffer.
    /// </summary>
    private struct ShaderConstants
    {
        public Color Color0;
        public Color Color1;
        public Vector4 Shape;
        public Vector2 Offset;
        /// <summary>
        /// The two padding floats bring Offset's 8 bytes up to 16, so that Extents, a four-float
        /// vector, is not split across a 16-byte shader constant register.
        /// </summary>
        private float padding0;
        private float padding1;
        public Vector4 Extents;
    }
}
