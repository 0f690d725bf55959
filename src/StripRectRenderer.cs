/*
 * Draws boxes given as Rect3D values by expanding each one into its eight corner positions on the
 * CPU and drawing them as an indexed triangle strip. Draw calls EnsureResources, builds the full
 * corner array, binds the buffers, layout and topology, and applies one of two passes. It then
 * uploads the array in chunks and issues one indexed draw per box, moving the base vertex on by
 * eight each time. ReleaseResources frees the GPU objects, and the next Draw rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

sealed class StripRectRenderer : RectRendererBase
{
    private const uint InputSlot = 10;

    /// <summary>
    /// 800 vertices, a multiple of eight, so each chunk holds exactly 100 whole boxes.
    /// </summary>
    private const int VertexCount = 5 * 20 * 8;

    /// <summary>
    /// One unit (x, y, z) offset per corner: bit 0 of the corner index sets x, bit 1 sets y and bit
    /// 2 sets z.
    /// </summary>
    private static readonly sbyte[] CornerOffsets = new sbyte[]
        {
            0, 0, 0,
            1, 0, 0,
            0, 1, 0,
            1, 1, 0,
            0, 0, 1,
            1, 0, 1,
            0, 1, 1,
            1, 1, 1
        };

    /// <summary>
    /// 24 indices into the eight corners of one box, in groups of four. The same indices serve
    /// every box because Draw shifts the base vertex.
    /// </summary>
    private static readonly byte[] StripIndices = new byte[]
        {
            0, 4, 2, 6,
            1, 3, 5, 7,
            1, 5, 0, 4,
            3, 2, 7, 6,
            0, 2, 1, 3,
            4, 5, 6, 7
        };

    private VertexBuffer<PositionVertex> vertexBuffer;

    private IndexBuffer<ushort> indexBuffer;

    private InputLayout inputLayout;

    private Effect effect;

    private EffectPass firstPass;

    private EffectPass secondPass;

    public StripRectRenderer(DeviceRenderTargetContext m, D3DBuffer n)
        : base(m, n)
    {
    }

    private void EnsureResources()
    {
        // Only the effect marks whether resources exist; after ReleaseResources nulls it, every
        // object below is created again.
        if (this.effect != null)
            return;

        var device = base.Device;
        this.vertexBuffer = new VertexBuffer<PositionVertex>(device, VertexCount, false, true);

        // Copy data to index buffer
        var indices = StripIndices.Select(_ => (ushort)_).ToArray();
        this.indexBuffer = new IndexBuffer<ushort>(device, indices);

        var type = this.GetType();
        var name = ModelViewControlDirect3D11.b("", 5);
        this.effect = ShaderUtility.CreateEffect(device, type, name, EffectFlags.None);

        this.firstPass = this.effect.Techniques[0].Passes[0];
        this.secondPass = this.effect.Techniques[0].Passes[1];

        // Binds the effect's named constant buffer to the buffer shared through the base class.
        var cb = this.effect.ConstantBuffers[ModelViewControlDirect3D11.b("", 5)];
        cb.ConstantBuffer = base.ConstantBuffer;

        this.effect.Optimize();

        var elements = new[]
            {
                new InputElementDescription
                {
                    SemanticName = ModelViewControlDirect3D11.b("", 5),
                    Format = Format.R32G32B32_Float,
                    InputSlot = InputSlot,
                    AlignedByteOffset = Direct3DConstants.AppendAlignedElement
                }
            };

        // The single-element layout is built against the first pass's signature and is also used
        // with the second pass.
        var ps = this.firstPass.Description;
        this.inputLayout = device.CreateInputLayout(
            elements,
            ps.IAInputSignature,
            ps.IAInputSignatureSize);
    }

    /// <summary>
    /// Disposes each object that exists and nulls its field, so repeated calls do nothing further.
    /// </summary>
    public override void ReleaseResources()
    {
        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }
        if (this.inputLayout != null)
        {
            ((IDisposable)this.inputLayout).Dispose();
            this.inputLayout = null;
        }
        if (this.vertexBuffer != null)
        {
            ((IDisposable)this.vertexBuffer).Dispose();
            this.vertexBuffer = null;
        }
        if (this.indexBuffer != null)
        {
            ((IDisposable)this.indexBuffer).Dispose();
            this.indexBuffer = null;
        }
    }

    private struct PositionVertex
    {
        private readonly Vector3 position;

        public PositionVertex(float x, float y, float z)
        {
            this.position = new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Scales each corner offset by the rect's size and adds the origin. For example, corner 5 has
    /// offsets (1, 0, 1) and becomes (Origin.X + Size.X, Origin.Y, Origin.Z + Size.Z).
    /// </summary>
    private static IEnumerable<PositionVertex> CreateVertices(Rect3D rect)
    {
        var ss = new PositionVertex[CornerOffsets.Length / 3];

        for (int i = 0; i < ss.Length; i++)
        {
            var my = CornerOffsets[3 * i];
            var mz = CornerOffsets[3 * i + 1];
            var nz = CornerOffsets[3 * i + 2];

            var mx = (float)rect.Origin.X + (float)rect.Size.X * my;
            var ny = (float)rect.Origin.Y + (float)rect.Size.Y * mz;
            var nx = (float)rect.Origin.Z + (float)rect.Size.Z * nz;

            ss[i] = new PositionVertex(mx, ny, nx);
        }

        return ss;
    }

    public override void Draw(IEnumerable<Rect3D> rects, bool alternate)
    {
        this.EnsureResources();
        var context = base.ImmediateContext;

        // All boxes are expanded up front at eight vertices each, so the array length is always a
        // multiple of eight.
        var ss = rects.SelectMany(rect => CreateVertices(rect)).ToArray();

        EffectPass pass = alternate ? this.secondPass : this.firstPass;

        context.IA.SetVertexBuffers(InputSlot, new[] { ((RawVertexBuffer)this.vertexBuffer).Buffer });
        context.IA.IndexBuffer = ((RawIndexBuffer)this.indexBuffer).Buffer;
        context.IA.InputLayout = this.inputLayout;
        context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;

        pass.Apply(0u, context);

        // Uploads at most VertexCount vertices per chunk. For example, 250 rects give 2000
        // vertices, uploaded as 800, 800 and 400 and drawn as 100, 100 and 50 boxes.
        for (int start = 0; start < ss.Length; start += VertexCount)
        {
            int length = Math.Min(ss.Length - start, VertexCount);
            ((RawVertexBuffer)this.vertexBuffer).SetData(context, ss, (uint)start, (uint)length, false);
            for (int count = 0; count < length; count += 8)
            {
                // count is passed as the base vertex, so the shared indices address the box that
                // starts at that vertex within the chunk.
                context.DrawIndexed((uint)StripIndices.Length, 0u, count);
            }
        }
    }
}
