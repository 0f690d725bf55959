using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Device = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice;

/// <summary>
/// Draws trackers on devices below feature level 10, which have no geometry shader to grow a point
/// into a square (<see cref="PointBatchRenderer"/>): each tracker goes out as two triangles, six
/// vertices at its position with their corners, which the shader spreads by the tracker size.
/// </summary>
sealed class LowFeatureRenderer : ElementRendererBase
{
	const int TrackersCountInBuffer = 100;

	static readonly Vector2[] corners =
	{
		new Vector2(-1, -1), new Vector2(1, -1), new Vector2(-1, 1),
		new Vector2(-1, 1), new Vector2(1, -1), new Vector2(1, 1),
	};

	VertexBuffer<QuadVertex> vbuffer;
	ConstantBuffer<ViewConstants> tbuffer;
	InputLayout layout;

	Effect effect;
	EffectPass pass;

	public LowFeatureRenderer(ElementDrawFragmentContextDirect3D11 drawingContext) : base(drawingContext) { }

	private void InvalidateResource(TrackerImageResourceDirect3D11 images)
	{
		if (this.effect != null)
		{
			return;
		}

		Device device = base.Device;
		this.vbuffer = new VertexBuffer<QuadVertex>(device, TrackersCountInBuffer * 6, false, true);
		this.tbuffer = new ConstantBuffer<ViewConstants>(device, true);

		Type type = this.GetType();
		this.effect = ShaderUtility.CreateEffect(device, type, "FragmentsDirect3D11.LowFeatureRenderer.fxo", EffectFlags.None);
		this.pass = this.effect.Techniques[0].Passes[0];

		this.effect.ConstantBuffers["CommonConstant"].ConstantBuffer = base.Context.CommonConstantBuffer;
		this.effect.ConstantBuffers["Constant"].ConstantBuffer = this.tbuffer.Buffer;
		this.effect.Variables["Texture"].AsShaderResource.Resource = images.GetShaderView(device);
		this.effect.Optimize();

		InputElementDescription[] layoutDescription = new InputElementDescription[]
		{
			new InputElementDescription() { SemanticName = "POSITION", Format = Format.R32G32B32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
			new InputElementDescription() { SemanticName = "CORNER", Format = Format.R32G32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
			new InputElementDescription() { SemanticName = "IMAGE", Format = Format.R32UInt, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
		};

		PassDescription passDesc = this.pass.Description;
		this.layout = device.CreateInputLayout(layoutDescription, passDesc.IAInputSignature, passDesc.IAInputSignatureSize);
	}

	public override void ReleaseResources()
	{
		if (this.effect != null)
		{
			this.effect.Dispose();
			this.effect = null;
		}
		if (this.layout != null)
		{
			this.layout.Dispose();
			this.layout = null;
		}
		if (this.tbuffer != null)
		{
			this.tbuffer.Dispose();
			this.tbuffer = null;
		}
		if (this.vbuffer != null)
		{
			this.vbuffer.Dispose();
			this.vbuffer = null;
		}
	}

	protected override unsafe void DrawPrimitives(TrackerImageResourceDirect3D11 images, DrawEntries.TrackerEntry[] entries)
	{
		this.InvalidateResource(images);

		DeviceRenderTargetContext renderTargetContext = base.Context.RenderTargetContext;
		DeviceContext deviceContext = base.ImmediateContext;

		// The tracker's size as a fraction of the viewport, which spans 2 in device coordinates.
		float width = (float)TrackersElement.TrackerSizeInDevice;
		this.tbuffer.SetData(deviceContext, new ViewConstants()
		{
			Scale = new Vector2(width / renderTargetContext.ViewportWidth, width / renderTargetContext.ViewportHeight),
			ImageCount = (uint)TrackerImages.ItemCount,
		});

		deviceContext.IA.SetVertexBuffers(0, new VertexBuffer[] { this.vbuffer.Buffer });
		deviceContext.IA.InputLayout = this.layout;
		deviceContext.IA.PrimitiveTopology = PrimitiveTopology.TriangleList;
		this.pass.Apply(0, deviceContext);

		for (int index = 0; index < entries.Length; index += TrackersCountInBuffer)
		{
			int length = Math.Min(entries.Length - index, TrackersCountInBuffer);
			QuadVertex* ptr = (QuadVertex*)this.vbuffer.Map(deviceContext, false).ToPointer();
			for (int i = 0; i < length; i++)
			{
				DrawEntries.TrackerEntry entry = entries[index + i];
				foreach (Vector2 corner in corners)
				{
					ptr->Position = entry.Position.ToDirect3D();
					ptr->Corner = corner;
					ptr->Image = (uint)entry.Tracker;
					ptr++;
				}
			}
			this.vbuffer.Unmap(deviceContext);
			deviceContext.Draw((uint)(length * corners.Length), 0);
		}
	}

	struct QuadVertex
	{
		public Vector3 Position;
		public Vector2 Corner;
		public uint Image;
	}

	struct ViewConstants
	{
		public Vector2 Scale;
		public uint ImageCount;
		float pad0;
	}
}
