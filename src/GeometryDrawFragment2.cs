/*
 * Draws terminal shapes on a Direct3D 11 device from one vertex buffer that holds every geometry
 * returned by TerminalShapes.GetGeometries. The vertex buffer, the per-shape draw ranges, the
 * constant buffer, the effect and the input layout are built lazily on the first DrawTerminal call
 * through InitializeEffect, and Reset disposes them so the next draw rebuilds them. Each draw
 * writes position, rotation, scale and, for the pen overload, color into the constant buffer, then
 * picks a pass and draws one shape's sub-range. Pipeline bindings are reapplied only when the
 * context's SetGeometryMode returns true.
 */
using CyteNo.TrendX.Graphics.Direct3D.Interop;
using CyteNo.TrendX.Math;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.UI2D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using System;
using System.Linq;

internal sealed class GeometryDrawFragment2 : TerminalDrawFragment
{
	/// <summary>
	/// For each non-null geometry in order, its Primary points followed by its Secondary points.
	/// </summary>
	CyteNo.TrendX.Graphics.Direct3D11.VertexBuffer<CyteNo.TrendX.Graphics.Direct3D.Vector2> vertices;

	/// <summary>
	/// Indexed by the TerminalType value; a null geometry leaves a zeroed entry, so drawing it
	/// issues a draw of zero vertices.
	/// </summary>
	DrawRange[] segments;

	CyteNo.TrendX.Graphics.Direct3D11.ConstantBuffer<ConstantData> constBuffer;

	InputLayout inputLayout;

	/// <summary>
	/// Passes 0, 1 and 2 of technique 0 pair with the geometry modes 0, 1 and 2 that the
	/// DrawTerminal methods pass to SetGeometryMode.
	/// </summary>
	CyteNo.TrendX.Graphics.Direct3D11.Effect effect;
	CyteNo.TrendX.Graphics.Direct3D11.EffectPass fillPass;
	CyteNo.TrendX.Graphics.Direct3D11.EffectPass strokePass;
	CyteNo.TrendX.Graphics.Direct3D11.EffectPass clearTypeStrokePass;

	public GeometryDrawFragment2(ElementDrawFragmentContextDirect3D112D context) : base(context)
	{
	}

	/// <summary>
	/// Offsets accumulate in the same order the array was flattened: with Primary 4 and Secondary
	/// 6, then a null geometry, then Primary 3 and Secondary 5, the ranges are (0,4,4,6), all
	/// zeros, and (10,3,13,5).
	/// </summary>
	private void InitializeVertexBuffer()
	{
		if (this.vertices != null) return;
		var device = this.FragmentContext.D3d11Device;
		var geoms = TerminalShapes.GetGeometries();
		// This ordering must match the offset loop below, or the ranges would point at the wrong
		// vertices.
		var vertices = geoms.Where(geom => geom != null).SelectMany(geom => geom.Primary.Concat(geom.Secondary)).ToArray();
		this.vertices = new CyteNo.TrendX.Graphics.Direct3D11.VertexBuffer<CyteNo.TrendX.Graphics.Direct3D.Vector2>(device, vertices);
		this.segments = new DrawRange[geoms.Length];
		var vertexOffset = 0;
		for (var i = 0; i < geoms.Length; i++)
		{
			var geom = geoms[i];
			if (geom == null) continue;
			var outlineVertexCount = geom.Primary.Length;
			var strokeVertexCount = geom.Secondary.Length;
			var outlineVertexOffset = vertexOffset;
			var strokeVertexOffset = vertexOffset + outlineVertexCount;
			this.segments[i] = new DrawRange(outlineVertexOffset, outlineVertexCount, strokeVertexOffset, strokeVertexCount);
			vertexOffset += outlineVertexCount + strokeVertexCount;
		}
	}

	/// <summary>
	/// Only the buffer is released; segments stays until the next InitializeVertexBuffer call
	/// replaces it.
	/// </summary>
	private void TerminateVertexBuffer()
	{
		if (this.vertices == null) return;
		this.vertices.Dispose();
		this.vertices = null;
	}

	private void InitializeConstantBuffer()
	{
		if (this.constBuffer != null) return;
		var device = this.FragmentContext.D3d11Device;
		this.constBuffer = new CyteNo.TrendX.Graphics.Direct3D11.ConstantBuffer<ConstantData>(device, true);
	}

	private void TerminateConstantBuffer()
	{
		if (this.constBuffer == null) return;
		this.constBuffer.Dispose();
		this.constBuffer = null;
	}

	/// <summary>
	/// The buffers are created first because constBuffer.Buffer is bound to the effect's
	/// ConstBuffer below.
	/// </summary>
	private void InitializeEffect()
	{
		if (this.effect != null) return;
		this.InitializeVertexBuffer();
		this.InitializeConstantBuffer();
		var device = this.FragmentContext.D3d11Device;
		this.effect = CyteNo.TrendX.Graphics.Direct3D11.ShaderUtility.CreateEffect(device, this.GetType(), "Default");
		this.fillPass = this.effect.Techniques[0u].Passes[0u];
		this.strokePass = this.effect.Techniques[0u].Passes[1u];
		this.clearTypeStrokePass = this.effect.Techniques[0u].Passes[2u];
		var commonCBufferVariable = this.effect.ConstantBuffers["CommonBuffer"];
		var constBufferVariable = this.effect.ConstantBuffers["ConstBuffer"];
		commonCBufferVariable.ConstantBuffer = this.FragmentContext.CommonConstantBuffer;
		constBufferVariable.ConstantBuffer = this.constBuffer.Buffer;
		this.effect.Optimize();
		// InputSlot 1 must match the slot passed to SetVertexBuffers in the draw methods.
		var elements = new[] {
			new InputElementDescription {
				SemanticName = "POSITION",
				Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32G32Float,
				InputSlot = 1u,
				AlignedByteOffset = CyteNo.TrendX.Graphics.Direct3D11.Direct3DConstants.AppendAlignedElement
			}
		};
		// The layout is validated against the fill pass signature and is also used with both
		// stroke passes.
		var inputSignature = this.fillPass.Description;
		this.inputLayout = device.CreateInputLayout(elements, inputSignature.IAInputSignature, inputSignature.IAInputSignatureSize);
	}

	/// <summary>
	/// Disposes the effect and its layout before the buffers it references; later draws rebuild
	/// everything through InitializeEffect.
	/// </summary>
	public override void Reset()
	{
		this.effect?.Dispose();
		this.effect = null;
		this.inputLayout?.Dispose();
		this.inputLayout = null;
		this.TerminateConstantBuffer();
		this.TerminateVertexBuffer();
	}

	public override void DrawTerminal(ElementPenDirect3D112D brush, TerminalType outlineTerminal, CyteNo.TrendX.Math.Geometry.Vector2 position, double rotation, double scale)
	{
		this.InitializeEffect();
		var termIndex = (int)outlineTerminal;
		// Terminal values past the geometry table draw nothing.
		if (termIndex >= this.segments.Length) return;
		var segment = this.segments[termIndex];
		var context = this.FragmentContext.D3d11Context;
		var color = CyteNo.TrendX.Graphics.Direct3D.ColorConverter.ToDirect3DColor(brush.ForegroundColor);
		var constantBufferData = new ConstantData
		{
			Position = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter.ToDirect3D(position),
			Rotation = (float)rotation,
			Scale = (float)scale,
			Color = color
		};
		this.constBuffer.SetData(context, constantBufferData);
		this.FragmentContext.SetBlendMode(brush);
		var type = this.GetType();
		// Non-mirrored shapes draw their Primary run as a line strip with the fill pass; mirrored
		// ones draw their Secondary run as a triangle strip with the stroke pass.
		if (!TerminalShapes.IsMirroredAt(outlineTerminal))
		{
			// When this returns false, the draw relies on the input-assembler state and pass that
			// are already bound.
			if (this.FragmentContext.SetGeometryMode(type, 0u, null, false))
			{
				context.IA.SetVertexBuffers(1u, new[] { this.vertices.Buffer });
				context.IA.InputLayout = this.inputLayout;
				context.IA.PrimitiveTopology = PrimitiveTopology.LineStrip;
				this.fillPass.Apply(0u, context);
			}
			context.Draw(segment.OutlineVertexCount, segment.OutlineVertexOffset);
		}
		else
		{
			if (this.FragmentContext.SetGeometryMode(type, 1u, null, false))
			{
				context.IA.SetVertexBuffers(1u, new[] { this.vertices.Buffer });
				context.IA.InputLayout = this.inputLayout;
				context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
				this.strokePass.Apply(0u, context);
			}
			context.Draw(segment.StrokeVertexCount, segment.StrokeVertexOffset);
		}
	}

	public override void DrawTerminal(TerminalType outlineTerminal, CyteNo.TrendX.Math.Geometry.Vector2 position, double rotation, double scale)
	{
		this.InitializeEffect();
		var termIndex = (int)outlineTerminal;
		if (termIndex >= this.segments.Length) return;
		var segment = this.segments[termIndex];
		var context = this.FragmentContext.D3d11Context;
		// Color is left at its default value in this overload.
		var constantBufferData = new ConstantData
		{
			Position = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter.ToDirect3D(position),
			Rotation = (float)rotation,
			Scale = (float)scale
		};
		this.constBuffer.SetData(context, constantBufferData);
		if (this.FragmentContext.SetGeometryMode(GetType(), 2u, null, false))
		{
			context.IA.SetVertexBuffers(1u, new[] { this.vertices.Buffer });
			context.IA.InputLayout = this.inputLayout;
			context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
			this.clearTypeStrokePass.Apply(0u, context);
			// Blend mode is reset only when the geometry mode changes.
			this.FragmentContext.ResetBlendMode();
		}
		context.Draw(segment.StrokeVertexCount, segment.StrokeVertexOffset);
	}

	struct DrawRange
	{
		public readonly uint OutlineVertexOffset;
		public readonly uint OutlineVertexCount;
		public readonly uint StrokeVertexOffset;
		public readonly uint StrokeVertexCount;

		internal DrawRange(int outlineStart, int outlineLength, int strokeStart, int strokeLength)
		{
			this.OutlineVertexOffset = (uint)outlineStart;
			this.OutlineVertexCount = (uint)outlineLength;
			this.StrokeVertexOffset = (uint)strokeStart;
			this.StrokeVertexCount = (uint)strokeLength;
		}
	}

	/// <summary>
	/// SetData copies this struct into the effect's ConstBuffer, so the field order and sizes have
	/// to match the shader's layout.
	/// </summary>
	struct ConstantData
	{
		public CyteNo.TrendX.Graphics.Direct3D.Vector2 Position;
		public float Rotation;
		public float Scale;
		public CyteNo.TrendX.Graphics.Direct3D.Color Color;
	}
}
