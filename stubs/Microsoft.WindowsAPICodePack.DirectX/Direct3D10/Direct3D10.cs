// A stand-in for the Windows API Code Pack DirectX library (Direct3D 10.1): the device that
// Direct2D shares textures with. Textures keep their bytes; copies move bytes;
// clearing and flushing do nothing.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct3D10
{
	using System;
	using Microsoft.WindowsAPICodePack.DirectX.Graphics;

	public enum FeatureLevel { Ten = 0xa000 }
	public enum DriverType { Hardware = 1 }
	[Flags] public enum CreateDeviceOptions { None = 0, PreventInternalThreadingOptimizations = 0x8, SupportBgra = 0x20 }
	[Flags] public enum BindingOptions { None = 0, ShaderResource = 0x8, RenderTarget = 0x20 }
	[Flags] public enum MiscellaneousResourceOptions { None = 0, Shared = 0x2 }
	public enum Query { Event = 0 }
	[Flags] public enum AsyncGetDataOptions { None = 0 }

	public struct QueryDescription
	{
		public Query Query;
	}

	/// <summary>A region of a resource, in pixels and rows.</summary>
	public struct Box
	{
		public uint Left, Top, Front, Right, Bottom, Back;
	}

	public struct Texture2DDescription
	{
		public uint Width, Height, MipLevels, ArraySize;
		public Format Format;
		public SampleDescription SampleDescription;
		public BindingOptions BindingOptions;
		public MiscellaneousResourceOptions MiscellaneousResourceOptions;
	}

	public sealed class D3DDevice1 : DirectObject
	{
		D3DDevice1() { }

		public static D3DDevice1 CreateDevice1(Adapter adapter, DriverType driverType, string softwareRasterizerLibrary, CreateDeviceOptions options, Direct3D.FeatureLevel featureLevel)
		{
			return new D3DDevice1();
		}

		public Texture2D CreateTexture2D(Texture2DDescription description) { return new Texture2D(description); }

		public RenderTargetView CreateRenderTargetView(D3DResource resource) { return new RenderTargetView(); }

		public D3DQuery CreateQuery(QueryDescription description) { return new D3DQuery(); }

		/// <summary>The resource that another device shared by handle, as the interface T.</summary>
		public T OpenSharedResource<T>(IntPtr resourceHandle) where T : DirectObject
		{
			return DirectObject.OpenShared(resourceHandle).QueryInterface<T>();
		}

		public void CopySubresourceRegion(D3DResource destinationResource, uint destinationSubresource, uint destinationX, uint destinationY, uint destinationZ, D3DResource sourceResource, uint sourceSubresource, Box sourceBox)
		{
			var b = sourceBox;
			destinationResource.Memory.CopyFrom(sourceResource.Memory, sourceSubresource, b.Left, b.Top, b.Right, b.Bottom, destinationSubresource, destinationX, destinationY);
		}

		public void ClearRenderTargetView(RenderTargetView renderTargetView, ColorRgba colorRgba) { }

		public void Flush() { }
	}

	public abstract class D3DResource : DirectObject
	{
		internal D3DResource(ResourceMemory memory) { this.Memory = memory; }

		internal ResourceMemory Memory { get; private set; }

		internal override void Release() { this.Memory.Free(); }
	}

	public sealed class Texture2D : D3DResource
	{
		internal Texture2D(Texture2DDescription description)
			: base(new ResourceMemory(description.Width * 4, description.Height, description.ArraySize, 4, description.MipLevels))
		{
		}
	}

	public sealed class RenderTargetView : DirectObject
	{
		internal RenderTargetView() { }
	}

	/// <summary>A query; with no device work pending, an event has happened as soon as it is ended.</summary>
	public sealed class D3DQuery : DirectObject
	{
		bool ended;

		internal D3DQuery() { }

		public void End() { this.ended = true; }

		public bool GetData(IntPtr data, uint dataSize, AsyncGetDataOptions options) { return this.ended; }
	}
}
