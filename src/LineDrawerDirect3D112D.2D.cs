/*
 * Draws a Bezier2D curve with Direct3D 11 by splitting it into bezierCount pieces and sending each
 * piece's endpoints and control vectors to a shader effect. The pieces go out either as line-list
 * pairs for a stroked curve or as one point per piece. Both Draw methods build shared state
 * lazily: InitializeLayout loads the effect once and binds its constant buffer and dash-style
 * texture, then each Draw builds its own input layout against pass 0 or pass 1. Vertices are
 * written through MapVertices/UnmapVertices in batches of at most 1000, with one Draw call per
 * batch. ReleaseResources disposes the effect and layouts so the next Draw rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.ComponentModel;

using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.Math.Geometry2D;

using InputLayout = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputLayout;
using InputElementDescription = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputElementDescription;
using PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology;
using Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using Direct3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using GeometryVector2 = CyteNo.TrendX.Math.Geometry.Vector2;

/// <summary>
/// ベジェ曲線を DirectX 11 を使用して描画するクラスです。
/// </summary>
internal sealed class Direct3D11GeometryDrawer2 : GeometryDrawerBase2, BezierDrawer, GeometryDrawerBase
{
    #region フィールド

    private InputLayout inputLayout;                        // LineVertex 頂点レイアウト
    private InputLayout inputLayoutDx;                      // BezierVertex 頂点レイアウト
    private Effect line2DEffect;                            // 2D 曲線描画効果
    /// <summary>
    /// Pass 0 of technique 0; its input signature is what inputLayout is validated against.
    /// </summary>
    private EffectPass lineManPass;                         // LineVertex パス
    /// <summary>
    /// Pass 1 of technique 0; its input signature is what inputLayoutDx is validated against.
    /// </summary>
    private EffectPass lineDxPass;                          // BezierVertex パス

    #endregion // フィールド

    #region コンストラクタ

    /// <summary>
    /// <see cref="Direct3D11GeometryDrawer2"/> の新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="parent">親の描画クラスのインスタンスを渡します。</param>
    public Direct3D11GeometryDrawer2(
        GeometryDrawers parent)
        : base(parent)
    {
    }

    #endregion // コンストラクタ

    #region メソッド

    /// <summary>
    /// 描画効果を初期化します。
    /// </summary>
    private void InitializeLayout()
    {
        // The effect guards the whole method, so the passes and both variable bindings are set up
        // once per effect; after ReleaseResources clears it, the next call redoes all of them.
        if (this.line2DEffect != null)
            return;

        var renderContext = this.RenderContext;
        var d3d11Device = this.FragmentContext.D3d11Device;
        var t = this.GetType();

        string s = ModelViewControlDirect3D112D.ConvertCharacters("", 6);
        this.line2DEffect = ShaderUtility.CreateEffect(d3d11Device, t, s, EffectFlags.None);
        // Both passes are taken by index from technique 0, so the effect must list the LineVertex
        // pass before the BezierVertex pass.
        this.lineManPass = this.line2DEffect.Techniques[0].Passes[0];
        this.lineDxPass = this.line2DEffect.Techniques[0].Passes[1];

        var constantBuffer = this.line2DEffect.ConstantBuffers[ModelViewControlDirect3D112D.ConvertCharacters("", 6)];
        var textureVariable = this.line2DEffect.Variables[ModelViewControlDirect3D112D.ConvertCharacters("", 6)].AsShaderResource;

        // Both bindings are made only here and never repeated in Draw, so they stay in effect for
        // the life of the effect object.
        constantBuffer.ConstantBuffer = this.ConstantBuffer;
        textureVariable.Resource = renderContext.DashStyleTexture;

        this.line2DEffect.Optimize();
    }

    #region ヘルパーメソッド

    /// <summary>
    /// LineVertex 頂点レイアウトを初期化します。
    /// </summary>
    private void InitializeLineManLayout()
    {
        if (this.inputLayout != null)
            return;

        // Runs first because the layout is built from lineManPass's input signature, which exists
        // only once the effect is loaded.
        this.InitializeLayout();

        var device = this.FragmentContext.D3d11Device;

        // Elements are appended in order with AppendAlignedElement, so their order and formats set
        // the byte layout the shader reads from each LineVertex; CreateInputLayout checks them
        // against pass 0's signature.
        var inputDesc = new InputElementDescription[]
        {
            new InputElementDescription()
            {
                SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 1),
                SemanticIndex = 0,
                Format = Format.R32G32B32A32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription()
            {
                SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 1),
                SemanticIndex = 1,
                Format = Format.R32UInt,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription()
            {
                SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 1),
                Format = Format.R32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription()
            {
                SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 1),
                Format = Format.B8G8R8A8UNorm,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
        };

        var passDesc = this.lineManPass.Description;

        this.inputLayout = device.CreateInputLayout(
            inputDesc,
            passDesc.IAInputSignature, passDesc.IAInputSignatureSize);
    }

    /// <summary>
    /// BezierVertex 頂点レイアウトを初期化します。
    /// </summary>
    private void InitializeLineDxLayout()
    {
        if (this.inputLayoutDx != null)
            return;

        this.InitializeLayout();

        var device = this.FragmentContext.D3d11Device;

        // Three elements, two four-float entries and one unsigned integer, appended in order and
        // checked against pass 1's signature.
        var inputDesc = new InputElementDescription[]
        {
            new InputElementDescription()
            {
                SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 14),
                SemanticIndex = 0,
                Format = Format.R32G32B32A32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription()
            {
                SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 14),
                SemanticIndex = 1,
                Format = Format.R32G32B32A32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription()
            {
                SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 14),
                SemanticIndex = 2,
                Format = Format.R32UInt,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
        };

        var passDesc = this.lineDxPass.Description;

        this.inputLayoutDx = device.CreateInputLayout(
            inputDesc,
            passDesc.IAInputSignature, passDesc.IAInputSignatureSize);
    }

    #endregion // ヘルパーメソッド

    /// <summary>
    /// 描画効果と頂点レイアウトを破棄します。
    /// </summary>
    public override void ReleaseResources()
    {
        // Each resource is disposed and set to null, so a second call does nothing and the lazy
        // initializers recreate everything on the next Draw.
        if (this.line2DEffect != null)
        {
            this.line2DEffect.Dispose();
            this.line2DEffect = null;
        }

        if (this.inputLayout != null)
        {
            this.inputLayout.Dispose();
            this.inputLayout = null;
        }

        if (this.inputLayoutDx != null)
        {
            this.inputLayoutDx.Dispose();
            this.inputLayoutDx = null;
        }
    }

    #endregion // メソッド

    #region BezierDrawer メンバ

    /// <summary>
    /// DirectX 11 で曲線をレンダリングします。
    /// </summary>
    /// <param name="pen">ペンを渡します。</param>
    /// <param name="bezier">曲線データを渡します。</param>
    unsafe void BezierDrawer.Draw(
        ElementPenDirect3D112D pen,
        Bezier2D bezier)
    {
        // Caps the vertices mapped per batch; with a background each segment costs 4 vertices, so
        // a batch holds at most 250 segments, otherwise 500.
        const uint MaxVertices = 1000;

        this.InitializeLineManLayout();

        var context = this.FragmentContext.D3d11Context;

        this.SetBlendMode(pen);

        // Input layout, topology and pass are rebound only when ChangeStage reports a change of
        // stage; consecutive line draws keep the state set by the first one.
        if (this.ChangeStage(RenderStage.BezierLine, true, null))
        {
            context.IA.InputLayout = this.inputLayout;
            context.IA.PrimitiveTopology = PrimitiveTopology.LineList;
            this.lineManPass.Apply(0, context);
        }

        var backOrigin = Direct3DVector2.Zero;
        var strokeStyle = pen.GetCachedStrokeStyle(this.FragmentContext);
        // The foreground stroke uses the cached stroke style's origin when there is one; the
        // background always starts from the zero origin.
        var foreOrigin = strokeStyle != null
            ? new Direct3DVector2(strokeStyle.OriginX, strokeStyle.OriginY)
            : backOrigin;

        uint backColor = pen.BackgroundColor;
        uint foreColor = pen.ForegroundColor;

        int bezierCount;
        int strokeParameter;

        // bezierCount is the number of pieces the curve is split into; strokeParameter is copied
        // into the first vertex of every pair.
        this.CalculateVertexInfo(bezier, out bezierCount, out strokeParameter);

        // 背景色が不透明でなければ背景の線分も描画します。
        bool hasBackground = (pen.BackgroundColor & 0xFF000000u) != 0u;

        // Two vertices (one line) per segment for the foreground, plus two more written first for
        // the background when its alpha byte is nonzero.
        uint verticesPerSegment = hasBackground ? 4u : 2u;
        uint bezierCountU = (uint)bezierCount;
        // Example: 600 segments with a background give 250 per batch, so batches of 250, 250 and
        // 100 segments map 1000, 1000 and 400 vertices. With zero segments the loop never runs and
        // nothing is drawn.
        uint segmentsPerPass = Math.Min(bezierCountU, MaxVertices / verticesPerSegment);
        int left = bezierCount;
        var remainingBezier = bezier;
        uint fromIndex = 0U;

        while (fromIndex < bezierCountU)
        {
            uint segmentsInPass = Math.Min(bezierCountU - fromIndex, segmentsPerPass);
            uint vertexCount = verticesPerSegment * segmentsInPass;
            var v = (LineVertex*)this.MapVertices<LineVertex>(vertexCount).ToPointer();

            for (int i = 0; i < segmentsInPass; i++)
            {
                Bezier2D nextLine;

                // Cutting at 1/left takes an equal share of what remains: with left = 4 the cuts
                // fall at 1/4, then 1/3 of the rest, then 1/2, and the last half becomes the final
                // piece. left keeps counting down across batches, so this holds over the whole
                // curve.
                remainingBezier.DivideWith(1.0 / left--, out nextLine, out remainingBezier);

                // The second control vector is stored relative to nextLine.Vector, while the first
                // is sent unchanged.
                var control1 = nextLine.ControlVector1 - nextLine.Vector;
                var start = GeometryConverter.ToDirect3D(nextLine.Start);
                var end = GeometryConverter.ToDirect3D(nextLine.End);
                var control0Dx = GeometryConverter.ToDirect3D(nextLine.ControlVector0);
                var control1Dx = GeometryConverter.ToDirect3D(control1);

                // Within the line list the background line of a segment is written, and so drawn,
                // before its foreground line.
                if (hasBackground)
                {
                    // The first vertex of a pair carries the stroke parameter and the color, and
                    // the second carries zeros; the origin's X and Y are split across the two
                    // vertices.
                    v->Start = start;
                    v->Control0 = control0Dx;
                    v->Color = (uint)strokeParameter;
                    v->Distance = backOrigin.X;
                    v->Flags = backColor;
                    v++;
                    v->Start = end;
                    v->Control0 = control1Dx;
                    v->Color = 0u;
                    v->Distance = backOrigin.Y;
                    v->Flags = 0u;
                    v++;
                }

                v->Start = start;
                v->Control0 = control0Dx;
                v->Color = (uint)strokeParameter;
                v->Distance = foreOrigin.X;
                v->Flags = foreColor;
                v++;
                v->Start = end;
                v->Control0 = control1Dx;
                v->Color = 0u;
                v->Distance = foreOrigin.Y;
                v->Flags = 0u;
                v++;
            }

            // UnmapVertices returns the index of the first vertex in the mapped range, which is
            // where this batch's Draw starts.
            uint startVertex = this.UnmapVertices();
            context.Draw(vertexCount, startVertex);

            fromIndex += segmentsInPass;
        }
    }

    /// <summary>
    /// DirectX 11 で曲線の分割点をレンダリングします。
    /// </summary>
    /// <param name="bezier">曲線データを渡します。</param>
    /// <param name="vertices">分割点の座標を格納するコレクションを渡します。</param>
    unsafe void BezierDrawer.Draw(
        Bezier2D bezier,
        ICollection<GeometryVector2> vertices)
    {
        // Here each segment is a single point vertex, so a batch holds up to 1000 segments; 2500
        // segments would go out as 1000, 1000 and 500.
        const uint MaxVertices = 1000;

        this.InitializeLineDxLayout();

        var context = this.FragmentContext.D3d11Context;

        // Same rule as the line Draw: point-list state is rebound only when the stage actually
        // changes.
        if (this.ChangeStage(RenderStage.BezierPoint, true, null))
        {
            context.IA.InputLayout = this.inputLayoutDx;
            context.IA.PrimitiveTopology = PrimitiveTopology.PointList;
            this.lineDxPass.Apply(0, context);
        }

        int bezierCount;
        int strokeParameter;

        this.CalculateVertexInfo(bezier, out bezierCount, out strokeParameter);

        // バッファーが最大パスごとの頂点制限よりも大きい場合には
        // バッファーを分割する必要があります。
        uint bezierCountU = (uint)bezierCount;
        uint verticesPerPass = Math.Min(bezierCountU, MaxVertices);
        int left = bezierCount;
        var remainingBezier = bezier;
        uint fromIndex = 0U;

        while (fromIndex < bezierCountU)
        {
            uint vertexCount = Math.Min(bezierCountU - fromIndex, verticesPerPass);
            var v = (BezierVertex*)this.MapVertices<BezierVertex>(vertexCount).ToPointer();

            for (int i = 0; i < vertexCount; i++)
            {
                Bezier2D nextLine;

                // Same equal-share split as the line Draw, so point pieces and line pieces of the
                // same curve and count coincide.
                remainingBezier.DivideWith(1.0 / left--, out nextLine, out remainingBezier);

                // start feeds both the vertex and the vertices collection, which gets the start of
                // every piece but the first. Because fromIndex + i counts across batches, 4 pieces
                // add 3 division points in total.
                var start = nextLine.Start;

                v->Start = GeometryConverter.ToDirect3D(start);
                v->End = GeometryConverter.ToDirect3D(nextLine.End);
                v->Control0 = GeometryConverter.ToDirect3D(nextLine.ControlVector0);
                // Each point vertex carries the whole piece: both endpoints, the first control
                // vector as is and the second relative to nextLine.Vector, with the stroke
                // parameter in Distance.
                v->Control1 = GeometryConverter.ToDirect3D(nextLine.ControlVector1 - nextLine.Vector);
                v->Distance = (uint)strokeParameter;
                v++;

                // 曲線の始点は分割点に含めません。
                if (fromIndex + i != 0)
                    vertices.Add(start);
            }

            uint startVertex = this.UnmapVertices();
            context.Draw(vertexCount, startVertex);

            fromIndex += vertexCount;
        }
    }

    #endregion // BezierDrawer メンバ

    #region 頂点構造体

    /// <summary>
    /// Vertex written in pairs by the line Draw; reserved0 and reserved1 are never assigned there.
    /// </summary>
    private struct LineVertex
    {
        public Direct3DVector2 Start;
        public Direct3DVector2 Control0;
        public uint Color;
        public float Distance;
        public uint Flags;
        private float reserved0;
        private float reserved1;
    }

    /// <summary>
    /// One vertex per piece in the point-list Draw, holding the piece's endpoints, control vectors
    /// and stroke parameter.
    /// </summary>
    private struct BezierVertex
    {
        public Direct3DVector2 Start;
        public Direct3DVector2 Control0;
        public Direct3DVector2 End;
        public Direct3DVector2 Control1;
        public uint Distance;
    }

    #endregion // 頂点構造体
}
