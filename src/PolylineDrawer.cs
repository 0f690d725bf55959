/*
 * Draws a polyline or closed outline as Direct3D 11 line strips through a fixed 100-vertex buffer.
 * Draw activates the context transform first. The color overload then lazily sets up the effect,
 * uploads both colors and binds the input state. The array overload streams the vertices into the
 * buffer in chunks, with one Draw call per chunk. Refresh disposes everything, so the next draw
 * runs setup again.
 */
using System;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Resources = CyteNo.TrendX.VisualModel.Elements.Standard2D.Resources;
using GeometryVector2 = CyteNo.TrendX.Math.Geometry.Vector2;

internal sealed class PolylineDrawer : ElementDrawFragmentBase
{
    /// <summary>
    /// Capacity of the vertex buffer. Longer inputs are split into chunks of at most this many
    /// vertices.
    /// </summary>
    private const int BufferCount = 100;

    private VertexBuffer<Vector2> vertexBuffer;
    private ConstantBuffer<PolylineConstants> constantBuffer;
    private InputLayout inputLayout;
    private Effect effect;
    private EffectPass fillPass;
    private EffectPass edgePass;

    public PolylineDrawer(ElementDrawFragmentContextDirect3D11 context)
        : base(context)
    {
    }

    private void CreateGeometryBuffers()
    {
        D3DDevice device = this.Context.D3d11Device;

        this.vertexBuffer = new VertexBuffer<Vector2>(
            device,
            BufferCount,
            false,
            true);
    }

    private void DestroyGeometryBuffers()
    {
        if (this.vertexBuffer != null) {
            this.vertexBuffer.Dispose();
            this.vertexBuffer = null;
        }
    }

    private void CreateConstantBuffer()
    {
        D3DDevice device = this.Context.D3d11Device;
        this.constantBuffer = new ConstantBuffer<PolylineConstants>(device, true);
    }

    private void DestroyResources()
    {
        if (this.constantBuffer != null) {
            this.constantBuffer.Dispose();
            this.constantBuffer = null;
        }
    }

    /// <summary>
    /// Uses the same lazy pattern, with effect as the only guard. The fill pass's input signature
    /// defines the layout that is also used when the edge pass draws.
    /// </summary>
    private void SetupEffect()
    {
        if (this.effect != null) {
            return;
        }

        this.CreateGeometryBuffers();
        this.CreateConstantBuffer();
        D3DDevice device = this.Context.D3d11Device;

        this.effect = ShaderUtility.CreateEffect(
            device,
            this.GetType(),
            Resources.GeometryShader,
            EffectFlags.None);

        this.fillPass = this.effect.Techniques[0].Passes[0];
        this.edgePass = this.effect.Techniques[0].Passes[1];

        var commonCB = this.effect.ConstantBuffers[Resources.CommonConstantBufferName];
        var geometryCB = this.effect.ConstantBuffers[Resources.SpecialConstantBufferName];

        // targetにバッファを関連付け
        commonCB.ConstantBuffer = this.Context.CommonConstantBuffer;
        geometryCB.ConstantBuffer = this.constantBuffer.Buffer;

        this.effect.Optimize();

        var elements = new InputElementDescription[1] {
            new InputElementDescription {
                SemanticName = Resources.PositionSemantics,
                Format = Format.R32G32_Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            }};
        var passDesc = this.fillPass.Description;
        this.inputLayout = device.CreateInputLayout(
            elements,
            passDesc.IAInputSignature,
            passDesc.IAInputSignatureSize);
    }

    /// <summary>
    /// Nulls every field so the next Draw repeats setup.
    /// </summary>
    public override void Refresh()
    {
        if (this.effect != null) {
            this.effect.Dispose();
            this.effect = null;
        }
        if (this.inputLayout != null) {
            this.inputLayout.Dispose();
            this.inputLayout = null;
        }

        this.DestroyResources();
        this.DestroyGeometryBuffers();
    }

    private unsafe void OnDraw(GeometryVector2[] vertices, bool closure)
    {
        DeviceContext context = this.Context.D3d11Context;

        // 閉じる場合は始点をもう一度加えて、終点から始点への線も描画する
        uint restBufferCount = (uint)vertices.Length + (closure && vertices.Length > 2 ? 1u : 0u);
        // Closing adds one extra vertex to restBufferCount, and the modulo below reads it as
        // vertices[0]. It is not added for two or fewer points. An empty array gives zero and
        // skips the loop, so the modulo never divides by zero.
        uint bufferSize = Math.Min(restBufferCount, (uint)BufferCount);
        uint baseVertexIndex = 0;

        while (baseVertexIndex < restBufferCount) {
            // Each later chunk starts one vertex back so it repeats the previous chunk's last
            // point and the strips join. For example, 150 points with closure give 151. The first
            // chunk draws 0..99, and the second backs up to 99 and draws 52 vertices: 99..149,
            // then 150 wrapping to 0.
            if (baseVertexIndex != 0) {
                // 前回の終点から続けて描画する
                --baseVertexIndex;
            }
            uint readBufferCount = Math.Min(
                restBufferCount - baseVertexIndex, bufferSize);

            // readBufferCount never exceeds bufferSize, which is at most BufferCount, so the
            // pointer writes stay inside the mapped buffer.
            IntPtr p = this.vertexBuffer.Map(context, false);
            Vector2* buffer = (Vector2*)p.ToPointer();
            for (int idx = 0; idx < readBufferCount; ++idx) {
                *buffer = GeometryConverter.ToDirect3D(vertices[(baseVertexIndex + idx) % vertices.Length]);
                ++buffer;
            }
            this.vertexBuffer.Unmap(context);

            context.Draw(readBufferCount, 0);
            baseVertexIndex += readBufferCount;
        }
    }

    private void OnDraw(
        UInt32 fillColor, UInt32 edgeColor, GeometryVector2[] vertices, bool closure)
    {
        this.SetupEffect();
        DeviceContext context = this.Context.D3d11Context;

        PolylineConstants cb;
        cb = new PolylineConstants();
        cb.StartColor = ColorConverter.ToDirect3DColor(fillColor);
        cb.EndColor = ColorConverter.ToDirect3DColor(edgeColor);
        this.constantBuffer.SetData(context, cb);

        // ステート設定
        var vertexBuffers = new VertexBuffer[1] { this.vertexBuffer.Buffer };
        context.IA.SetVertexBuffers(0, vertexBuffers);
        context.IA.InputLayout = this.inputLayout;

        // A zero edge color returns after the constants and input state are set, so nothing is
        // drawn. Otherwise only the edge pass runs, as a line strip.
        if (edgeColor == 0) {
            return;
        }

        this.edgePass.Apply(0, context);
        context.IA.PrimitiveTopology = PrimitiveTopology.LineStrip;
        this.OnDraw(vertices, closure);
    }

    public void Draw(UInt32 fillColor, UInt32 edgeColor,
        GeometryVector2[] vertices, bool closure)
    {
        // The context transform is activated before any setup or drawing.
        this.Context.ActivateTransform();
        this.OnDraw(fillColor, edgeColor, vertices, closure);
    }

    #region 定数バッファ用構造体

    [StructLayout(LayoutKind.Sequential)]
    private struct PolylineConstants
    {
        /// <summary>
        /// OnDraw fills these from fillColor and edgeColor respectively.
        /// </summary>
        public Color StartColor;
        public Color EndColor;
    }

    #endregion
}
