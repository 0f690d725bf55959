// A stand-in for the Windows API Code Pack DirectX library (Windows Imaging Component): images are
// decoded by System.Drawing, and every frame comes out as premultiplied 32-bit BGRA, the one
// format that the callers convert to.
namespace Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Runtime.InteropServices;

	public enum DecodeMetadataCacheOption { OnLoad = 1 }
	public enum BitmapDitherType { None = 0 }
	public enum BitmapPaletteType { Custom = 0 }

	public static class PixelFormats
	{
		public static readonly Guid Pbgra32Bpp = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc910");
	}

	public sealed class ImagingFactory : DirectObject
	{
		ImagingFactory() { }

		public static ImagingFactory Create() { return new ImagingFactory(); }

		public BitmapDecoder CreateDecoderFromStream(Stream stream, DecodeMetadataCacheOption metadataOptions)
		{
			return new BitmapDecoder(Image.FromStream(stream));
		}

		public FormatConverter CreateFormatConverter() { return new FormatConverter(); }
	}

	public sealed class BitmapDecoder : DirectObject
	{
		readonly Image image;

		internal BitmapDecoder(Image image) { this.image = image; }

		public BitmapFrameDecode GetFrame(uint frameIndex)
		{
			if (frameIndex != 0) this.image.SelectActiveFrame(FrameDimension.Page, (int)frameIndex);
			return new BitmapFrameDecode(BitmapSource.FromImage(this.image));
		}

		internal override void Release() { this.image.Dispose(); }
	}

	public sealed class BitmapFrameDecode : DirectObject
	{
		readonly BitmapSource source;

		internal BitmapFrameDecode(BitmapSource source) { this.source = source; }

		public BitmapSource ToBitmapSource() { return this.source; }
	}

	public sealed class FormatConverter : DirectObject
	{
		BitmapSource source;

		internal FormatConverter() { }

		public void Initialize(BitmapSource source, Guid destinationFormat, BitmapDitherType dither, BitmapPaletteType paletteTranslate)
		{
			if (destinationFormat != PixelFormats.Pbgra32Bpp) throw new NotSupportedException("The stand-in converts to premultiplied 32-bit BGRA only.");
			this.source = source;
		}

		public BitmapSource ToBitmapSource() { return this.source; }
	}

	/// <summary>Pixels of premultiplied 32-bit BGRA, Width * 4 bytes a row.</summary>
	public sealed class BitmapSource : DirectObject
	{
		BitmapSource() { }

		internal uint Width { get; private set; }

		internal uint Height { get; private set; }

		internal byte[] Pixels { get; private set; }

		internal static BitmapSource FromImage(Image image)
		{
			using (var bitmap = new Bitmap(image))
			{
				var bits = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
				try
				{
					var pixels = new byte[bitmap.Width * 4 * bitmap.Height];
					for (int y = 0; y < bitmap.Height; y++)
						Marshal.Copy(new IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), pixels, y * bitmap.Width * 4, bitmap.Width * 4);
					return new BitmapSource { Width = (uint)bitmap.Width, Height = (uint)bitmap.Height, Pixels = pixels };
				}
				finally
				{
					bitmap.UnlockBits(bits);
				}
			}
		}
	}
}
