/*
 * Creates Direct2D bitmaps for a render target, either from a WPF BitmapSource or by decoding a
 * stream through WIC. The BitmapSource path looks up the source pixel format in a static table
 * and, if it is listed, converts the pixels to Bgr32 or Pbgra32. It then copies the pixels into a
 * byte buffer and matches the format to a Direct2D pixel format from a second table. Both tables
 * are built together on the first BitmapSource call. The stream path decodes the first frame,
 * converts it to premultiplied BGRA, creates the bitmap and disposes each WIC object it made.
 */
namespace CyteNo.TrendX.Graphics.Direct2D1
{
	using System.Collections.Generic;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
	using Microsoft.WindowsAPICodePack.DirectX.Graphics;

	using MediaPixelFormat = System.Windows.Media.PixelFormat;
	using D2DPixelFormat = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.PixelFormat;
	using Wic = Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;

	/// <summary>ビットマップを使用した便利な操作を行うためのメソッドを提供します。</summary>
	public static class BitmapUtility
	{
		/// <summary>
		/// Sends opaque formats to Bgr32 and formats with alpha to Pbgra32; null until the first
		/// call to the BitmapSource overload of CreateBitmap.
		/// </summary>
		private static Dictionary<MediaPixelFormat, MediaPixelFormat> RemapTable;
		/// <summary>
		/// Holds only Bgr32 and Pbgra32, so any other format left after remapping makes
		/// CreateBitmap return null.
		/// </summary>
		private static RemapPixelFormatTable remapFormatTable;

		// PixelRemapingTable
		private static void InitializePixelRemapingTable()
		{
			// Only RemapTable is checked, because both tables are filled in one pass.
			if (RemapTable != null) return;

			var table = new Dictionary<MediaPixelFormat, MediaPixelFormat>();

			table.Add(PixelFormats.Bgr101010, PixelFormats.Bgr32);
			table.Add(PixelFormats.Bgr24, PixelFormats.Bgr32);
			table.Add(PixelFormats.Bgr555, PixelFormats.Bgr32);
			table.Add(PixelFormats.Bgr565, PixelFormats.Bgr32);

			// Straight alpha becomes premultiplied alpha to match the Premultiplied entry for
			// Pbgra32 below.
			table.Add(PixelFormats.Bgra32, PixelFormats.Pbgra32);

			table.Add(PixelFormats.BlackWhite, PixelFormats.Bgr32);

			table.Add(PixelFormats.Cmyk32, PixelFormats.Bgr32);

			table.Add(PixelFormats.Gray16, PixelFormats.Bgr32);
			table.Add(PixelFormats.Gray2, PixelFormats.Bgr32);
			table.Add(PixelFormats.Gray32Float, PixelFormats.Bgr32);
			table.Add(PixelFormats.Gray4, PixelFormats.Bgr32);
			table.Add(PixelFormats.Gray8, PixelFormats.Bgr32);

			table.Add(PixelFormats.Indexed1, PixelFormats.Bgr32);
			table.Add(PixelFormats.Indexed2, PixelFormats.Bgr32);
			table.Add(PixelFormats.Indexed4, PixelFormats.Bgr32);
			table.Add(PixelFormats.Indexed8, PixelFormats.Bgr32);

			table.Add(PixelFormats.Prgba128Float, PixelFormats.Pbgra32);
			table.Add(PixelFormats.Prgba64, PixelFormats.Pbgra32);

			table.Add(PixelFormats.Rgb128Float, PixelFormats.Bgr32);
			table.Add(PixelFormats.Rgb24, PixelFormats.Bgr32);
			table.Add(PixelFormats.Rgb48, PixelFormats.Bgr32);

			table.Add(PixelFormats.Rgba128Float, PixelFormats.Pbgra32);
			table.Add(PixelFormats.Rgba64, PixelFormats.Pbgra32);

			RemapTable = table;

			var formatTable = new RemapPixelFormatTable();
			// Bgr32's fourth byte is unused, so it is read as B8G8R8A8 with alpha ignored.
			formatTable.Add(PixelFormats.Bgr32, Format.B8G8R8A8_UNORM, AlphaMode.Ignore);
			formatTable.Add(PixelFormats.Pbgra32, Format.B8G8R8A8_UNORM, AlphaMode.Premultiplied);
			remapFormatTable = formatTable;
		}

		private sealed class RemapPixelFormatTable : Dictionary<MediaPixelFormat, D2DPixelFormat>
		{
			public void Add(MediaPixelFormat source, Format destinationFormat, AlphaMode alphaMode)
			{
				Add(source, new D2DPixelFormat(destinationFormat, alphaMode));
			}
		}

		/// <summary>指定されたBitmapSouceからID2Dビットマップを生成します。</summary>
		/// <param name="renderTarget">ビットマップ生成の元となるID2DRenderTarget。</param>
		/// <param name="bitmap">ID2Dビットマップに変換するBitmapSource。</param>
		/// <returns>指定されたBitmapSouceから生成されたID2Dビットマップ。</returns>
		public static D2DBitmap CreateBitmap(this RenderTarget renderTarget, BitmapSource bitmap)
		{
			InitializePixelRemapingTable();

			MediaPixelFormat convertedPixelFormat;
			BitmapPalette palette = null;

			// A listed format is converted; for example, Rgb24 is wrapped in a
			// FormatConvertedBitmap that yields Bgr32.
			if (RemapTable.TryGetValue(bitmap.Format, out convertedPixelFormat))
			{
				if (bitmap.Palette != null)
				{
					// Copies the source palette so that indexed formats can be expanded to Bgr32.
					palette = new BitmapPalette(bitmap.Palette.Colors);
				}

				bitmap = new FormatConvertedBitmap(
					bitmap, 
					convertedPixelFormat, 
					palette, 
					0.0);
			}
			else
			{
				// An unlisted format passes through unchanged; of those, only Bgr32 and Pbgra32
				// get past the lookup below.
				convertedPixelFormat = bitmap.Format;
			}

			D2DPixelFormat destinationPixelFormat;

			if (!remapFormatTable.TryGetValue(convertedPixelFormat, out destinationPixelFormat))
			{
				return null;
			}

			int width = bitmap.PixelWidth;
			int height = bitmap.PixelHeight;

			int bitsPerPixel = bitmap.Format.BitsPerPixel;

			// Each row is padded to a multiple of 4 bytes; at 32 bpp and width 3, ((96 + 31) / 32)
			// * 4 = 12 bytes.
			int stride = ((bitsPerPixel * width + 31) / 32) * 4;

			int bufferSize = stride * height;
			byte[] buffer = new byte[bufferSize];
			// bitmap now refers to the converted source if there was one, so the buffer holds the
			// converted format.
			bitmap.CopyPixels(buffer, stride, 0);

			float dpiX = (float)bitmap.DpiX;
			float dpiY = (float)bitmap.DpiY;

			var size = new SizeU((uint)width, (uint)height);

			// The source DPI is carried over, so the bitmap keeps its physical size.
			var properties = new BitmapProperties(destinationPixelFormat, dpiX, dpiY);

			return renderTarget.CreateBitmap(size, buffer, (uint)stride, properties);
		}

		/// <summary>
		/// Only frame 0 is read, so a multi-frame image yields its first frame.
		/// </summary>
		public static D2DBitmap CreateBitmap(this RenderTarget renderTarget, Wic.ImagingFactory imagingFactory, System.IO.Stream stream)
		{
			Wic.BitmapDecoder decoder = null;
			Wic.BitmapFrameDecode frame = null;
			Wic.FormatConverter converter = null;
			Wic.BitmapSource src = null;
			Wic.BitmapSource converted = null;

			try
			{
				decoder = imagingFactory.CreateDecoderFromStream(stream, Wic.DecodeMetadataCacheOption.OnLoad);

				frame = decoder.GetFrame(0);

				src = frame.ToBitmapSource();
				converter = imagingFactory.CreateFormatConverter();

				// Converts any decoded format to 32-bit premultiplied BGRA with no dithering.
				converter.Initialize(src, Wic.PixelFormats.Pbgra32Bpp, Wic.BitmapDitherType.None, Wic.BitmapPaletteType.Custom);
				converted = converter.ToBitmapSource();

				return renderTarget.CreateBitmapFromWicBitmap(converted);
			}
			finally
			{
				// The bitmap has already been created before these run; the null checks cover a
				// failure partway through the try block.
				if (converted != null) converted.Dispose();
				if (src != null) src.Dispose();

				if (converter != null) converter.Dispose();
				if (frame != null) frame.Dispose();
				if (decoder != null) decoder.Dispose();
			}
		}
	}
}
