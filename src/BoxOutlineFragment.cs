/*
 * Draws a Rect3D region in two passes, a filled triangle-list pass and an outline line-list pass,
 * both indexing the render context's shared unit vertex buffer. GPU objects are built on the first
 * DrawRect by InvalidateResource, whose effect field serves as the "already loaded" flag.
 * ReleaseResources disposes them and nulls the fields, so the next draw rebuilds them. Each draw
 * writes the rect's origin, size and two colors into a per-model constant buffer, which the shader
 * reads alongside the context's common constants.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Rect3D = CyteNo.TrendX.Math.Geometry3D.Rect3D;

sealed class BoxOutlineFragment : RectDrawer
{

    /// <summary>
    /// Index list for the fill pass, drawn as a triangle list; its Length is also the count passed
    /// to DrawIndexed, so changing the entries needs no other edit.
    /// </summary>
    static readonly byte[] indices0 = new byte[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
    /// <summary>
    /// Index list for the outline pass, drawn as a line list, so entries pair up as segments and
    /// the count must stay even.
    /// </summary>
    static readonly byte[] indices1 = new byte[] { 0, 1, 1, 3, 3, 2, 2, 0, 0, 4, 1, 5, 3, 7, 2, 6, 4, 5, 5, 7, 7, 6, 6, 4 };

    IndexBuffer<ushort> buffer0, buffer1;
    ConstantBuffer<BoxConstants> cbuffer;

    Effect effect;
    EffectPass pass0, pass1;
    InputLayout layout;

    public BoxOutlineFragment(ElementDrawFragmentContextDirect3D11 drawingContext) : base(drawingContext) { }

    /// <summary>
    /// Builds every GPU object once and returns at once while effect is set, so ReleaseResources
    /// must release and null all of them together for a rebuild to happen.
    /// </summary>
    private unsafe void InvalidateResource()
    {
        if (this.effect != null)
        {
            return;
        }

        D3DDevice device = base.Context.D3d11Device;

        // The byte tables are widened to ushort because the index buffers are typed
        // IndexBuffer<ushort>.
        ushort[] idx0 = BoxOutlineFragment.indices0.Select(idx => (ushort)idx).ToArray();
        ushort[] idx1 = BoxOutlineFragment.indices1.Select(idx => (ushort)idx).ToArray();
        this.buffer0 = new IndexBuffer<ushort>(device, idx0);
        this.buffer1 = new IndexBuffer<ushort>(device, idx1);
        this.cbuffer = new ConstantBuffer<BoxConstants>(device, true);

        Type type = this.GetType();
        string typeName = type.FullName;

        // Pass 0 is used for the fill and pass 1 for the outline in DrawRect.
        this.effect = ShaderUtility.CreateEffect(device, type, typeName, EffectFlags.None);
        this.pass0 = this.effect.Techniques[0].Passes[0];
        this.pass1 = this.effect.Techniques[0].Passes[1];

        EffectConstantBuffer effectCBuffer0 = this.effect.ConstantBuffers["Common"];
        EffectConstantBuffer effectCBuffer1 = this.effect.ConstantBuffers["cbPerModel"];

        // Both the shared context buffer and this instance's cbuffer are bound before Optimize
        // runs.
        effectCBuffer0.ConstantBuffer = base.Context.CommonConstantBuffer;
        effectCBuffer1.ConstantBuffer = this.cbuffer.Buffer;

        this.effect.Optimize();

        InputElementDescription[] layoutDescription = new InputElementDescription[] 
        {
            new InputElementDescription() { SemanticName=typeName, Format=Format.R32G32B32Float, AlignedByteOffset=Direct3DConstants.AppendAlignedElement },
        };

        // The layout is created against pass 0's input signature only; pass 1 reuses it in
        // DrawRect, so that pass's vertex input must match.
        PassDescription passDesc = this.pass0.Description;
        this.layout = device.CreateInputLayout(layoutDescription, passDesc.IAInputSignature, passDesc.IAInputSignatureSize);
    }

    public override void ReleaseResources()
    {
        if (this.layout != null)
        {
            this.layout.Dispose();
            this.layout = null;
        }

        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }

        if (this.cbuffer != null)
        {
            this.cbuffer.Dispose();
            this.cbuffer = null;
        }

        if (this.buffer0 != null)
        {
            this.buffer0.Dispose();
            this.buffer0 = null;
        }

        if (this.buffer1 != null)
        {
            this.buffer1.Dispose();
            this.buffer1 = null;
        }
    }

    /// <summary>
    /// Loads resources if needed and uploads the rect's constants. It then issues two indexed draws
    /// over the unit vertex buffer: the fill with pass 0 and the outline with pass 1.
    /// </summary>
    protected unsafe override void DrawRect(uint fillColor, uint lineColor, Rect3D rect)
    {
        this.InvalidateResource();

        DeviceContext deviceContext = base.Context.D3d11Context;
        DeviceRenderContext renderContext = base.Context.RenderContext;

        BoxConstants value = new BoxConstants()
        {
            Origin = rect.Origin.ToDirect3D(),
            Size = rect.Size.ToDirect3D(),
            FillColor = fillColor.ToDirect3DColor(),
            LineColor = lineColor.ToDirect3DColor(),
        };
        // The upload comes before both draws, so each pass sees this rect's values.
        this.cbuffer.SetData(deviceContext, value);

        //  頂点バッファを作成
        VertexBuffer[] vBuffers = new VertexBuffer[] { renderContext.UnitVertexBuffer3.Buffer };
        Microsoft.WindowsAPICodePack.DirectX.Direct3D11.IndexBuffer iBuffer0 = this.buffer0.Buffer;
        Microsoft.WindowsAPICodePack.DirectX.Direct3D11.IndexBuffer iBuffer1 = this.buffer1.Buffer;

        deviceContext.IA.SetVertexBuffers(0, vBuffers);
        deviceContext.IA.InputLayout = this.layout;
        // Vertex buffer and layout stay bound across both draws; only the pass, the index buffer
        // and the topology change.
        this.pass0.Apply(0, deviceContext);

        deviceContext.IA.IndexBuffer = iBuffer0;
        deviceContext.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.TriangleList;
        deviceContext.DrawIndexed((uint)BoxOutlineFragment.indices0.Length, 0, 0);

        this.pass1.Apply(0, deviceContext);
        deviceContext.IA.IndexBuffer = iBuffer1;
        deviceContext.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.LineList;
        deviceContext.DrawIndexed((uint)BoxOutlineFragment.indices1.Length, 0, 0);
    }

    /// <summary>
    /// Each Vector3 is followed by a float pad so the next field starts on a 16-byte boundary, as
    /// HLSL constant-buffer packing requires.
    /// </summary>
    struct BoxConstants
    {
        public Vector3 Origin;
        float pad0;
        public Vector3 Size;
        float pad1;
        public Color FillColor;
        public Color LineColor;
    }

}
