/*
 * Renders a background into six render targets with a Direct3D 11 effect, making at most one
 * indexed draw per target. DrawBackground picks a pass and a vertex grid from the background's
 * Type and ShapeType, and builds that grid on demand through CreateSingleBuffers or
 * CreateMultipleBuffers. For each of the six subresources it then binds the target and calls
 * DrawCommon0 for gradients or DrawCommon1 for textures. The grid buffers are rebuilt only when
 * the render mode changes, while the effect, samplers, constant buffer and input layout are made
 * once and shared by both modes. ReleaseResources frees everything and resets the mode, so the
 * next draw rebuilds it all.
 */
using System;

using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

using DeviceContext = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.DeviceContext;

using D3D11Device = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice;

using AngleType = CyteNo.TrendX.Math.Geometry.AngleType;
using GeometryVector3 = CyteNo.TrendX.Math.Geometry.Vector3;

//背景
internal sealed class BackgroundRenderer : BackgroundDrawer
{
    /// <summary>
    /// Records which grid the vertex and index buffers hold. Standard, the default value, means no
    /// grid is built, so the first request for either grid always differs from it.
    /// </summary>
    private enum RenderMode : int
    {
        Standard,
        Single,
        Multiple
    }
    /// <summary>
    /// Per-draw values for the effect's constant buffer, so field order and sizes must match the
    /// shader's layout. padding fills the 12-byte direction out to a full 16-byte register, since
    /// Direct3D 11 constant buffers are sized in multiples of 16 bytes.
    /// </summary>
    private struct ConstantData
    {
        public Matrix worldMatrix;
        public Color color0;
        public Color color1;
        /// <summary>
        /// Only texture draws set this; gradient draws leave it zero.
        /// </summary>
        public Vector3 direction;
        private float padding;
    }

    private RenderMode renderMode_;
    /// <summary>
    /// Number of indices in the current index buffer; both draw methods draw all of them.
    /// </summary>
    private uint indexCount_;
    private VertexBuffer<Vector2> vertexBuffer_;
    private IndexBuffer<ushort> indexBuffer_;
    private ConstantBuffer<ConstantData> constantBuffer_;
    /// <summary>
    /// Sampler 0 wraps u and sampler 1 mirrors it; both clamp v and w.
    /// </summary>
    private SamplerState samplerState0_;
    private SamplerState samplerState1_;
    private Effect effect_;
    /// <summary>
    /// Passes 0, 1 and 2 of the first technique, used for gradient, radial texture and tunnel
    /// texture draws respectively.
    /// </summary>
    private EffectPass passX_;
    private EffectPass passY_;
    private EffectPass passZ_;
    private EffectShaderResourceVariable shaderResourceVariable_;
    private EffectSamplerVariable samplerVariable_;
    private InputLayout inputLayout_;

    /// <summary>
    /// Builds a (disc+1) by (stack+1) grid of u,v coordinates and one triangle strip over it,
    /// stores both buffers in the fields and returns the index count. The single grid has 64
    /// columns and the multiple grid 4; both have 4 rows.
    /// </summary>
    private uint CreateVertexAndIndexBuffers(
        ElementDrawFragmentContextDirect3D11 context,
        bool isMultiple)
    {
        D3D11Device device = context.D3d11Device;

        int disc;
        int stack;

        if (isMultiple == false)
        {
            disc = 63;
            stack = 3;
        }
        else
        {
            disc = 3;
            stack = 3;
        }

        int vertexCountPerLoop = disc + 1;
        int vertexCountPerStack = stack + 1;
        int vertexCount = vertexCountPerLoop * vertexCountPerStack;

        Vector2[] vertices = new Vector2[vertexCount];

        for (int k = 0; k < vertexCountPerStack; k++)
        {
            for (int s = 0; s < vertexCountPerLoop; s++)
            {
                int i = vertexCountPerLoop * k + s;

                // u runs from 1 at the first column down to 0 at the last, and v steps by 1/stack
                // per row. With disc 3, the columns give u = 1, 2/3, 1/3, 0.
                float u = (float)(disc - s) / (float)disc;
                float v = (float)k / (float)stack;

                // For the single grid, v is snapped to its nearer end: rows at v 0, 1/3, 2/3 and 1
                // become 0, 0, 1 and 1.
                if (isMultiple == false)
                {
                    if (v >= 0.5f)
                    {
                        v = 1f;
                    }
                    else
                    {
                        v = 0f;
                    }
                }

                vertices[i] = new Vector2(u, v);
            }
        }

        // The single grid's first row is then collapsed onto (0,0) and its last row onto (0,1), so
        // only the two middle rows keep distinct u values.
        if (isMultiple == false)
        {
            for (int s = 0; s < vertexCountPerLoop; s++)
            {
                vertices[s] = Vector2.Zero;
                vertices[vertexCount - vertexCountPerLoop + s] = Vector2.UnitY;
            }
        }

        vertexBuffer_ = new VertexBuffer<Vector2>(device, vertices);

        // Each stack emits an upper/lower pair for every column except the last, which gives only
        // its lower vertex, for 2*loop-1 indices. That yields 3*7 = 21 indices for the multiple
        // grid and 3*127 = 381 for the single one, well inside ushort range.
        int indexCountPerStack = 2 * vertexCountPerLoop - 1;
        ushort[] indices = new ushort[indexCountPerStack * stack];

        for (int k = 0; k < stack; k++)
        {
            int j = indexCountPerStack * k;
            int offset = vertexCountPerLoop * k;

            for (int s = 0; s < vertexCountPerLoop; s++)
            {
                bool flag = (s == vertexCountPerLoop - 1);

                // Odd stacks walk the columns in reverse, so one strip snakes through all rows
                // without a restart. For the multiple grid, stack 0 gives 0,4,1,5,2,6,3 and stack
                // 1 gives 7,11,6,10,5,9,4. At the join, 6,3,7 closes the last quad and 3,7,11
                // turns the strip up along the last column.
                int a0 = offset + ((k % 2 == 0) ?
                    s :
                    vertexCountPerLoop - 1 - s);

                int b0 = j + 2 * s;

                indices[b0] = (ushort)a0;

                if (flag == false)
                {
                    indices[b0 + 1] = (ushort)(a0 + vertexCountPerLoop);
                }
            }
        }

        indexBuffer_ = new IndexBuffer<ushort>(device, indices);

        return (uint)indices.Length;
    }

    /// <summary>
    /// Returns false when the requested mode is already built and leaves the buffers alone.
    /// Otherwise it records the mode and frees the old grid, so the caller must build a new one.
    /// </summary>
    private bool InitializeRenderMode(RenderMode renderMode)
    {
        if (renderMode_ == renderMode)
        {
            return false;
        }
        renderMode_ = renderMode;

        DisposeVertexAndIndexBuffers();

        return true;
    }

    /// <summary>
    /// Builds the single grid only on a mode change. CreateCommonBuffers follows, and it returns
    /// early once the common resources exist.
    /// </summary>
    private void CreateSingleBuffers(
        ElementDrawFragmentContextDirect3D11 context)
    {
        if (InitializeRenderMode(RenderMode.Single) == false)
        {
            return;
        }

        indexCount_ = CreateVertexAndIndexBuffers(context, false);
        CreateCommonBuffers(context);
    }

    /// <summary>
    /// Same as CreateSingleBuffers, but for the four-column grid of the multiple mode.
    /// </summary>
    private void CreateMultipleBuffers(
        ElementDrawFragmentContextDirect3D11 context)
    {
        if (InitializeRenderMode(RenderMode.Multiple) == false)
        {
            return;
        }

        indexCount_ = CreateVertexAndIndexBuffers(context, true);
        CreateCommonBuffers(context);
    }

    private void DisposeVertexAndIndexBuffers()
    {
        if (vertexBuffer_ != null)
        {
            vertexBuffer_.Dispose();
            vertexBuffer_ = null;
        }
        if (indexBuffer_ != null)
        {
            indexBuffer_.Dispose();
            indexBuffer_ = null;
        }
    }

    /// <summary>
    /// Frees every device object and resets the mode to Standard. The next DrawBackground call
    /// therefore rebuilds the grid and, because effect_ is null again, the common resources too.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (inputLayout_ != null)
        {
            inputLayout_.Dispose();
            inputLayout_ = null;
        }
        if (effect_ != null)
        {
            effect_.Dispose();
            effect_ = null;
        }
        if (samplerState0_ != null)
        {
            samplerState0_.Dispose();
            samplerState0_ = null;
        }
        if (samplerState1_ != null)
        {
            samplerState1_.Dispose();
            samplerState1_ = null;
        }
        if (constantBuffer_ != null)
        {
            constantBuffer_.Dispose();
            constantBuffer_ = null;
        }

        DisposeVertexAndIndexBuffers();
        renderMode_ = RenderMode.Standard;

        base.ReleaseResources();
    }

    private void CreateCommonBuffers(
        ElementDrawFragmentContextDirect3D11 context)
    {
        // effect_ stands for the whole common set: once it exists, the constant buffer, samplers
        // and input layout are taken as built.
        if (effect_ != null)
        {
            return;
        }

        D3D11Device device = context.D3d11Device;

        constantBuffer_ = new ConstantBuffer<ConstantData>(device, true);

        //SamplerState
        SamplerDescription samplerDescription0 = new SamplerDescription();
        SamplerDescription samplerDescription1 = new SamplerDescription();

        samplerDescription0.Filter = Filter.MinMagLinearMipPoint;
        samplerDescription1.Filter = Filter.MinMagLinearMipPoint;
        samplerDescription0.AddressU = TextureAddressMode.Wrap;
        samplerDescription1.AddressU = TextureAddressMode.Mirror;
        samplerDescription0.AddressV = TextureAddressMode.Clamp;
        samplerDescription1.AddressV = TextureAddressMode.Clamp;
        samplerDescription0.AddressW = TextureAddressMode.Clamp;
        samplerDescription1.AddressW = TextureAddressMode.Clamp;
        // The level-of-detail range is left unbounded, so no mip level is excluded by the sampler.
        samplerDescription0.MinimumLevelOfDetail = float.MinValue;
        samplerDescription1.MinimumLevelOfDetail = float.MinValue;
        samplerDescription0.MaximumLevelOfDetail = float.MaxValue;
        samplerDescription1.MaximumLevelOfDetail = float.MaxValue;

        samplerState0_ = device.CreateSamplerState(samplerDescription0);
        samplerState1_ = device.CreateSamplerState(samplerDescription1);

        //Effect
        Type type = GetType();
        string resourceName = ShaderResources.Background;

        effect_ = ShaderUtility.CreateEffect(device, type, resourceName, EffectFlags.None);

        //EffectPass
        passX_ = effect_.Techniques[0u].Passes[0u];
        passY_ = effect_.Techniques[0u].Passes[1u];
        passZ_ = effect_.Techniques[0u].Passes[2u];

        // The effect's constant buffer is pointed at constantBuffer_, so SetData calls on it reach
        // the shader.
        EffectConstantBuffer constantBuffer = effect_.ConstantBuffers[Constants.ConstantBuffer];
        constantBuffer.ConstantBuffer = constantBuffer_.Buffer;

        // DrawCommon1 sets the texture and the sampler through these two handles before each pass
        // is applied.
        shaderResourceVariable_ = effect_.Variables[
            Constants.ShaderResourceVariable].AsShaderResource;
        samplerVariable_ = effect_.Variables[
            Constants.SamplerVariable].AsSampler;
        effect_.Optimize();

        //InputLayout
        InputElementDescription[] ieds = new InputElementDescription[]
        {
            new InputElementDescription
            {
                SemanticName = Constants.Position,
                Format = Format.R32G32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            }
        };

        // This single layout is built from passX_'s input signature and bound for all three
        // passes, so their vertex inputs must match its one float2 position.
        PassDescription epd = passX_.Description;
        inputLayout_ = device.CreateInputLayout(ieds,
            epd.IAInputSignature, epd.IAInputSignatureSize);
    }

    /// <summary>
    /// Draws the current grid for a gradient background. It binds the buffers and layout as a
    /// triangle strip, applies the pass, then fills the constant buffer with the matrix and both
    /// colors.
    /// </summary>
    private void DrawCommon0(
        ElementDrawFragmentContextDirect3D11 context,
        Matrix worldViewProjection,
        EffectPass pass)
    {
        DeviceContext deviceContext = context.D3d11Context;
        BackgroundSource2 source = context.BackgroundSource;
        Background3D background = source.Background;

        deviceContext.IA.SetVertexBuffers(0,
            new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.VertexBuffer[]
            {
                vertexBuffer_.Buffer
            });
        deviceContext.IA.IndexBuffer = indexBuffer_.Buffer;
        deviceContext.IA.InputLayout = inputLayout_;
        deviceContext.IA.PrimitiveTopology =
            Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.TriangleStrip;
        pass.Apply(0u, deviceContext);
        // pass.Apply binds the buffer and this call writes its contents afterwards; DrawIndexed
        // uses what is written here.
        constantBuffer_.SetData(deviceContext, new ConstantData
        {
            worldMatrix = worldViewProjection,
            color0 = ColorConverter.ToDirect3D(background.Color0),
            color1 = ColorConverter.ToDirect3D(background.Color1)
        });
        deviceContext.DrawIndexed(indexCount_, 0, 0);
    }

    /// <summary>
    /// Draws the current grid with the background texture. When GetTextureView returns null,
    /// nothing is bound or drawn for this target.
    /// </summary>
    private void DrawCommon1(
        ElementDrawFragmentContextDirect3D11 context,
        Matrix worldViewProjection,
        EffectPass pass)
    {
        DeviceContext deviceContext = context.D3d11Context;
        BackgroundSource2 source = context.BackgroundSource;
        Background3D background = source.Background;

        ShaderResourceView srv = GetTextureView(context);
        if (srv == null)
        {
            return;
        }
        // samplerState0_ wraps by default; only a radial background tiled in Mirror mode switches
        // to the mirroring sampler.
        SamplerState samplerState = samplerState0_;
        // Stays 1 unless the background is radial with Tile or Mirror tiling.
        double latitudeDivisionCount = 1d;
        switch (background.ShapeType)
        {
            case Background3DShapeType.Radial:

                if (background.TileType == Background3DTileType.Mirror)
                {
                    samplerState = samplerState1_;
                }

                switch (background.TileType)
                {
                    case Background3DTileType.Tile:
                    case Background3DTileType.Mirror:

                        // 2·Pi/2 reduces to Pi, and the count is Pi divided by the tile step,
                        // rounded up to whole tiles (or pairs of tiles when mirrored). With
                        // PlaneScale 2 the step is 0.5: Tile gives ceil(6.28) = 7 and Mirror gives
                        // ceil(3.14/1)*2 = 8, so mirrored counts are always even.
                        double angle = 2d * AngleType.Pi / 2d;
                        double stackStep = 1d / source.PlaneScale;

                        int multiple = 1;
                        if (background.TileType == Background3DTileType.Mirror)
                        {
                            multiple = 2;
                        }

                        latitudeDivisionCount = Math.Ceiling(
                            angle / (stackStep * multiple)) * multiple;
                        break;
                }
                break;
        }

        deviceContext.IA.SetVertexBuffers(0,
            new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.VertexBuffer[]
            {
                vertexBuffer_.Buffer
            });
        deviceContext.IA.IndexBuffer = indexBuffer_.Buffer;
        deviceContext.IA.InputLayout = inputLayout_;
        deviceContext.IA.PrimitiveTopology =
            Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.TriangleStrip;
        shaderResourceVariable_.Resource = srv;
        samplerVariable_.SetSampler(0u, samplerState);
        pass.Apply(0u, deviceContext);
        // The x, y and z of direction carry PlaneScale, the latitude division count and the
        // background Direction into the shader.
        constantBuffer_.SetData(deviceContext, new ConstantData
        {
            worldMatrix = worldViewProjection,
            color0 = ColorConverter.ToDirect3D(background.Color0),
            color1 = ColorConverter.ToDirect3D(background.Color1),
            direction = GeometryConverter.ToDirect3D(
                new GeometryVector3(source.PlaneScale, latitudeDivisionCount, background.Direction)),
        });
        deviceContext.DrawIndexed(indexCount_, 0, 0);
    }

    //背景
    protected override void DrawBackground(
        ElementDrawFragmentContextDirect3D11 context)
    {
        // Chooses the pass and the grid once per call, then renders into each of the six
        // subresources with its own matrix and render target.
        DeviceContext deviceContext = context.D3d11Context;
        BackgroundSource2 source = context.BackgroundSource;
        Background3D background = source.Background;

        Matrix[] worldViewProjectionMatrices = GetWorldViewProjectionMatrices();
        EffectPass pass = null;
        // Gradient radial or tunnel uses the four-column grid with passX_, texture radial uses the
        // 64-column grid with passY_, and texture tunnel uses the four-column grid with passZ_.
        // Switching between the two grids rebuilds the grid buffers.
        switch (background.Type)
        {
            case Background3DType.Gradient:

                switch (background.ShapeType)
                {
                    case Background3DShapeType.Radial:
                    case Background3DShapeType.Tunnel:

                        CreateMultipleBuffers(context);
                        pass = passX_;
                        break;
                }
                break;

            case Background3DType.Texture:

                switch (background.ShapeType)
                {
                    case Background3DShapeType.Radial:

                        CreateSingleBuffers(context);
                        pass = passY_;
                        break;

                    case Background3DShapeType.Tunnel:

                        CreateMultipleBuffers(context);
                        pass = passZ_;
                        break;
                }
                break;
        }

        // GetWorldViewProjectionMatrices must return at least six matrices, one per subresource,
        // in the same order as GetRenderTargetView's subresources.
        for (uint subresource = 0u; subresource < 6u; subresource++)
        {
            //各WorldViewProjectionMatrix
            Matrix worldViewProjection = worldViewProjectionMatrices[subresource];

            RenderTargetView rtv = GetRenderTargetView(context, subresource);
            // The view is disposed after its draw, so a fresh view is fetched for every
            // subresource on every call.
            using (rtv)
            {
                //描画先
                RenderTargetView[] rtvs = new RenderTargetView[]
                {
                    rtv
                };
                deviceContext.OM.RenderTargets =
                    new OutputMergerRenderTargets(rtvs);

                switch (background.Type)
                {
                    case Background3DType.Gradient:

                        DrawCommon0(context, worldViewProjection, pass);
                        break;

                    case Background3DType.Texture:

                        DrawCommon1(context, worldViewProjection, pass);
                        break;
                }
            }
        }
    }
}
