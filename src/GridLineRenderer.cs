/*
 * Renders a grid's graduations as Direct3D 11 line lists. Draw creates the effect, buffers and
 * input layout on first use. When NeedsUpdate reports a change of the plane matrix, Draw rebuilds
 * the vertex data, then issues one draw call per batch. ArrangeVertices gathers lines from up to
 * five graduations of the first snap-grid area through Arrange. Arrange records each graduation as
 * a LineBatch with its own transform and tint, and ArrangeVertices writes two vertices per line
 * into one shared vertex buffer. Release frees the owned GPU resources, so the next Draw creates
 * them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Color = CyteNo.TrendX.Graphics.Direct3D.Color;
using Matrix = CyteNo.TrendX.Graphics.Direct3D.Matrix;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

/// <summary>
/// Direct3D11 表示デバイスにおけるグリッド線の描画を提供します。
/// </summary>
internal sealed class GridLineRenderer : GridRendererBase
{
    /// <summary>
    /// Starting capacity of the vertex buffer, in vertices; at two vertices per line, 1000 lines
    /// fit before the buffer is replaced.
    /// </summary>
    private const int MaxVertexCount = 2000;

    private VertexBuffer<Vector2> vertexBuffer;
    private ConstantBuffer<LineConstants> constantBuffer;
    private Effect effect;
    private EffectPass pass;
    private InputLayout il;

    /// <summary>
    /// Batches from the last arrange, each pointing at a run of lines in the vertex buffer;
    /// ArrangeVertices fills this list and Draw reads it.
    /// </summary>
    private List<LineBatch> arrangedData;

    private void Arrange(
        GridSnapshot source,
        GridArea area, GridGraduation grad,
        Rect3D clippingBounds,
        List<Line2D> attachTo)
    {
        // None and Dot graduations add neither lines nor a batch.
        switch (grad.Type)
        {
            case GridGraduationType.None:
            case GridGraduationType.Dot:
                return;
        }

        // 変形行列。
        var m = this.GetGraduationMatrix(source, area, grad);
        // 間隔。
        var interval = grad.Interval;
        // The step direction comes from dir, so both interval components are made non-negative
        // here.
        interval.X = Math.Abs(interval.X);
        interval.Y = Math.Abs(interval.Y);
        // 無限大かどうか。
        var isInfinity = grad.IsInfinity;
        Line2D ymLine, xmLine;
        int dir, vstart, vend, hstart, hend;
        // Supplies the template lines and inclusive index ranges; a start of int.MinValue means no
        // lines in that direction.
        this.GetGraduationRange(
            source, area, grad, interval, isInfinity, clippingBounds,
            out ymLine, out xmLine, out dir, out vstart, out vend, out hstart, out hend);
        // StartVertex is the number of lines already gathered, not a vertex index; a batch that
        // follows 3 lines begins at vertex 6 once Draw doubles it.
        var arranged = new LineBatch()
        {
            Constants = new LineConstants()
            {
                Transform = m.ToDirect3D(),
                Tint = grad.Color.ToDirect3D(),
            },
            StartVertex = attachTo.Count,
            VertexCount = 0,
        };
        if (vstart != int.MinValue)
        {
            // The range is inclusive, so vstart -2 and vend 2 give 5 lines.
            arranged.VertexCount += vend - vstart + 1;
            for (int v = vstart; v <= vend; v++)
            {
                var line = ymLine;
                // For an infinite graduation, every pass of the loop adds the template line
                // without an offset.
                if (!isInfinity)
                {
                    // 水平軸からのオフセットを上間隔乗算で求める。
                    line.Origin.Y += interval.Y * dir * v;
                }
                attachTo.Add(line);
            }
        }
        if (hstart != int.MinValue)
        {
            arranged.VertexCount += hend - hstart + 1;
            for (int h = hstart; h <= hend; h++)
            {
                var line = xmLine;
                if (!isInfinity)
                {
                    // 垂直軸からのオフセットを左間隔乗算で求める。
                    line.Origin.X += interval.X * dir * h;
                }
                attachTo.Add(line);
            }
        }
        // Empty batches are dropped, so Draw returns early when no graduation produced lines.
        if (arranged.VertexCount != 0)
            this.arrangedData.Add(arranged);
    }

    private unsafe void ArrangeVertices(
        ElementDrawFragmentContextDirect3D11 context)
    {
        List<Line2D> lines = new List<Line2D>();
        var source = context.GridSource;
        var gridArea = source.SnapGrid.Areas[0];
        // Only the first five graduations are drawn.
        var gradsToDraw = gridArea.Graduations.Take(5);
        var bounds = source.EditArea;

        if (this.arrangedData == null)
            this.arrangedData = new List<LineBatch>();
        else
            this.arrangedData.Clear();

        foreach (var grads in gradsToDraw)
            this.Arrange(source, gridArea, grads, bounds, lines);

        var dc = context.D3d11Context;
        // The test is against MaxVertexCount rather than the current capacity, so every arrange
        // needing more than 2000 vertices replaces the buffer with one of exactly the needed size.
        if (lines.Count * 2 > MaxVertexCount)
        {
            // 線が入りきらなければ、全部が入る頂点バッファに作り直す。
            this.vertexBuffer.Dispose();
            this.vertexBuffer = new VertexBuffer<Vector2>(
                context.D3d11Device, (uint)lines.Count * 2, false, true);
        }
        // Start and then End are written for each line, which matches the LineList topology set in
        // Draw; the buffer must be unmapped before it is drawn.
        var pDest = (Vector2*)this.vertexBuffer.Map(dc, false).ToPointer();

        foreach (var line in lines)
        {
            *pDest++ = line.Start.ToDirect3D();
            *pDest++ = line.End.ToDirect3D();
        }

        this.vertexBuffer.Unmap(dc);
    }

    private void CreateOwnResources(
        ElementDrawFragmentContextDirect3D11 context)
    {
        // A non-null effect means all resources in this method already exist.
        if (this.effect != null)
            return;

        var d3 = context.D3d11Device;

        this.vertexBuffer = new VertexBuffer<Vector2>(
            d3, MaxVertexCount, false, true);
        this.constantBuffer = new ConstantBuffer<LineConstants>(d3, false);

        var t = this.GetType();
        this.effect = ShaderUtility.CreateEffect(
            d3, t, t.Name + ".fx", EffectFlags.None);
        this.pass = this.effect.Techniques[0].Passes[0];
        // "Common" is bound to the context's shared buffer and "cbPerModel" to this renderer's
        // buffer, which Draw refills for each batch.
        var constantBufferA = this.effect.ConstantBuffers["Common"];
        var constantBufferB = this.effect.ConstantBuffers["cbPerModel"];
        constantBufferA.ConstantBuffer = context.CommonConstantBuffer;
        constantBufferB.ConstantBuffer = this.constantBuffer.Buffer;
        this.effect.Optimize();

        var inputElements = new InputElementDescription[]
        {
            new InputElementDescription()
            {
                // Each vertex is a single float2 element whose semantic is the class name, and the
                // layout is checked against the pass's input signature.
                SemanticName = t.Name,
                Format = Format.Format_R32G32_Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            }
        };
        var signature = this.pass.Description.IAInputSignature;
        this.il = d3.CreateInputLayout(inputElements,
            signature, this.pass.Description.IAInputSignatureSize);
    }

    public override void Release()
    {
        if (this.il != null)
        {
            this.il.Dispose();
            this.il = null;
        }
        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }
        if (this.constantBuffer != null)
        {
            this.constantBuffer.Dispose();
            this.constantBuffer = null;
        }
        if (this.vertexBuffer != null)
        {
            this.vertexBuffer.Dispose();
            this.vertexBuffer = null;
        }
        base.Release();
    }

    protected override void Draw(
        ElementDrawFragmentContextDirect3D11 context)
    {
        this.CreateOwnResources(context);
        var dc = context.D3d11Context;
        var grids = context.GridSource;
        // When NeedsUpdate is false, the previous batches and buffer contents are drawn unchanged.
        if (this.NeedsUpdate(grids.PlaneMatrix))
            this.ArrangeVertices(context);

        if (this.arrangedData == null || this.arrangedData.Count == 0)
            return;

        dc.IA.SetVertexBuffers(0, new VertexBuffer[] { this.vertexBuffer.Buffer });
        dc.IA.InputLayout = this.il;
        dc.IA.PrimitiveTopology = PrimitiveTopology.LineList;
        this.pass.Apply(0, dc);
        foreach (var data in this.arrangedData)
        {
            this.constantBuffer.SetData(dc, data.Constants);
            // 各頂点分の線を描画する。
            var count = 2u * (uint)data.VertexCount;
            var start = 2u * (uint)data.StartVertex;
            dc.Draw(count, start);
        }
    }

    /// <summary>
    /// Field order and size must match the shader's cbPerModel buffer.
    /// </summary>
    private struct LineConstants
    {
        public Matrix Transform;
        public Color Tint;
    }

    private sealed class LineBatch
    {
        public LineConstants Constants;
        /// <summary>
        /// Holds the number of lines in the batch; Draw doubles it to get vertices.
        /// </summary>
        public int VertexCount;
        public int StartVertex;
    }
}
