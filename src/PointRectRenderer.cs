/*
 * Draws boxes given as Rect3D values by sending one point vertex per box to an effect created on
 * first use; each vertex carries the box's origin and size. Draw calls EnsureResources and binds
 * the vertex buffer, input layout and point-list topology. It then applies one of two passes and
 * streams the boxes through a fixed-size mapped buffer, issuing a draw each time the buffer fills.
 * ReleaseResources frees the GPU objects, and the next Draw rebuilds them.
 */
using System;
using System.Collections.Generic;
using CyteNo.TrendX.Graphics.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

sealed class PointRectRenderer : RectRendererBase
{
    /// <summary>
    /// Vertex buffer slot; the input layout elements and the SetVertexBuffers call in Draw must use
    /// the same value.
    /// </summary>
    private const uint InputSlot = 10;

    /// <summary>
    /// Capacity of the vertex buffer in points, which is also the most points sent in one draw
    /// call.
    /// </summary>
    private const int VertexCount = 100;

    private VertexBuffer<PointVertex> vertexBuffer;

    private InputLayout inputLayout;

    private Effect effect;

    private EffectPass firstPass;

    private EffectPass secondPass;

    public PointRectRenderer(DeviceRenderTargetContext m, D3DBuffer n)
        : base(m, n)
    {
    }

    private void EnsureResources()
    {
        // Only the effect marks whether resources exist; ReleaseResources nulls it, so a later
        // call rebuilds every object created here.
        if (this.effect != null)
            return;

        var device = base.Device;
        this.vertexBuffer = new VertexBuffer<PointVertex>(device, VertexCount, false, true);
        var type = this.GetType();
        var name = ModelViewControlDirect3D11.b("", 8);
        this.effect = ShaderUtility.CreateEffect(device, type, name, EffectFlags.None);

        this.firstPass = this.effect.Techniques[0].Passes[0];
        this.secondPass = this.effect.Techniques[0].Passes[1];

        // Points the effect's named constant buffer at the one shared through the base class, so
        // values written there reach the shader.
        var cb = this.effect.ConstantBuffers[ModelViewControlDirect3D11.b("", 8)];
        cb.ConstantBuffer = base.ConstantBuffer;

        this.effect.Optimize();

        // Two float3 elements with semantic indices 0 and 1, in the same order as the origin and
        // size fields of PointVertex.
        var elements = new[]
            {
                new InputElementDescription
                {
                    SemanticName = ModelViewControlDirect3D11.b("", 8),
                    SemanticIndex = 0,
                    Format = Format.R32G32B32_Float,
                    InputSlot = InputSlot,
                    AlignedByteOffset = Direct3DConstants.AppendAlignedElement
                },
                new InputElementDescription
                {
                    SemanticName = ModelViewControlDirect3D11.b("", 8),
                    SemanticIndex = 1,
                    Format = Format.R32G32B32_Float,
                    InputSlot = InputSlot,
                    AlignedByteOffset = Direct3DConstants.AppendAlignedElement
                }
            };

        // The layout is built against the first pass's input signature and is also used when Draw
        // applies the second pass.
        var ps = this.firstPass.Description;
        this.inputLayout = device.CreateInputLayout(
            elements,
            ps.IAInputSignature,
            ps.IAInputSignatureSize);
    }

    public override void ReleaseResources()
    {
        // Disposes each object that exists and nulls its field, so repeated calls do nothing
        // further.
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
        if (this.vertexBuffer != null)
        {
            ((IDisposable)this.vertexBuffer).Dispose();
            this.vertexBuffer = null;
        }
    }

    /// <summary>
    /// Laid out as six floats, origin then size, each converted from the rect through
    /// GeometryConverter.
    /// </summary>
    private struct PointVertex
    {
        private readonly Vector3 origin;

        private readonly Vector3 size;

        public PointVertex(Rect3D rect)
        {
            this.origin = GeometryConverter.ToDirect3D(rect.Origin);
            this.size = GeometryConverter.ToDirect3D(rect.Size);
        }
    }

    public override unsafe void Draw(IEnumerable<Rect3D> rects, bool alternate)
    {
        this.EnsureResources();
        var context = base.ImmediateContext;

        // A true alternate selects the effect's second pass; otherwise the first pass is used.
        EffectPass pass = alternate ? this.secondPass : this.firstPass;

        context.IA.SetVertexBuffers(InputSlot, new[] { ((RawVertexBuffer)this.vertexBuffer).Buffer });
        context.IA.InputLayout = this.inputLayout;
        context.IA.PrimitiveTopology = PrimitiveTopology.PointList;

        pass.Apply(0u, context);

        int count = 0;
        var data = ((RawVertexBuffer)this.vertexBuffer).Map(context, false);
        var vertex = (PointVertex*)data.ToPointer();
        foreach (var rect in rects)
        {
            // When the buffer holds VertexCount points, it is unmapped, drawn and mapped again
            // before writing continues. For example, 250 rects give draws of 100, 100 and 50
            // points.
            if (count == VertexCount)
            {
                ((RawVertexBuffer)this.vertexBuffer).Unmap(context);
                context.Draw((uint)count, 0u);
                count = 0;
                vertex = (PointVertex*)((RawVertexBuffer)this.vertexBuffer).Map(context, false).ToPointer();
            }
            *vertex = new PointVertex(rect);
            vertex++;
            count++;
        }
        ((RawVertexBuffer)this.vertexBuffer).Unmap(context);

        // Draws the points that remain; with no rects this is a draw of zero vertices.
        context.Draw((uint)count, 0u);
    }
}
