/*
 * Draws one line segment on Direct3D 11: the line's Origin, its Vector and the color go into a
 * dynamic constant buffer, and a fixed two-vertex buffer supplies one scalar for each end. The
 * Line effect, its pass, the input layout and both buffers are built together on the first draw,
 * and Refresh disposes all of them so that the next draw rebuilds them.
 */
using System;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

internal sealed class Direct3D11LineDrawer : LineDrawFragmentBase
{
	[StructLayout(LayoutKind.Sequential)]
	private struct LineVertex
	{
		public Vector2 Start;
		public Vector2 End;
		/// <summary>
		/// Start and End fill the first 16 bytes, so Color begins at offset 16 without padding.
		/// </summary>
		public Color Color;
	}

	private VertexBuffer<float> vb;
	private ConstantBuffer<LineVertex> cb;
	private InputLayout il;
	private Effect ef;
	private EffectPass ep;

	public Direct3D11LineDrawer(ElementDrawFragmentContextDirect3D11 c)
		: base(c) { }

	private void InitBuffer()
	{
		var device = this.Context.D3d11Device;
		// Each vertex holds only 0 or 1, which marks which end it is; the coordinates come from
		// the constant buffer.
		this.vb = new VertexBuffer<float>(device, new float[] { 0f, 1f });
	}

	private void DestroyBuffer()
	{
		if (this.vb != null)
		{
			this.vb.Dispose();
			this.vb = null;
		}
	}

	private void InitDynamicBuffer()
	{
		var device = this.Context.D3d11Device;
		this.cb = new ConstantBuffer<LineVertex>(device, true);
	}

	private void DestroyDynamicBuffer()
	{
		if (this.cb != null)
		{
			this.cb.Dispose();
			this.cb = null;
		}
	}

	private void InitEffect()
	{
		if(this.ef != null) return;

		this.InitBuffer();
		this.InitDynamicBuffer();

		var device = this.Context.D3d11Device;
		var t = this.GetType();
		var name = "Line";

		this.ef = ShaderUtility.CreateEffect(device, t, name, EffectFlags.None);
		this.ep = this.ef.Techniques[0].Passes[0];

		var c = this.ef.ConstantBuffers["TrendX.Standard2D.LineCommonConstantBuffer"];
		var c2 = this.ef.ConstantBuffers["TrendX.Standard2D.LineConstantBuffer"];

		c.ConstantBuffer = this.Context.CommonConstantBuffer;
		c2.ConstantBuffer = this.cb.Buffer;
		this.ef.Optimize();

		// Describes that single 32-bit float per vertex; the semantic name must match the pass's
		// input signature, or CreateInputLayout fails.
		var ied = new InputElementDescription[]
		{
			new InputElementDescription()
			{
				SemanticName = "TRENDX_POSITION",
				Format = Format.R32Float,
				AlignedByteOffset = Direct3DConstants.AppendAlignedElement
			}
		};

		var epd = this.ep.Description;

		// The layout is made from the signature of pass 0, so it is rebuilt whenever the effect
		// is.
		this.il =
			device.CreateInputLayout(ied, epd.IAInputSignature, epd.IAInputSignatureSize);
	}

	public override void Refresh()
	{
		if (this.ef != null)
		{
			this.ef.Dispose();
			this.ef = null;
		}

		if (this.il != null)
		{
			this.il.Dispose();
			this.il = null;
		}

		this.DestroyDynamicBuffer();
		this.DestroyBuffer();
	}

	protected override void DrawLineCore(uint color, Line2D line)
	{
		this.InitEffect();

		var c = this.Context.D3d11Context;

		var dynamicBuffer = new LineVertex()
		{
			Start = GeometryConverter.ToDirect3D(line.Origin),
			End = GeometryConverter.ToDirect3D(line.Vector),
			Color = ColorConverter.ToDirect3DColor(color)
		};
		this.cb.SetData(c, dynamicBuffer);

		// Slot 0, LineList and a count of 2 draw one segment from the two buffered vertices.
		c.IA.SetVertexBuffers(0, new[] { this.vb.Buffer });
		c.IA.InputLayout = this.il;
		this.ep.Apply(0, c);
		c.IA.PrimitiveTopology = PrimitiveTopology.LineList;
		c.Draw(2, 0);
	}
}
