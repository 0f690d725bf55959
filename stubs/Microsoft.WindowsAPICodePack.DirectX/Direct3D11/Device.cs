// A stand-in for the Windows API Code Pack DirectX library (the Direct3D 11 device and its
// context): creating resources, views, shaders and states works, and resources keep their bytes;
// drawing and state-setting do nothing; mapping and updating reach a resource's kept bytes.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct3D11
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
	using Microsoft.WindowsAPICodePack.DirectX.Graphics;

	public sealed class D3DDevice : DirectObject
	{
		DeviceContext immediateContext;

		D3DDevice() { }

		/// <summary>A device on adapter at the first of featureLevels, which the stand-in supports all of.</summary>
		public static D3DDevice CreateDevice(Adapter adapter, DriverType driverType, string softwareRasterizerLibrary, CreateDeviceOptions options, FeatureLevel[] featureLevels)
		{
			return new D3DDevice { DeviceFeatureLevel = featureLevels != null && featureLevels.Length != 0 ? featureLevels[0] : FeatureLevel.Eleven };
		}

		public FeatureLevel DeviceFeatureLevel { get; private set; }

		public DeviceContext ImmediateContext
		{
			get { return this.immediateContext ?? (this.immediateContext = new DeviceContext()); }
		}

		public D3DBuffer CreateBuffer(BufferDescription description) { return new D3DBuffer(description, null); }

		public D3DBuffer CreateBuffer(BufferDescription description, SubresourceData[] initialData)
		{
			return new D3DBuffer(description, initialData != null && initialData.Length != 0 ? initialData[0] : (SubresourceData?)null);
		}

		public Texture2D CreateTexture2D(Texture2DDescription description) { return new Texture2D(description, null); }

		public Texture2D CreateTexture2D(Texture2DDescription description, SubresourceData[] initialData) { return new Texture2D(description, initialData); }

		public ShaderResourceView CreateShaderResourceView(D3DResource resource) { return new ShaderResourceView(); }

		public SamplerState CreateSamplerState(SamplerDescription description) { return new SamplerState(); }

		public BlendState CreateBlendState(BlendDescription description) { return new BlendState(); }

		public DepthStencilState CreateDepthStencilState(DepthStencilDescription description) { return new DepthStencilState(); }

		public RenderTargetView CreateRenderTargetView(D3DResource resource) { return new RenderTargetView(); }

		public RenderTargetView CreateRenderTargetView(D3DResource resource, RenderTargetViewDescription description) { return new RenderTargetView(); }

		public DepthStencilView CreateDepthStencilView(D3DResource resource) { return new DepthStencilView(); }

		public D3DQuery CreateQuery(QueryDescription description) { return new D3DQuery(); }

		/// <summary>An input layout of the elements, for a shader whose input signature is given.</summary>
		public InputLayout CreateInputLayout(IEnumerable<InputElementDescription> inputElementDescriptions, IntPtr shaderBytecodeWithInputSignature, uint shaderBytecodeSize)
		{
			return new InputLayout();
		}

		public VertexShader CreateVertexShader(Stream compiledShader) { return new VertexShader(ReadAll(compiledShader)); }

		public PixelShader CreatePixelShader(Stream compiledShader) { return new PixelShader(ReadAll(compiledShader)); }

		public GeometryShader CreateGeometryShader(Stream compiledShader) { return new GeometryShader(ReadAll(compiledShader)); }

		static byte[] ReadAll(Stream stream)
		{
			var memory = new MemoryStream();
			stream.CopyTo(memory);
			return memory.ToArray();
		}
	}

	/// <summary>The device context: mapping and updating reach the resources' bytes; the rest does nothing.</summary>
	public sealed class DeviceContext : DirectObject
	{
		internal DeviceContext()
		{
			this.IA = new InputAssemblerStage();
			this.OM = new OutputMerger();
			this.RS = new RasterizerStage();
		}

		public InputAssemblerStage IA { get; private set; }

		public OutputMerger OM { get; private set; }

		public RasterizerStage RS { get; private set; }

		public void Draw(uint vertexCount, uint startVertexLocation) { }

		public void DrawIndexed(uint indexCount, uint startIndexLocation, int baseVertexLocation) { }

		public void ClearState()
		{
			this.IA = new InputAssemblerStage();
			this.OM = new OutputMerger();
			this.RS = new RasterizerStage();
		}

		public void Flush() { }

		public void ClearRenderTargetView(RenderTargetView renderTargetView, ColorRgba colorRgba) { }

		public void ClearDepthStencilView(DepthStencilView depthStencilView, ClearOptions clearOptions, float depth, byte stencil) { }

		/// <summary>The subresource's bytes in place: what is written stays, whichever way it is mapped.</summary>
		public MappedSubresource Map(D3DResource resource, uint subresource, Map mapType, MapOptions mapFlags)
		{
			return new MappedSubresource { Data = resource.Memory.Address(subresource) };
		}

		public void Unmap(D3DResource resource, uint subresource) { }

		public void UpdateSubresource(D3DResource destinationResource, uint destinationSubresource, IntPtr sourceData, uint sourceRowPitch, uint sourceDepthPitch)
		{
			destinationResource.Memory.WriteWhole(destinationSubresource, sourceData, sourceRowPitch);
		}

		public void UpdateSubresource(D3DResource destinationResource, uint destinationSubresource, IntPtr sourceData, uint sourceRowPitch, uint sourceDepthPitch, Box destinationBox)
		{
			var b = destinationBox;
			destinationResource.Memory.Write(destinationSubresource, sourceData, sourceRowPitch, b.Left, b.Top, b.Right, b.Bottom);
		}

		/// <summary>Copies the source box of a subresource to (destinationX, destinationY) of another.</summary>
		public void CopySubresourceRegion(D3DResource destinationResource, uint destinationSubresource, uint destinationX, uint destinationY, uint destinationZ, D3DResource sourceResource, uint sourceSubresource, Box sourceBox)
		{
			var b = sourceBox;
			destinationResource.Memory.CopyFrom(sourceResource.Memory, sourceSubresource, b.Left, b.Top, b.Right, b.Bottom, destinationSubresource, destinationX, destinationY);
		}
	}

	/// <summary>The input assembler's bindings, kept as set; vertex buffers are not kept.</summary>
	public sealed class InputAssemblerStage
	{
		internal InputAssemblerStage() { }

		public InputLayout InputLayout { get; set; }

		public PrimitiveTopology PrimitiveTopology { get; set; }

		public IndexBuffer IndexBuffer { get; set; }

		public void SetVertexBuffers(uint startSlot, IEnumerable<VertexBuffer> vertexBuffers) { }
	}

	/// <summary>The output merger's bindings, kept as set.</summary>
	public sealed class OutputMerger
	{
		internal OutputMerger() { }

		public OutputMergerRenderTargets RenderTargets { get; set; }

		public OutputMergerBlendState BlendState { get; set; }

		public OutputMergerDepthStencilState DepthStencilState { get; set; }
	}

	/// <summary>The rasterizer's viewports, kept as set.</summary>
	public sealed class RasterizerStage
	{
		internal RasterizerStage() { }

		public Viewport[] Viewports { get; set; }
	}

	public sealed class InputLayout : DirectObject
	{
		internal InputLayout() { }
	}

	public sealed class SamplerState : DirectObject
	{
		internal SamplerState() { }
	}

	public sealed class BlendState : DirectObject
	{
		internal BlendState() { }
	}

	public sealed class DepthStencilState : DirectObject
	{
		internal DepthStencilState() { }
	}

	/// <summary>A query; with no device work pending, an event has always happened.</summary>
	public sealed class D3DQuery : DirectObject
	{
		internal D3DQuery() { }
	}

	public abstract class Shader : DirectObject
	{
		internal Shader(byte[] bytecode) { this.Bytecode = bytecode; }

		internal byte[] Bytecode { get; private set; }
	}

	public sealed class VertexShader : Shader { internal VertexShader(byte[] bytecode) : base(bytecode) { } }

	public sealed class PixelShader : Shader { internal PixelShader(byte[] bytecode) : base(bytecode) { } }

	public sealed class GeometryShader : Shader { internal GeometryShader(byte[] bytecode) : base(bytecode) { } }
}
