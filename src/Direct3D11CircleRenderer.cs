/*
 * Draws a circle on Direct3D 11 without vertex data: the center, radius and two colors go into a
 * dynamic constant buffer, and the effect named Circle runs two passes that each draw a single
 * point. The effect and its buffer are built on the first draw and bound together there, and
 * Refresh disposes both so that the next draw builds them again.
 */
using System;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

internal sealed class Direct3D11CircleRenderer : CircleRenderer
{
	[StructLayout(LayoutKind.Sequential)]
	private struct CircleVertex
	{
		public Vector2 Center;
		public float Radius;
		/// <summary>
		/// Pads the first 16 bytes (Center 8, Radius 4, padding 4) so that the colors start at
		/// offset 16, in line with HLSL constant buffer packing.
		/// </summary>
		private float PADDING_1;
		public Color InnerColor;
		public Color OuterColor;
	}

	private ConstantBuffer<CircleVertex> cb;
	private Effect ef;
	private EffectPass epL;
	private EffectPass epF;

	public Direct3D11CircleRenderer(ElementDrawFragmentContextDirect3D11 c)
		: base(c) { }

	private void InitDynamicBuffer()
	{
		var device = this.Context.D3d11Device;
		this.cb = new ConstantBuffer<CircleVertex>(device, true);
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

		this.InitDynamicBuffer();

		var device = this.Context.D3d11Device;
		var t = this.GetType();
		var name = "Circle";

		this.ef = ShaderUtility.CreateEffect(device, t, name, EffectFlags.None);
		this.epL = this.ef.Techniques[0].Passes[0];
		this.epF = this.ef.Techniques[0].Passes[1];

		// The dynamic buffer must exist before this binding, which is why InitDynamicBuffer runs
		// first.
		var c = this.ef.ConstantBuffers["TrendX.Standard2D.CircleCommonConstantBuffer"];
		var c2 = this.ef.ConstantBuffers["TrendX.Standard2D.CircleConstantBuffer"];

		c.ConstantBuffer = this.Context.CommonConstantBuffer;
		c2.ConstantBuffer = this.cb.Buffer;
		this.ef.Optimize();
	}

	public override void Refresh()
	{
		if (this.ef != null)
		{
			this.ef.Dispose();
			this.ef = null;
		}

		this.DestroyDynamicBuffer();
	}

	protected override void DrawCircle(uint lineColor, uint fillColor, Circle2D circle)
	{
		this.InitEffect();

		var c = this.Context.D3d11Context;

		var dynamicBuffer = new CircleVertex()
		{
			Center = GeometryConverter.ToDirect3D(circle.Center),
			Radius = (float)circle.Radius,
			InnerColor = ColorConverter.ToDirect3DColor(lineColor),
			OuterColor = ColorConverter.ToDirect3DColor(fillColor)
		};
		this.cb.SetData(c, dynamicBuffer);

		// No input layout or vertex buffer is bound, so the single point drawn by each pass
		// carries no vertex data.
		c.IA.InputLayout = null;
		c.IA.PrimitiveTopology = PrimitiveTopology.PointList;
		this.epL.Apply(0, c);
		c.Draw(1, 0);
		this.epF.Apply(0, c);
		c.Draw(1, 0);
	}
}
