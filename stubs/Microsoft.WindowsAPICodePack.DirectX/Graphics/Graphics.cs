// A stand-in for the Windows API Code Pack DirectX library (DXGI): one adapter, surfaces and
// shared resources that keep what they were made from. There is no graphics device behind it.
namespace Microsoft.WindowsAPICodePack.DirectX.Graphics
{
	using System;
	using System.Collections.ObjectModel;

	/// <summary>The pixel and element formats; the values are DXGI's, under each name that the callers use.</summary>
	public enum Format
	{
		Unknown = 0,
		R32G32B32A32Float = 2, R32G32B32A32_FLOAT = R32G32B32A32Float,
		R32G32B32Float = 6, R32G32B32_FLOAT = R32G32B32Float, R32G32B32_Float = R32G32B32Float,
		R16G16B16A16UniformNormalized = 11,
		R32G32Float = 16, R32G32_FLOAT = R32G32Float, R32G32_Float = R32G32Float, Format_R32G32_Float = R32G32Float,
		R32G32UInt = 17,
		R8G8B8A8UniformNormalized = 28, R8G8B8A8_UNORM = R8G8B8A8UniformNormalized,
		R8G8B8A8UInt = 30,
		R32Float = 41,
		D24UNormS8UInt = 45,
		R32UInt = 42,
		R16UniformNormalized = 56,
		R16UInt = 57,
		R8UniformNormalized = 61, R8UNorm = R8UniformNormalized,
		B8G8R8A8UniformNormalized = 87, B8G8R8A8UNorm = B8G8R8A8UniformNormalized, B8G8R8A8_UNORM = B8G8R8A8UniformNormalized,
		B8G8R8X8UniformNormalized = 88,
	}

	public struct SampleDescription
	{
		public uint Count, Quality;

		public SampleDescription(uint count, uint quality) { this.Count = count; this.Quality = quality; }
	}

	/// <summary>A colour of four channels from 0 to 1.</summary>
	public struct ColorRgba
	{
		public float Red, Green, Blue, Alpha;

		public ColorRgba(float red, float green, float blue, float alpha) { this.Red = red; this.Green = green; this.Blue = blue; this.Alpha = alpha; }
	}

	[Flags]
	public enum AdapterOptions { None = 0, Remote = 1 }

	public struct AdapterDescription
	{
		public string Description;
	}

	public struct AdapterDescription1
	{
		public AdapterOptions Options;
	}

	public class Adapter : DirectObject
	{
		internal Adapter() { }

		public AdapterDescription Description { get { return new AdapterDescription { Description = "Stand-in adapter" }; } }
	}

	public sealed class Adapter1 : Adapter
	{
		internal Adapter1() { }

		public AdapterDescription1 Description1 { get { return new AdapterDescription1 { Options = AdapterOptions.None }; } }
	}

	/// <summary>The DXGI factory: it lists the one local adapter of the stand-in.</summary>
	public sealed class Factory1 : DirectObject
	{
		Factory1() { }

		public static Factory1 Create() { return new Factory1 { Adapters = new ReadOnlyCollection<Adapter1>(new[] { new Adapter1() }) }; }

		public ReadOnlyCollection<Adapter1> Adapters { get; private set; }
	}

	/// <summary>The shareable side of a resource (see QueryInterface).</summary>
	public sealed class Resource : DirectObject
	{
		Resource() { }

		/// <summary>A handle by which another device opens the same resource.</summary>
		public IntPtr SharedHandle { get { return this.Share(); } }
	}

	/// <summary>A surface over a texture: its size is the texture's.</summary>
	public class Surface : DirectObject
	{
		internal Surface() { }

		internal Direct2D1.SizeU PixelSize
		{
			get
			{
				var texture = this.Source as Direct3D11.Texture2D;
				return texture == null ? new Direct2D1.SizeU() : new Direct2D1.SizeU(texture.Description.Width, texture.Description.Height);
			}
		}
	}

	public sealed class Surface1 : Surface
	{
		Surface1() { }
	}

	/// <summary>A mutex of a shared resource. With no device behind the stand-in, nothing else holds it: a key is taken at once.</summary>
	public sealed class KeyedMutex : DirectObject
	{
		KeyedMutex() { }

		public bool AcquireSync(long key, uint milliseconds) { return true; }

		public void ReleaseSync(long key) { }
	}
}
