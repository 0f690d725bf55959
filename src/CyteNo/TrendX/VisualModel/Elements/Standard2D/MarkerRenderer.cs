/*
 * Draws one marker per call by writing a single vertex into the context's shared vertex buffer and
 * issuing a one-vertex point-list draw. The effect and input layout are created lazily on the
 * first DrawMarker call. Reset drops them, and the next draw builds them again. Pipeline bindings
 * are pushed only when SetGeometryMode returns true. The effect reads the context's common
 * constant buffer rather than one owned here.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using d3d = CyteNo.TrendX.Graphics.Direct3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D;

/// <summary>
/// 頂点を1つずつ送ってマーカーを描画するネイティブ描画フラグメントを表します。
/// </summary>
internal sealed class MarkerRenderer : MarkerDrawer
{
    /// <summary>
    /// 入力レイアウトです。
    /// </summary>
    private InputLayout inputLayout;

    /// <summary>
    /// エフェクトです。
    /// </summary>
    private Effect effect;

    /// <summary>
    /// エフェクト パスです。
    /// </summary>
    private EffectPass effectPass;

    /// <summary>
    /// <see cref="MarkerRenderer"/> クラスの新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="context">描画フラグメント コンテキスト</param>
    public MarkerRenderer(ElementDrawFragmentContextDirect3D112D context)
        : base(context)
    {
    }

    /// <summary>
    /// シェーダーリソースを確保します。
    /// </summary>
    private void CreateShader()
    {
        const int stringKey = 5;
        // The effect doubles as the created flag: once it exists, the pass and input layout made
        // with it are reused.
        if (this.effect != null)
        {
            return;
        }
        D3DDevice device = this.FragmentContext.D3d11Device;
        this.effect = ShaderUtility.CreateEffect(device, this.GetType(), XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringKey), EffectFlags.None);
        this.effectPass = this.effect.Techniques[0].Passes[0];
        var effectConstantBuffer0 = this.effect.ConstantBuffers[XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringKey)];
        // Bound before Optimize, this points the effect at the context's common buffer so the
        // shared constants reach this shader.
        effectConstantBuffer0.ConstantBuffer = this.FragmentContext.CommonConstantBuffer;
        this.effect.Optimize();
        // Element order and formats must match MarkerVertex: a uint type, four floats for
        // position, width and height, then a packed BGRA color, each placed right after the
        // previous one by AppendAlignedElement.
        var elements = new InputElementDescription[3]
        {
            new InputElementDescription { SemanticName = XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringKey), Format = Format.R32UInt, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
            new InputElementDescription { SemanticName = XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringKey), Format = Format.R32G32B32A32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
            new InputElementDescription { SemanticName = XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringKey), Format = Format.B8G8R8A8UNorm, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
        };
        // The layout is built against the pass's input signature, so it must agree with the
        // shader's vertex input.
        this.inputLayout = device.CreateInputLayout(elements, this.effectPass.Description.IAInputSignature, this.effectPass.Description.IAInputSignatureSize);
    }

    /// <summary>
    /// リソースを解放します。
    /// </summary>
    public override void Reset()
    {
        // Both are nulled so CreateShader's null check rebuilds them on the next draw.
        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }
        if (this.inputLayout != null)
        {
            this.inputLayout.Dispose();
            this.inputLayout = null;
        }
    }

    /// <summary>
    /// マーカーを描画します。
    /// </summary>
    /// <param name="pen">ペン</param>
    /// <param name="type">マーカーの種類</param>
    /// <param name="position">マーカーの位置</param>
    /// <param name="width">描画の幅</param>
    /// <param name="height">描画の高さ</param>
    public override unsafe void DrawMarker(ElementPenDirect3D112D pen, MarkerType type, Vector2 position, double width, double height)
    {
        this.CreateShader();
        DeviceContext dx11Context = this.FragmentContext.D3d11Context;
        this.FragmentContext.SetBlendMode(pen);
        // When SetGeometryMode returns false, layout, topology and pass are not set again and the
        // bindings already on the context are used.
        if (this.FragmentContext.SetGeometryMode(this.GetType(), 0, true, null))
        {
            dx11Context.IA.InputLayout = this.inputLayout;
            dx11Context.IA.PrimitiveTopology = PrimitiveTopology.PointList;
            this.effectPass.Apply(0, dx11Context);
        }
        var element = pen.ForegroundColor;
        var mVertexCount = 1u;
        // Maps room for exactly one vertex; the pointer is only valid until
        // UnmapCommonVertexBuffer.
        var pMappedSubresourceVertexBuffer = this.FragmentContext.MapCommonVertexBuffer<MarkerVertex>(mVertexCount);
        var pVertexBufferCell = (MarkerVertex*)pMappedSubresourceVertexBuffer.ToPointer();
        pVertexBufferCell->Type = (uint)type;
        pVertexBufferCell->Position = d3d.GeometryConverter.ToDirect3D(position);
        pVertexBufferCell->Width = (float)width;
        pVertexBufferCell->Height = (float)height;
        // The foreground color is stored as a raw uint that the B8G8R8A8UNorm element reads as
        // four normalized bytes.
        pVertexBufferCell->Color = element;
        // Draw uses the returned start vertex to find the vertex just written in the shared
        // buffer.
        var startVertex = this.FragmentContext.UnmapCommonVertexBuffer();
        dx11Context.Draw(mVertexCount, startVertex);
    }

    /// <summary>
    /// マーカーの頂点を表します。
    /// </summary>
    private struct MarkerVertex
    {
        /// <summary>
        /// Fields are sequential and their order feeds the input layout; the three padding floats
        /// sit after the data the layout reads.
        /// </summary>
        public uint Type;
        public d3d.Vector2 Position;
        public float Width;
        public float Height;
        public uint Color;
        private float padding0;
        private float padding1;
        private float padding2;
    }
}
