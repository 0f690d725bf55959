// A stand-in for the Windows API Code Pack DirectX library (image loading for Direct3D 11): image
// files are decoded by System.Drawing into B8G8R8A8 textures.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct3D11
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Runtime.InteropServices;
	using Microsoft.WindowsAPICodePack.DirectX.Graphics;

	public static class ImageInformationFactory
	{
		public static ImageInformation GetFromStream(Stream stream)
		{
			using (var image = Image.FromStream(stream, false, false))
				return new ImageInformation { Width = (uint)image.Width, Height = (uint)image.Height };
		}

		public static ImageInformation GetFromMemory(byte[] data) { return GetFromStream(new MemoryStream(data, false)); }

		public static ImageInformation GetFromMemory(IntPtr data, uint dataSize)
		{
			var bytes = new byte[dataSize];
			Marshal.Copy(data, bytes, 0, (int)dataSize);
			return GetFromMemory(bytes);
		}
	}

	public static class ShaderResourceViewFactory
	{
		/// <summary>Decodes an image into a texture, scaled to the load information's size where it gives one, and a view of it.</summary>
		public static ShaderResourceView CreateFromStream(D3DDevice device, Stream stream, ImageLoadInformation loadInformation)
		{
			using (var image = Image.FromStream(stream))
			{
				int width = loadInformation != null && loadInformation.Width != 0 ? (int)loadInformation.Width : image.Width;
				int height = loadInformation != null && loadInformation.Height != 0 ? (int)loadInformation.Height : image.Height;
				using (var bitmap = new Bitmap(image, width, height))
				{
					var bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
					try
					{
						var description = new Texture2DDescription
						{
							Width = (uint)width, Height = (uint)height, MipLevels = 1, ArraySize = 1,
							Format = Format.B8G8R8A8UniformNormalized, SampleDescription = new SampleDescription(1, 0),
							BindingOptions = BindingOptions.ShaderResource,
						};
						var data = new SubresourceData { SystemMemory = bits.Scan0, SystemMemoryPitch = (uint)bits.Stride };
						return device.CreateShaderResourceView(device.CreateTexture2D(description, new[] { data }));
					}
					finally
					{
						bitmap.UnlockBits(bits);
					}
				}
			}
		}

		public static ShaderResourceView CreateFromMemory(D3DDevice device, byte[] data, ImageLoadInformation loadInformation)
		{
			return CreateFromStream(device, new MemoryStream(data, false), loadInformation);
		}
	}
}
