/*
 * Draws filled, outlined circles with Direct3D 11 from one shared unit-circle mesh. The first
 * DrawCircle runs SetupEffect to build the buffers, effect passes and input layout, and later
 * calls reuse them while effect is non-null. Each draw uploads the center, radius and colors as
 * constants, then runs the fill pass as a triangle strip and the edge pass as a line strip.
 * Refresh disposes everything, so the next draw rebuilds it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Resources = CyteNo.TrendX.VisualModel.Elements.Standard2D.Resources;

internal sealed class CircleDrawer : CircleRenderer
{
    /// <summary>
    /// Point count of the circle approximation. The fill draws 64 indices and the edge draws 65,
    /// and the edge indices are UInt16, so the count must stay below 65535.
    /// </summary>
    private const int CirclePolygonCount = 64;

    private VertexBuffer<Vector2> vertexBuffer;
    private IndexBuffer<UInt16> fillIndexBuffer;
    private IndexBuffer<UInt16> edgeIndexBuffer;
    private ConstantBuffer<CircleConstants> constantBuffer;
    private InputLayout inputLayout;
    private Effect effect;
    private EffectPass fillPass;
    private EffectPass edgePass;

    #region Methods

    public CircleDrawer(ElementDrawFragmentContextDirect3D11 context)
        : base(context)
    {
    }

    private void CreateGeometryBuffers()
    {
        D3DDevice device = this.Context.D3d11Device;

        // A radius-1 circle at the origin. Each draw passes its own center and radius as constants
        // instead of changing this mesh.
        Circle2D circle = new Circle2D(0.0, 0.0, 1.0);
        var polygon = circle.GetPseudoPolygon(CirclePolygonCount);

        var vertices = polygon.Points.Select(GeometryConverter.ToDirect3D).ToArray();
        // The indices zigzag in from both ends so that a triangle strip covers the polygon: 0, 63,
        // 1, 62, ..., 31, 32. After 31 is written, fillLeft becomes 32 and 32 is written from the
        // right. fillRight then drops to 31 and the loop stops with all 64 slots filled.
        var fillIndices = new UInt16[CirclePolygonCount];
        UInt16 fillLeft = 0, fillRight = CirclePolygonCount - 1;
        for (int idx = 0; ; ) {
            fillIndices[idx++] = fillLeft;
            if (++fillLeft > fillRight) {
                break;
            }
            fillIndices[idx++] = fillRight;
            if (--fillRight < fillLeft) {
                break;
            }
        }

        // Indices 0..64 with the last one set to 0 give 0, 1, ..., 63, 0, which closes the outline
        // back at the first point.
        var edgeIndices = Enumerable.Range(0, CirclePolygonCount + 1)
            .Select(idx => (UInt16)idx).ToArray();
        edgeIndices[edgeIndices.Length - 1] = 0;

        this.vertexBuffer = new VertexBuffer<Vector2>(device, vertices);
        this.fillIndexBuffer = new IndexBuffer<UInt16>(device, fillIndices);
        this.edgeIndexBuffer = new IndexBuffer<UInt16>(device, edgeIndices);
    }

    private void DestroyGeometryBuffers()
    {
        if (this.vertexBuffer != null) {
            this.vertexBuffer.Dispose();
            this.vertexBuffer = null;
        }
        if (this.fillIndexBuffer != null) {
            this.fillIndexBuffer.Dispose();
            this.fillIndexBuffer = null;
        }
        if (this.edgeIndexBuffer != null) {
            this.edgeIndexBuffer.Dispose();
            this.edgeIndexBuffer = null;
        }
    }

    private void CreateConstantBuffer()
    {
        D3DDevice device = this.Context.D3d11Device;
        this.constantBuffer = new ConstantBuffer<CircleConstants>(device, true);
    }

    private void DestroyResources()
    {
        if (this.constantBuffer != null) {
            this.constantBuffer.Dispose();
            this.constantBuffer = null;
        }
    }

    /// <summary>
    /// The effect field is the only guard, so Refresh must null it for the buffers to be rebuilt.
    /// constantBuffer must exist before it is bound to the effect below.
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
            Resources.CircleShader,
            EffectFlags.None);

        this.fillPass = this.effect.Techniques[0].Passes[0];
        this.edgePass = this.effect.Techniques[0].Passes[1];

        // The effect's constant buffers are looked up by name. The common one is bound to the
        // context's shared buffer, and the special one to this instance's buffer that DrawCircle
        // fills.
        var commonCB = this.effect.ConstantBuffers[Resources.CommonConstantBufferName];
        var circleCB = this.effect.ConstantBuffers[Resources.SpecialConstantBufferName];

        // targetにバッファを関連付け
        commonCB.ConstantBuffer = this.Context.CommonConstantBuffer;
        circleCB.ConstantBuffer = this.constantBuffer.Buffer;

        this.effect.Optimize();

        var elements = new InputElementDescription[1] {
            new InputElementDescription {
                SemanticName = Resources.PositionSemantics,
                Format = Format.R32G32_Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            }};
        // The layout is built from the fill pass's input signature but is also used for the edge
        // pass. It describes one two-float position per vertex.
        var passDesc = this.fillPass.Description;
        this.inputLayout = device.CreateInputLayout(
            elements,
            passDesc.IAInputSignature,
            passDesc.IAInputSignatureSize);
    }

    /// <summary>
    /// Leaves every field null, so it can run repeatedly and the next DrawCircle recreates
    /// everything.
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

    /// <summary>
    /// The vertex buffer and layout are bound once for both passes, and only the index buffer and
    /// topology change between them. The edge is drawn after the fill.
    /// </summary>
    protected override void DrawCircle(UInt32 fillColor, UInt32 edgeColor, Circle2D shape)
    {
        this.SetupEffect();

        DeviceContext context = this.Context.D3d11Context;

        CircleConstants cb;
        cb = new CircleConstants();
        cb.Center = GeometryConverter.ToDirect3D(shape.Center);
        cb.Radius = (float)shape.Radius;
        cb.InnerColor = ColorConverter.ToDirect3DColor(fillColor);
        cb.OuterColor = ColorConverter.ToDirect3DColor(edgeColor);
        this.constantBuffer.SetData(context, cb);

        // ステート設定
        var vertexBuffers = new VertexBuffer[1] { this.vertexBuffer.Buffer };
        var fillIndexBuffer = this.fillIndexBuffer.Buffer;
        var edgeIndexBuffer = this.edgeIndexBuffer.Buffer;
        context.IA.SetVertexBuffers(0, vertexBuffers);
        context.IA.InputLayout = this.inputLayout;

        // フィル描画
        this.fillPass.Apply(0, context);
        context.IA.IndexBuffer = fillIndexBuffer;
        context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
        context.DrawIndexed(CirclePolygonCount, 0, 0);

        // 線描画
        this.edgePass.Apply(0, context);
        context.IA.IndexBuffer = edgeIndexBuffer;
        context.IA.PrimitiveTopology = PrimitiveTopology.LineStrip;
        context.DrawIndexed(CirclePolygonCount + 1, 0, 0);
    }

    #endregion

    #region 定数バッファ用構造体

    [StructLayout(LayoutKind.Sequential)]
    private struct CircleConstants
    {
        public Vector2 Center;
        public float Radius;
        /// <summary>
        /// After Center (two floats) and Radius, this pads to 16 bytes so that InnerColor starts on
        /// the next 16-byte boundary of the shader constant buffer.
        /// </summary>
        private float Padding0;
        public Color InnerColor;
        public Color OuterColor;
    }

    #endregion
}
