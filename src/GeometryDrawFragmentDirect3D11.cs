/*
 * Draws linear and radial gradient rectangles with Direct3D 11 through a lazily built effect whose
 * first technique has two passes: pass 0 for linear and pass 1 for radial. Each draw method first
 * makes sure the effect and its own input layout exist, then switches the shared draw context's
 * geometry mode. It re-applies the layout, topology and pass only when that switch returns true.
 * It then writes four corner vertices into the context's common vertex buffer, unmaps it and draws
 * them as a triangle strip from the returned offset. Reset disposes the effect and both layouts
 * and sets them to null, so the next draw rebuilds them.
 */
using System;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;
using D3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

/// <summary>
/// ジオメトリ描画フラグメント (Direct3D 11)
/// </summary>
internal sealed partial class GeometryDrawFragmentDirect3D11
    : GradientBrushResourceBase
{
    /// <summary>
    ///     コンストラクタ
    /// </summary>
    /// <param name="fragmentContext">要素描画フラグメント コンテキスト</param>
    public GeometryDrawFragmentDirect3D11(
        ElementDrawFragmentContextDirect3D112D fragmentContext)
        : base(
            fragmentContext)
    {
    }

    /// <summary>
    ///     エフェクトの作成
    /// </summary>
    private void CreateEffect()
    {
        // The effect is built only once; Reset clears it to null so that the next call builds it
        // again.
        if (_effect != null)
        {
            return;
        }

        var device = DrawContext.D3d11Device;
        var effectType = GetType();
        var effectResourcePath = EffectResourcePath;
        _effect = ShaderUtility.CreateEffect(
            device,
            effectType,
            effectResourcePath,
            EffectFlags.None);
        // Pass 0 serves the linear gradient and pass 1 the radial gradient, so the shader resource
        // must hold at least two passes in its first technique.
        this._p0 = _effect.Techniques[0].Passes[0];
        this._p1 = _effect.Techniques[0].Passes[1];

        // Binds the draw context's shared constant buffer into the effect's slot, so this effect
        // reads the same common constants as the other fragments that use that buffer.
        var commonBuffer =
            _effect.ConstantBuffers[CommonConstantBufferN];
        commonBuffer.ConstantBuffer = DrawContext.CommonConstantBuffer;

        // The passes are fetched and the constant buffer is bound before Optimize is called.
        _effect.Optimize();
    }

    /// <summary>
    ///     シェーダ入力シグネチャの作成
    /// </summary>
    private void CreateShaderInputSignatures()
    {
        if (_shaderInputSignature0 != null)
        {
            return;
        }

        // The layout is built from pass 0's input signature, so the effect and _p0 must exist
        // first.
        CreateEffect();

        var device = DrawContext.D3d11Device;
        // Appended offsets give 8 + 4 + 4 + 16 = 32 bytes, which matches GeometryVertex: Position
        // 8, Color 4, Tint 4, UV 8, UVBounds 8. TEXCOORD2 as a float4 therefore reads UV and
        // UVBounds together.
        var elements = new InputElementDescription[]
        {
            new InputElementDescription
            {
                SemanticName = "POSITION",
                Format = Format.R32G32_FLOAT,
                AlignedByteOffset =
                    (uint)Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription
            {
                SemanticName = "TEXCOORD",
                SemanticIndex = 0,
                Format = Format.R8G8B8A8_UNORM,
                AlignedByteOffset =
                    (uint)Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription
            {
                SemanticName = "TEXCOORD",
                SemanticIndex = 1,
                Format = Format.R8G8B8A8_UNORM,
                AlignedByteOffset =
                    (uint)Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription
            {
                SemanticName = "TEXCOORD",
                SemanticIndex = 2,
                Format = Format.R32G32B32A32_FLOAT,
                AlignedByteOffset =
                    (uint)Direct3DConstants.AppendAlignedElement,
            },
        };
        var desc = this._p0.Description;
        // The layout must match pass 0's vertex shader signature, or creation fails.
        _shaderInputSignature0 = device.CreateInputLayout(
            elements,
            desc.IAInputSignature,
            desc.IAInputSignatureSize);
    }

    /// <summary>
    ///     シェーダ入力シグネチャの作成
    /// </summary>
    private void CreateShaderInputSignatures1()
    {
        if (_shaderInputSignature1 != null)
        {
            return;
        }

        // Same pattern as the linear layout, but built against pass 1's signature.
        CreateEffect();

        var device = DrawContext.D3d11Device;
        // Here TEXCOORD2 is a float3, so the appended offsets cover 8 + 4 + 4 + 12 = 28 bytes:
        // Position, Color, Tint, then UV.x, UV.y and Depth. The 4-byte Padding0 pads
        // GeometryVertexWithDepth to 32 bytes and is not read by this layout.
        var elements = new InputElementDescription[]
        {
            new InputElementDescription
            {
                SemanticName = "POSITION",
                Format = Format.R32G32_FLOAT,
                AlignedByteOffset =
                    (uint)Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription
            {
                SemanticName = "TEXCOORD",
                SemanticIndex = 0,
                Format = Format.R8G8B8A8_UNORM,
                AlignedByteOffset =
                    (uint)Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription
            {
                SemanticName = "TEXCOORD",
                SemanticIndex = 1,
                Format = Format.R8G8B8A8_UNORM,
                AlignedByteOffset =
                    (uint)Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription
            {
                SemanticName = "TEXCOORD",
                SemanticIndex = 2,
                Format = Format.R32G32B32_FLOAT,
                AlignedByteOffset =
                    (uint)Direct3DConstants.AppendAlignedElement,
            },
        };
        var desc = this._p1.Description;
        _shaderInputSignature1 = device.CreateInputLayout(
            elements,
            desc.IAInputSignature,
            desc.IAInputSignatureSize);
    }

    /// <summary>
    ///     リソースの破棄
    /// </summary>
    public override void Reset()
    {
        // Each resource is disposed and then set to null, so the null checks in the Create methods
        // rebuild it on the next draw.
        if (_effect != null)
        {
            _effect.Dispose();
            _effect = null;
        }

        if (_shaderInputSignature0 != null)
        {
            _shaderInputSignature0.Dispose();
            _shaderInputSignature0 = null;
        }

        if (_shaderInputSignature1 != null)
        {
            _shaderInputSignature1.Dispose();
            _shaderInputSignature1 = null;
        }
    }

    /// <summary>
    ///     線形グラデーションの描画
    /// </summary>
    /// <param name="color0">色</param>
    /// <param name="color1">色合い</param>
    /// <param name="startPoint">開始点</param>
    /// <param name="endPoint">終了点</param>
    /// <param name="destRectangle">描画先矩形</param>
    public override unsafe void DrawLinearGradient(uint color0, uint color1,
        Vector2 startPoint, Vector2 endPoint,
        Rect2D destRectangle)
    {
        // Also creates the effect if needed, so this call must come before _p0 is used below.
        CreateShaderInputSignatures();

        var context = DrawContext.D3d11Context;
        DrawContext.SetBlendMode(true);

        // Geometry mode 0 selects the linear state. When the call returns false, the layout,
        // topology and pass are not set again here.
        if (DrawContext.SetGeometryMode(
                GetType(), 0, true))
        {
            context.IA.InputLayout = _shaderInputSignature0;
            context.IA.PrimitiveTopology =
                PrimitiveTopology.TriangleStrip;
            _p0.Apply(0u, context);
        }

        // The corners are taken from the rectangle's origin and size. For example, origin (10, 20)
        // and size (100, 50) give TL (10, 20), TR (110, 20), BL (10, 70) and BR (110, 70).
        var p0 = GeometryConverter.ToDirect3D(destRectangle.Origin);
        var p1 = GeometryConverter.ToDirect3D(destRectangle.Size);
        var topLeft = p0;
        var topRight = p0;
        var bottomLeft = p0;
        var bottomRight = p0;
        topRight.X += p1.X;
        bottomLeft.Y += p1.Y;
        bottomRight += p1;

        // Exactly this many vertices are written through the mapped pointer below, so the count
        // given to Map must match the writes.
        var numVertices = 4u;
        var vp = DrawContext.MapCommonVertexBuffer<GeometryVertex>(
            numVertices);
        var p = (GeometryVertex*)vp.ToPointer();
        // One template vertex is reused and only Position changes, so all four corners carry the
        // same two colors, with the start point in UV and the end point in UVBounds.
        var v =
            new GeometryVertex
            {
                Color = color0,
                Tint = color1,
                UV =
                    GeometryConverter.ToDirect3D(startPoint),
                UVBounds =
                    GeometryConverter.ToDirect3D(endPoint),
            };
        // The order TL, TR, BL, BR forms the triangles (TL, TR, BL) and (TR, BL, BR) of a strip,
        // which together cover the rectangle.
        v.Position = topLeft;
        *p++ = v;
        v.Position = topRight;
        *p++ = v;
        v.Position = bottomLeft;
        *p++ = v;
        v.Position = bottomRight;
        *p++ = v;
        // The buffer must be unmapped before drawing; the value returned here is passed to Draw as
        // its start vertex.
        var commonBufferOffset =
            DrawContext.UnmapCommonVertexBuffer();

        context.Draw(
            numVertices,
            commonBufferOffset);
    }

    /// <summary>
    ///     放射グラデーションの描画
    /// </summary>
    /// <param name="color0">色</param>
    /// <param name="color1">色合い</param>
    /// <param name="center">中心</param>
    /// <param name="radius">半径</param>
    /// <param name="destRectangle">描画先矩形</param>
    public override unsafe void DrawRadialGradient(uint color0, uint color1,
        Vector2 center, double radius,
        Rect2D destRectangle)
    {
        // Builds the radial layout from pass 1, creating the effect first if needed.
        CreateShaderInputSignatures1();

        var context = DrawContext.D3d11Context;
        DrawContext.SetBlendMode(true);

        // Geometry mode 1 selects the radial state, and pass 1 is applied only when this call
        // returns true.
        if (DrawContext.SetGeometryMode(
                GetType(), 1, true))
        {
            context.IA.InputLayout = _shaderInputSignature1;
            context.IA.PrimitiveTopology =
                PrimitiveTopology.TriangleStrip;
            _p1.Apply(0u, context);
        }

        // Same corner derivation as the linear draw, so the strip covers the whole destination
        // rectangle.
        var p0 = GeometryConverter.ToDirect3D(destRectangle.Origin);
        var p1 = GeometryConverter.ToDirect3D(destRectangle.Size);
        var topLeft = p0;
        var topRight = p0;
        var bottomLeft = p0;
        var bottomRight = p0;
        topRight.X += p1.X;
        bottomLeft.Y += p1.Y;
        bottomRight += p1;

        var numVertices = 4u;
        var vp = DrawContext.MapCommonVertexBuffer<GeometryVertexWithDepth>(
            numVertices);
        var p = (GeometryVertexWithDepth*)vp.ToPointer();
        // The center goes into UV and the radius into Depth, narrowed from double to float. These
        // are the three floats that the radial layout's TEXCOORD2 reads.
        var v =
            new GeometryVertexWithDepth
            {
                Color = color0,
                Tint = color1,
                UV =
                    GeometryConverter.ToDirect3D(center),
                Depth =
                    (float)radius,
            };
        // The same TL, TR, BL, BR strip order as the linear draw.
        v.Position = topLeft;
        *p++ = v;
        v.Position = topRight;
        *p++ = v;
        v.Position = bottomLeft;
        *p++ = v;
        v.Position = bottomRight;
        *p++ = v;
        // Unmapping returns the start vertex of these four vertices in the common buffer.
        var commonBufferOffset =
            DrawContext.UnmapCommonVertexBuffer();

        context.Draw(
            numVertices,
            commonBufferOffset);
    }

    // データ

    /// <summary>
    ///     効果
    /// </summary>
    private Effect _effect;

    /// <summary>
    ///     効果のパス (線形)
    /// </summary>
    private EffectPass _p0;

    /// <summary>
    ///     効果のパス (放射)
    /// </summary>
    private EffectPass _p1;

    /// <summary>
    ///     シェーダ入力シグネチャ (線形)
    /// </summary>
    private InputLayout _shaderInputSignature0;

    /// <summary>
    ///     シェーダ入力シグネチャ (放射)
    /// </summary>
    private InputLayout _shaderInputSignature1;

    /// <summary>
    /// 1 つの頂点のデータ
    /// </summary>
    private struct GeometryVertex
    {
        /// <summary>
        /// 位置
        /// </summary>
        public D3DVector2 Position;
        /// <summary>
        /// 色
        /// </summary>
        public uint Color;
        /// <summary>
        /// 色合い
        /// </summary>
        public uint Tint;
        /// <summary>
        /// テクスチャ座標
        /// </summary>
        public D3DVector2 UV;
        /// <summary>
        /// テクスチャ座標の範囲
        /// </summary>
        public D3DVector2 UVBounds;
    };

    /// <summary>
    /// 1 つの頂点のデータ
    /// </summary>
    private struct GeometryVertexWithDepth
    {
        /// <summary>
        /// 位置
        /// </summary>
        public D3DVector2 Position;
        /// <summary>
        /// 色
        /// </summary>
        public uint Color;
        /// <summary>
        /// 色合い
        /// </summary>
        public uint Tint;
        /// <summary>
        /// テクスチャ座標
        /// </summary>
        public D3DVector2 UV;
        /// <summary>
        /// 深度
        /// </summary>
        public float Depth;
        /// <summary>
        /// 余白
        /// </summary>
        private float Padding0;
    };
}
