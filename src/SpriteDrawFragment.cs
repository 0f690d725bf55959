/*
 * Draws gradient-filled rectangles through Direct3D 11 by writing per-rectangle data into the draw
 * context's shared vertex buffer and letting an effect's shader passes turn it into pixels. The
 * effect and two input layouts are created lazily on first draw, one layout each for pass 0 and
 * pass 1 of technique 0. Reset disposes them so that the next draw recreates them.
 * DrawLinearGradient uses pass 0 with a two-vertex line list, and DrawRadialGradient uses pass 1
 * with a single point that also carries a rotation. Each draw maps the common vertex buffer, fills
 * vertices through a raw pointer, unmaps it and then issues Draw.
 */
using System;

using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;
using D3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

/// <summary>
/// グラデーションを描画するデバイスリソース（Direct3D11）。
/// </summary>
sealed class SpriteDrawFragment
    : GradientBrushResourceBase
{
    /// <summary>
    /// Each of these stays null until first needed and is created only by the Initialize methods;
    /// Reset disposes the effect and both layouts and nulls them, which is what lets the null
    /// checks rebuild them.
    /// </summary>
    private InputLayout inputLayoutStandard;
    private InputLayout inputLayoutViewMatrix;
    private Effect effect;
    /// <summary>
    /// Both passes come from technique 0 of the effect; Reset does not clear them, but because it
    /// nulls the layouts together with the effect, the next layout initialization reaches
    /// InitializeEffect, which reassigns them.
    /// </summary>
    private EffectPass effectPassStandard;
    private EffectPass effectPassViewMatrix;

    /// <summary>
    /// 新しい<see cref="SpriteDrawFragment"/>型のインスタンスを
    /// 生成します。
    /// </summary>
    public SpriteDrawFragment(
        ElementDrawFragmentContextDirect3D112D context)
        : base(context)
    {
    }

    /// <summary>
    /// Direct3Dリソースを初期化します。
    /// </summary>
    void InitializeEffect()
    {
        // Returning early keeps one effect per instance until Reset; both layout initializers call
        // this method, so whichever runs first creates the effect.
        if (effect != null)
        {
            return;
        }

        var device = DrawContext.D3d11Device;
        var type = GetType();

        // The effect is built from the device, this instance's runtime type and an empty string;
        // pass 0 pairs with the standard layout and pass 1 with the view-matrix layout.
        effect = ShaderUtility.CreateEffect(device, type, "");
        effectPassStandard = effect.Techniques[0].Passes[0];
        effectPassViewMatrix = effect.Techniques[0].Passes[1];

        // The effect's constant buffer whose name equals the CommonParameter type's name is
        // pointed at the context's shared buffer, so values the context writes there reach this
        // effect's shaders.
        var commonParameter = effect.ConstantBuffers[typeof(ElementDrawFragmentContextDirect3D112D.CommonParameter).Name];
        commonParameter.ConstantBuffer = DrawContext.CommonConstantBuffer;

        // Optimize runs last, after the passes and the constant buffer have been looked up.
        effect.Optimize();
    }

    /// <summary>
    /// 入力レイアウト（標準用）を初期化します。
    /// </summary>
    void InitializeInputLayoutStandard()
    {
        if (inputLayoutStandard != null)
        {
            return;
        }

        // The layout is checked against pass 0's input signature, so the effect and its passes
        // must exist first.
        InitializeEffect();

        var device = DrawContext.D3d11Device;

        // Create the vertex Layout.
        InputElementDescription[] inputLayout = new InputElementDescription[]
                                                    {
                                                        new InputElementDescription()
                                                            {
                                                                // AppendAlignedElement places each element right
                                                                // after the previous one: 8 bytes for R32G32Float, 4
                                                                // for B8G8R8A8UNorm, then 8 more, giving offsets 0,
                                                                // 8 and 12 and 20 bytes in all.
                                                                SemanticName = "SCREENORIGIN",
                                                                Format =
                                                                    Format.R32G32Float,
                                                                AlignedByteOffset =
                                                                    Direct3DConstants.
                                                                        AppendAlignedElement
                                                            },
                                                        new InputElementDescription()
                                                            {
                                                                SemanticName = "SCREENSIZE",
                                                                SemanticIndex = 0,
                                                                Format =
                                                                    Format.B8G8R8A8UNorm,
                                                                AlignedByteOffset =
                                                                    Direct3DConstants.
                                                                        AppendAlignedElement
                                                            },
                                                        new InputElementDescription()
                                                            {
                                                                SemanticName = "TEXTUREORIGIN",
                                                                SemanticIndex = 1,
                                                                Format =
                                                                    Format.R32G32Float,
                                                                AlignedByteOffset =
                                                                    Direct3DConstants.
                                                                        AppendAlignedElement
                                                            },
                                                    };

        // CreateInputLayout validates these elements against the standard pass's input signature,
        // so the semantic names and indices here must match what that pass's vertex shader reads.
        var entryPassDescription = effectPassStandard.Description;
        inputLayoutStandard = device.CreateInputLayout(inputLayout,
                                              entryPassDescription.IAInputSignature,
                                              entryPassDescription.IAInputSignatureSize);
    }

    /// <summary>
    /// 入力レイアウト（変換行列用）を初期化します。
    /// </summary>
    void InitializeInputLayoutViewMatrix()
    {
        if (inputLayoutViewMatrix != null)
        {
            return;
        }

        // The layout is checked against pass 1's input signature, so the effect must exist first.
        InitializeEffect();

        var device = DrawContext.D3d11Device;

        // Create the vertex Layout.
        InputElementDescription[] inputLayout = new InputElementDescription[]
                                                    {
                                                        new InputElementDescription()
                                                            {
                                                                // With appended offsets this layout spans 16 + 4 + 4
                                                                // + 12 bytes: elements start at 0, 16, 20 and 24 and
                                                                // end at 36.
                                                                SemanticName = "SCREENORIGIN",
                                                                Format = Format.R32G32B32A32Float,
                                                                AlignedByteOffset =
                                                                    Direct3DConstants.
                                                                        AppendAlignedElement
                                                            },
                                                        new InputElementDescription()
                                                            {
                                                                SemanticName = "SCREENSIZE",
                                                                SemanticIndex = 0,
                                                                Format =
                                                                    Format.B8G8R8A8UNorm,
                                                                AlignedByteOffset =
                                                                    Direct3DConstants.
                                                                        AppendAlignedElement
                                                            },
                                                        new InputElementDescription()
                                                            {
                                                                SemanticName = "TEXTUREORIGIN",
                                                                SemanticIndex = 1,
                                                                Format =
                                                                    Format.B8G8R8A8UNorm,
                                                                AlignedByteOffset =
                                                                    Direct3DConstants.
                                                                        AppendAlignedElement
                                                            },
                                                        new InputElementDescription()
                                                            {
                                                                SemanticName = "TEXTURECOORD",
                                                                SemanticIndex = 2,
                                                                Format = Format.R32G32B32Float,
                                                                AlignedByteOffset =
                                                                    Direct3DConstants.
                                                                        AppendAlignedElement
                                                            },
                                                    };

        // Built against pass 1, so this layout is meant to be bound together with that pass, as
        // DrawRadialGradient does.
        var entryPassDescription = effectPassViewMatrix.Description;
        inputLayoutViewMatrix = device.CreateInputLayout(inputLayout,
                                              entryPassDescription.IAInputSignature,
                                              entryPassDescription.IAInputSignatureSize);
    }

    /// <summary>
    /// このインスタンスに関連付けられているリソースを解放します。
    /// </summary>
    public override void Reset()
    {
        // Each resource is disposed and nulled so the next draw's lazy initializers recreate it;
        // the pass fields are left alone because they are reassigned when the effect is rebuilt.
        if (effect != null)
        {
            effect.Dispose();
            effect = null;
        }

        if (inputLayoutStandard != null)
        {
            inputLayoutStandard.Dispose();
            inputLayoutStandard = null;
        }

        if (inputLayoutViewMatrix != null)
        {
            inputLayoutViewMatrix.Dispose();
            inputLayoutViewMatrix = null;
        }
    }

    /// <summary>
    /// Direct3Dデバイス（D3D）を用いて、
    /// 定数を用いて指定された方形にグラデーションを描画します。
    /// </summary>
    public override unsafe void DrawLinearGradient(
        uint aliasColor,
        uint textureColor,
        Vector2 textureOrigin,
        Vector2 textureSize,
        Rect2D screenRectangle)
    {
        // Ensures the effect and the pass-0 layout exist; after Reset this rebuilds both.
        InitializeInputLayoutStandard();

        var deviceContext = DrawContext.D3d11Context;

        DrawContext.SetBlendMode(true);

        // This type and pass index 0 are handed to the context; only when it returns true are the
        // layout, line-list topology and pass 0 bound here, otherwise this method rebinds nothing.
        if (DrawContext.SetGeometryMode(GetType(),
            0,
            true, null))
        {
            deviceContext.IA.InputLayout = inputLayoutStandard;
            deviceContext.IA.PrimitiveTopology = PrimitiveTopology.LineList;
            effectPassStandard.Apply(0, deviceContext);
        }

        // Two vertices make one line-list primitive: vertex 0 carries the rectangle origin, alias
        // colour and texture origin, while vertex 1 carries the rectangle size, texture colour and
        // texture size rather than an end point.
        int vertexCount = 2;

        // 頂点バッファに、描画に使用する情報を格納していきます。
        IntPtr mappedPointer = DrawContext.MapCommonVertexBuffer<RectVertex>((uint)vertexCount);

        // The mapped memory is written in place; indexing advances by sizeof(RectVertex), padding
        // included.
        var vertices = ((RectVertex*)mappedPointer.ToPointer());

        vertices[0].Position = GeometryConverter.ToDirect3D(screenRectangle.Origin);
        vertices[0].Color = aliasColor;
        vertices[0].TextureCoordinate = GeometryConverter.ToDirect3D(textureOrigin);

        vertices[1].Position = GeometryConverter.ToDirect3D(screenRectangle.Size);
        vertices[1].Color = textureColor;
        vertices[1].TextureCoordinate = GeometryConverter.ToDirect3D(textureSize);

        // Unmapping has to follow the writes and precede Draw; its result is passed to Draw as the
        // start vertex location.
        uint unmapCount = DrawContext.UnmapCommonVertexBuffer();

        deviceContext.Draw((uint)vertexCount, unmapCount);
    }

    /// <summary>
    /// Direct3Dデバイス（D3D）を用いて、
    /// 回転を用いて指定された方形にグラデーションを描画します。
    /// </summary>
    public override unsafe void DrawRadialGradient(
        uint aliasColor,
        uint textureColor,
        Vector2 textureOrigin,
        double rotateRadianAngle,
        Rect2D screenRectangle)
    {
        // Ensures the effect and the pass-1 layout exist; after Reset this rebuilds both.
        InitializeInputLayoutViewMatrix();

        var deviceContext = DrawContext.D3d11Context;

        DrawContext.SetBlendMode(true);

        // Same handshake as the linear path but with pass index 1; on true the view-matrix layout,
        // point-list topology and pass 1 are bound.
        if (DrawContext.SetGeometryMode(GetType(),
            1,
            true, null))
        {
            deviceContext.IA.InputLayout = inputLayoutViewMatrix;
            deviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
            effectPassViewMatrix.Apply(0, deviceContext);
        }

        // A single point carries the whole rectangle; with point-list topology one vertex is one
        // primitive.
        int vertexCount = 1;

        // 頂点バッファに、描画に使用する情報を格納していきます。
        IntPtr mappedPointer = DrawContext.MapCommonVertexBuffer<RotatedRectVertex>((uint)vertexCount);

        var vertices = ((RotatedRectVertex*)mappedPointer.ToPointer());

        // Origin and size are stored separately, so the rectangle's corners are left for the
        // shader to derive.
        vertices[0].Origin = GeometryConverter.ToDirect3D(screenRectangle.Origin);
        vertices[0].Size = GeometryConverter.ToDirect3D(screenRectangle.Size);
        vertices[0].FillColor = aliasColor;
        vertices[0].BorderColor = textureColor;
        vertices[0].TextureOrigin = GeometryConverter.ToDirect3D(textureOrigin);
        // The angle stays in radians and is narrowed from double to float.
        vertices[0].Rotation = (float)rotateRadianAngle;

        uint unmapCount = DrawContext.UnmapCommonVertexBuffer();

        // As in DrawLinearGradient, the unmap result is the start vertex location.
        deviceContext.Draw((uint)vertexCount, unmapCount);
    }

    /// <summary>
    /// 回転した四角形を描画する際に、GPUに渡す頂点データ。
    /// </summary>
    private struct RotatedRectVertex
    {
        /// <summary>
        /// Fields lie in declaration order, the default sequential layout of a C# struct, and
        /// DrawRadialGradient fills them one for one.
        /// </summary>
        public D3DVector2 Origin;
        public D3DVector2 Size;
        public uint FillColor;
        public uint BorderColor;
        public D3DVector2 TextureOrigin;
        public float Rotation;
    }

    /// <summary>
    /// 定数を使用して四角形を描画する際に、GPUに渡す頂点データ。
    /// </summary>
    private struct RectVertex
    {
        /// <summary>
        /// DrawLinearGradient writes Position, Color and TextureCoordinate for both vertices, with
        /// different meanings for vertex 0 and vertex 1.
        /// </summary>
        public D3DVector2 Position;
        public uint Color;
        public D3DVector2 TextureCoordinate;
        /// <summary>
        /// These four floats are never written by DrawLinearGradient; they only enlarge the struct,
        /// which sets the spacing between vertices[0] and vertices[1] in the mapped buffer.
        /// </summary>
        private float _padding0;
        private float _padding1;
        private float _padding2;
        private float _padding3;
    }
}
