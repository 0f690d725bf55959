// A stand-in for the Windows API Code Pack DirectX library (Direct3D 11 descriptions and
// enumerations): each holds its fields as the callers use them.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct3D11
{
	using System;
	using Microsoft.WindowsAPICodePack.DirectX.Graphics;

	public enum Usage { Default = 0, Immutable = 1, Dynamic = 2 }
	[Flags] public enum BindingOptions { None = 0, VertexBuffer = 0x1, IndexBuffer = 0x2, ConstantBuffer = 0x4, ShaderResource = 0x8, RenderTarget = 0x20, DepthStencil = 0x40 }
	[Flags] public enum CpuAccessOptions { None = 0, Write = 0x10000 }
	[Flags] public enum MiscellaneousResourceOptions { None = 0, Shared = 0x2, TextureCube = 0x4, SharedKeyedMutex = 0x100 }
	public enum RenderTargetViewDimension { Texture2DArray = 5 }
	public enum Map { WriteDiscard = 4, WriteNoOverwrite = 5 }
	[Flags] public enum MapOptions { None = 0 }
	public enum Query { Event = 0 }
	public enum DriverType { Unknown = 0, Hardware = 1 }
	[Flags] public enum CreateDeviceOptions { None = 0, PreventInternalThreadingOptimizations = 0x8, SupportBgra = 0x20 }
	public enum PrimitiveTopology { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, PatchList1ControlPoint = 33 }
	public enum Filter { MinMagLinearMipPoint = 0x14, MinimumMagnificationLinearMipPoint = MinMagLinearMipPoint, MinMagMipLinear = 0x15 }
	public enum TextureAddressMode { Wrap = 1, Mirror = 2, Clamp = 3, Border = 4 }
	public enum Blend { One = 2, SourceAlpha = 5, InverseSourceAlpha = 6 }
	public enum BlendOperation { Add = 1 }
	[Flags] public enum ColorWriteEnableComponents { None = 0, All = 0xf }
	public enum ComparisonFunction { Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
	public enum StencilOperation { Keep = 1, Invert = 6 }
	public enum DepthWriteMask { Zero = 0, All = 1 }
	[Flags] public enum ClearOptions { Depth = 0x1, Stencil = 0x2 }

	public struct BufferDescription
	{
		public uint ByteWidth;
		public Usage Usage;
		public BindingOptions BindingOptions;
		public CpuAccessOptions CpuAccessOptions;
	}

	public struct Texture2DDescription
	{
		public uint Width, Height, MipLevels, ArraySize;
		public Format Format;
		public SampleDescription SampleDescription;
		public Usage Usage;
		public BindingOptions BindingOptions;
		public MiscellaneousResourceOptions MiscellaneousResourceOptions;
	}

	/// <summary>Initial data: rows of SystemMemoryPitch bytes from SystemMemory.</summary>
	public struct SubresourceData
	{
		public IntPtr SystemMemory;
		public uint SystemMemoryPitch;
	}

	/// <summary>A region of a resource: for a buffer, Left and Right are byte offsets.</summary>
	public struct Box
	{
		public uint Left, Top, Front, Right, Bottom, Back;
	}

	public struct MappedSubresource
	{
		public IntPtr Data;
	}

	public struct InputElementDescription
	{
		public string SemanticName;
		public uint SemanticIndex;
		public Format Format;
		public uint InputSlot;
		public uint AlignedByteOffset;
	}

	public struct SamplerDescription
	{
		public Filter Filter;
		public TextureAddressMode AddressU, AddressV, AddressW;
		public float MinimumLevelOfDetail, MaximumLevelOfDetail;
	}

	public struct RenderTargetBlendDescription
	{
		public bool BlendEnable;
		public Blend SourceBlend, DestinationBlend, SourceBlendAlpha, DestinationBlendAlpha;
		public BlendOperation BlendOperation, BlendOperationAlpha;
		public ColorWriteEnableComponents RenderTargetWriteMask;
	}

	/// <summary>The blend states of the eight render targets.</summary>
	public struct BlendDescription
	{
		public RenderTargetBlendDescription[] RenderTarget;

		public BlendDescription()
		{
			this.RenderTarget = new RenderTargetBlendDescription[8];
		}
	}

	public struct DepthStencilOperationDescription
	{
		public StencilOperation StencilFailOperation, StencilDepthFailOperation, StencilPassOperation;
		public ComparisonFunction StencilFunction;
	}

	public struct DepthStencilDescription
	{
		public bool DepthEnable;
		public DepthWriteMask DepthWriteMask;
		public ComparisonFunction DepthFunction;
		public bool StencilEnable;
		public byte StencilReadMask, StencilWriteMask;
		public DepthStencilOperationDescription FrontFace, BackFace;
	}

	/// <summary>The area of the render target that clip space maps to.</summary>
	public struct Viewport
	{
		public float TopLeftX, TopLeftY, Width, Height, MinDepth, MaxDepth;
	}

	/// <summary>The slices of a texture array that a render target view covers.</summary>
	public struct Texture2DArrayRenderTargetView
	{
		public uint MipSlice, FirstArraySlice, ArraySize;
	}

	public struct RenderTargetViewDescription
	{
		public Format Format;
		public RenderTargetViewDimension ViewDimension;
		public Texture2DArrayRenderTargetView Texture2DArray;
	}

	public struct QueryDescription
	{
		public Query Query;
	}

	/// <summary>How an image is loaded into a texture: a zero Width or Height keeps the image's.</summary>
	public sealed class ImageLoadInformation
	{
		public uint Width { get; set; }

		public uint Height { get; set; }

		public uint MipLevels { get; set; }
	}

	public struct ImageInformation
	{
		public uint Width, Height;
	}

	/// <summary>The vertex buffer bound to an input slot: the buffer, its stride and offset.</summary>
	public struct VertexBuffer
	{
		public D3DBuffer Buffer;
		public uint Stride, Offset;

		public VertexBuffer(D3DBuffer buffer, uint stride, uint offset) { this.Buffer = buffer; this.Stride = stride; this.Offset = offset; }
	}

	/// <summary>The index buffer bound to the input assembler: the buffer, its index format and offset.</summary>
	public struct IndexBuffer
	{
		public D3DBuffer Buffer;
		public Format Format;
		public uint Offset;

		public IndexBuffer(D3DBuffer buffer, Format format, uint offset) { this.Buffer = buffer; this.Format = format; this.Offset = offset; }
	}

	public struct OutputMergerRenderTargets
	{
		public RenderTargetView[] RenderTargetViews;

		public DepthStencilView DepthStencilView;

		public OutputMergerRenderTargets(RenderTargetView[] renderTargetViews) { this.RenderTargetViews = renderTargetViews; this.DepthStencilView = null; }

		public OutputMergerRenderTargets(RenderTargetView[] renderTargetViews, DepthStencilView depthStencilView) { this.RenderTargetViews = renderTargetViews; this.DepthStencilView = depthStencilView; }
	}

	/// <summary>The blend state bound to the output merger.</summary>
	public struct OutputMergerBlendState
	{
		public BlendState BlendState;

		public OutputMergerBlendState(BlendState blendState) { this.BlendState = blendState; }
	}

	/// <summary>The depth-stencil state bound to the output merger and the stencil reference value it tests and writes.</summary>
	public struct OutputMergerDepthStencilState
	{
		public DepthStencilState DepthStencilState;
		public uint StencilReference;

		public OutputMergerDepthStencilState(DepthStencilState depthStencilState, uint stencilReference) { this.DepthStencilState = depthStencilState; this.StencilReference = stencilReference; }
	}
}
