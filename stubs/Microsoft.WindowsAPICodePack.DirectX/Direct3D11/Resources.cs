// A stand-in for the Windows API Code Pack DirectX library (Direct3D 11 resources): a buffer or
// texture keeps its bytes, which mapping and updating read and write; a texture its description.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct3D11
{
	using System;
	using Microsoft.WindowsAPICodePack.DirectX.Graphics;

	public abstract class D3DResource : DirectObject
	{
		internal D3DResource(ResourceMemory memory) { this.Memory = memory; }

		internal ResourceMemory Memory { get; private set; }

		internal override void Release() { this.Memory.Free(); }
	}

	public sealed class D3DBuffer : D3DResource
	{
		internal D3DBuffer(BufferDescription description, SubresourceData? initialData)
			: base(new ResourceMemory(description.ByteWidth, 1, 1, 1, 1))
		{
			if (initialData.HasValue) this.Memory.WriteWhole(0, initialData.Value.SystemMemory, description.ByteWidth);
		}
	}

	public sealed class Texture2D : D3DResource
	{
		internal Texture2D(Texture2DDescription description, SubresourceData[] initialData)
			: base(new ResourceMemory(description.Width * BytesPerPixel(description.Format), description.Height, description.ArraySize, BytesPerPixel(description.Format), description.MipLevels))
		{
			this.Description = description;
			if (initialData == null) return;
			uint levels = Math.Max(description.MipLevels, 1u);
			for (uint slice = 0; slice < Math.Max(description.ArraySize, 1u); slice++)
			{
				uint index = slice * levels;
				if (index < initialData.Length && initialData[index].SystemMemory != IntPtr.Zero)
					this.Memory.WriteWhole(index, initialData[index].SystemMemory, initialData[index].SystemMemoryPitch);
			}
		}

		internal Texture2DDescription Description { get; private set; }

		internal static uint BytesPerPixel(Format format)
		{
			switch (format)
			{
				case Format.R32G32B32A32Float: return 16;
				case Format.R32G32B32Float: return 12;
				case Format.R16G16B16A16UniformNormalized:
				case Format.R32G32Float:
				case Format.R32G32UInt: return 8;
				case Format.R16UniformNormalized: return 2;
				case Format.R8UniformNormalized: return 1;
				default: return 4;
			}
		}
	}

	/// <summary>A view of a resource for shaders.</summary>
	public sealed class ShaderResourceView : DirectObject
	{
		internal ShaderResourceView() { }
	}

	/// <summary>A view of a resource as a render target.</summary>
	public sealed class RenderTargetView : DirectObject
	{
		internal RenderTargetView() { }
	}

	/// <summary>A view of a resource as a depth-stencil buffer.</summary>
	public sealed class DepthStencilView : DirectObject
	{
		internal DepthStencilView() { }
	}
}
