/*
 * Draws batches of rotated rectangles through Direct3D 11, picking an implementation by the
 * device's feature level. GeometryRenderer.Create returns the modern renderer for feature level 10
 * or higher and the legacy one otherwise, and both share the render target's device, its immediate
 * context and a constant buffer handed in by the caller. The modern renderer builds its effect,
 * input layout and vertex buffer lazily on the first Draw, turns each rectangle into one vertex
 * and issues a single point-list draw. ReleaseResources drops those objects so the next Draw
 * rebuilds them, while DiscardBuffer only discards the vertex buffer's contents and keeps the
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D;



abstract class GeometryRenderer
{
    readonly DeviceRenderTargetContext _renderTarget;
    /// <summary>
    /// Constant buffer supplied by the caller; the modern renderer binds it to the effect's cb0
    /// slot instead of creating one of its own.
    /// </summary>
    readonly Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DBuffer _constantBuffer;

    public abstract void ReleaseResources();

    public abstract void DiscardBuffer();

    public abstract void Draw(IEnumerable<CyteNo.TrendX.Math.Geometry2D.RotatedRect2D> bounds);

    protected GeometryRenderer(DeviceRenderTargetContext rt, Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DBuffer buffer)
    {
        _renderTarget = rt;
        _constantBuffer = buffer;
    }

    public static GeometryRenderer Create(DeviceRenderTargetContext rt, Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DBuffer buffer)
    {
        var renderContext = rt.RenderContext;
        // Example: a device at feature level 10 or 11 gets ModernGeometryRenderer, while anything
        // below 10 falls back to LegacyGeometryRenderer.
        if (renderContext.FeatureLevel >= FeatureLevel.Ten)
            return new ModernGeometryRenderer(rt, buffer);

        return new LegacyGeometryRenderer(rt, buffer);
    }

    protected D3DDevice Device
    { get { return _renderTarget.D3d11Device; } }

    protected DeviceContext ImmediateContext
    { get { return _renderTarget.D3d11Context; } }

    protected Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DBuffer Buffer
    { get { return _constantBuffer; } }
}

sealed class ModernGeometryRenderer : GeometryRenderer
{
    /// <summary>
    /// Vertex capacity of the buffer created in Initialize, where each rectangle takes one vertex.
    /// </summary>
    const int MaxElementCount = 108;
    const uint Slot = 10; // 自仮定'InputSlot'


    VertexBuffer<RectVertex> _buffer;
    InputLayout _layout;
    Effect _effect;
    EffectPass _pass;

    /// <summary>
    /// Per-rectangle vertex whose fields are read in order by the input layout in Initialize:
    /// FRAGMENTORIGIN as four 32-bit floats, then FRAGMENTARGS as one, so the field order has to
    /// stay in step with that layout.
    /// </summary>
    struct RectVertex
    {
        readonly Vector2 _origin;
        readonly Vector2 _size;
        readonly float _angle;

        public RectVertex(CyteNo.TrendX.Math.Geometry2D.RotatedRect2D rect)
        {
            _origin = GeometryConverter.ToDirect3D(rect.Origin);
            _size = GeometryConverter.ToDirect3D(rect.Size);
            _angle = (float)rect.Angle;
        }
    }

    public ModernGeometryRenderer(DeviceRenderTargetContext rt, Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DBuffer buffer)
        : base(rt, buffer)
    { }

    void Initialize()
    {
        // _effect doubles as the initialized flag, so once ReleaseResources sets it to null the
        // next Draw recreates the buffer, effect, pass and layout.
        if (_effect != null)
            return;

        var d3d11Dev = Device;

        _buffer = new VertexBuffer<RectVertex>(d3d11Dev, MaxElementCount, false, true);

        var t = this.GetType();
        _effect = ShaderUtility.CreateEffect(d3d11Dev, t, @"Framework/TrendX.VisualModel/Shaders/Translate-Direct3D11.hlsl");

        _pass = _effect.Techniques[0].Passes[0];

        // Points the effect's cb0 at the base class's shared buffer rather than a buffer owned by
        // the effect.
        var constantBuffer = _effect.ConstantBuffers["cb0"];
        constantBuffer.ConstantBuffer = Buffer;
        _effect.Optimize();

        // The layout is checked against the input signature of the first pass of the first
        // technique, and both elements use Slot so they read from the single vertex buffer that
        // Draw binds there.
        _layout = d3d11Dev.CreateInputLayout(
            new[]
            {
                new InputElementDescription
					{
						SemanticName = "FRAGMENTORIGIN",
						SemanticIndex = 0,
						Format = Format.R32G32B32A32Float,
						InputSlot = Slot,
						AlignedByteOffset = Direct3DConstants.AppendAlignedElement
					},
                new InputElementDescription
					{
						SemanticName = "FRAGMENTARGS",
						SemanticIndex = 1,
						Format = Format.R32Float,
						InputSlot = Slot,
						AlignedByteOffset = Direct3DConstants.AppendAlignedElement
					}
            },
			_pass.Description.IAInputSignature, _pass.Description.IAInputSignatureSize);
    }

    public override void ReleaseResources()
    {
        if (_effect != null)
        {
            _effect.Dispose();
            _effect = null;
        }
        if (_layout != null)
        {
            _layout.Dispose();
            _layout = null;
        }
        if (_buffer != null)
        {
            _buffer.Dispose();
            _buffer = null;
        }
    }

    public override void DiscardBuffer()
    {
        if (_buffer != null)
            _buffer.Discard();
    }

    public override void Draw(IEnumerable<CyteNo.TrendX.Math.Geometry2D.RotatedRect2D> bounds)
    {
        Initialize();

        var context = ImmediateContext;

        // One vertex per rectangle; an empty sequence gives an empty array and a draw of zero
        // vertices.
        var data = bounds.Select(rect => new RectVertex(rect)) .ToArray();
        _buffer.SetData(context, data, false);

        // The vertex buffer is bound at Slot to match the layout, each rectangle goes out as one
        // point of a point list, and the pass is applied only after this input-assembler state is
        // set.
        context.IA.SetVertexBuffers(Slot, new[] { _buffer.Buffer });
        context.IA.InputLayout = _layout;
        context.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.PointList;
        _pass.Apply(0, context);

        context.Draw((uint)data.Length, 0);
    }

}
