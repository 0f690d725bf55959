/*
 * Converts a WPF BitmapSource into a GDI+ Bitmap by copying its raw pixel bytes. CreateBitmap
 * first calls Initialize, which builds two shared lookup tables once. A source whose format GDI+
 * cannot hold is first re-rendered into a nearby WPF format through the first table. The second
 * table then picks the matching System.Drawing format, and formats found in neither path yield
 * null. The pixels are read into a managed buffer and then written into the locked bits of a new
 * Bitmap.
 */
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Media;
using System.Collections.Generic;

namespace CyteNo.TrendX.Graphics.Gdi
{
    /// <summary>
	/// Represents the bitmap utility.
	/// </summary>
	public static class BitmapUtility
	{
        /// <summary>
        /// Maps a WPF source format to the WPF format it is converted to before copying; formats
        /// absent here are copied as they are.
        /// </summary>
        private static Dictionary<PixelFormat, PixelFormat> _convertTable;
        /// <summary>
        /// Maps a WPF format to the System.Drawing format whose byte layout matches it, so the raw
        /// bytes can be copied without reordering.
        /// </summary>
        private static Dictionary<PixelFormat, System.Drawing.Imaging.PixelFormat> _formatTable;
        /// <summary>
        /// Builds both tables on first use; every public entry point must call this before reading
        /// either field.
        /// </summary>
        private static void Initialize()
        {
            // A non-null conversion table means the tables were already built, so later calls do
            // nothing.
            if (_convertTable != null)
                return;

            // Maps formats GDI+ cannot hold directly to a nearby one it can: indexed, CMYK, gray and
            // wide formats go to Bgr24, and alpha formats to Bgra32 or Pbgra32.
            var cTable = new Dictionary<PixelFormat, PixelFormat>();
            cTable.Add(PixelFormats.Bgr101010, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.BlackWhite, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Cmyk32, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Gray16, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Gray2, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Gray32Float, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Gray4, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Gray8, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Indexed1, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Indexed2, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Indexed4, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Indexed8, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Prgba128Float, PixelFormats.Pbgra32);
            cTable.Add(PixelFormats.Prgba64, PixelFormats.Pbgra32);
            cTable.Add(PixelFormats.Rgb128Float, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Rgb24, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Rgb48, PixelFormats.Bgr24);
            cTable.Add(PixelFormats.Rgba128Float, PixelFormats.Bgra32);
            cTable.Add(PixelFormats.Rgba64, PixelFormats.Bgra32);
            _convertTable = cTable;

            var fTable = new Dictionary<PixelFormat, System.Drawing.Imaging.PixelFormat>();
            fTable.Add(PixelFormats.Bgr24, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            fTable.Add(PixelFormats.Bgr32, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            fTable.Add(PixelFormats.Bgr555, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
            fTable.Add(PixelFormats.Bgr565, System.Drawing.Imaging.PixelFormat.Format16bppRgb565);
            fTable.Add(PixelFormats.Bgra32, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            fTable.Add(PixelFormats.Gray16, System.Drawing.Imaging.PixelFormat.Format16bppGrayScale);
            fTable.Add(PixelFormats.Pbgra32, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            _formatTable = fTable;
        }

		/// <summary>
		/// Returns a new Bitmap that the caller owns, or null when the format cannot be mapped.
		/// </summary>
		public static Bitmap CreateBitmap(BitmapSource bitmap)
		{
            PixelFormat pixelFormat;
            BitmapPalette palette;
            System.Drawing.Imaging.PixelFormat originalPixelFormat;
            int width, height, stride, count;
            byte[] pixels;
			Bitmap newBitmap;
            Rectangle bounds;
            System.Drawing.Imaging.BitmapData data;

            Initialize();
            palette = null;
            // Formats in the conversion table are wrapped in a FormatConvertedBitmap, and
            // pixelFormat then names the target format rather than the source format.
            if (_convertTable.TryGetValue(bitmap.Format, out pixelFormat))
            {
                // An indexed source passes a new palette built from its own colors, so the
                // conversion reads the same colors.
                if (bitmap.Palette != null)
                    palette = new BitmapPalette(bitmap.Palette.Colors);

                bitmap = new FormatConvertedBitmap(bitmap, pixelFormat, palette, 0.0);
            }
            else
                pixelFormat = bitmap.Format;

            // Both direct and converted formats must appear here, or the method returns null
            // before allocating anything.
            if (!_formatTable.TryGetValue(pixelFormat, out originalPixelFormat))
                return null;

            width = bitmap.PixelWidth;
            height = bitmap.PixelHeight;
            // Rounds each row up to whole 32-bit words and gives the result in bytes. For example,
            // Bgr24 at width 3 gives (24*3 + 31) / 32 * 4 = 12 bytes, where 9 bytes hold pixels
            // and 3 are padding.
            stride = (bitmap.Format.BitsPerPixel * width + 32 - 1) / 32 * 4;
            count = stride * height;
            pixels = new byte[count];
            // Reads from the converted bitmap when one was created, since bitmap was reassigned
            // above.
            bitmap.CopyPixels(pixels, stride, 0);

            newBitmap = new Bitmap(width, height, originalPixelFormat);
            bounds = new Rectangle(0, 0, width, height);
            data = newBitmap.LockBits(bounds, System.Drawing.Imaging.ImageLockMode.WriteOnly, originalPixelFormat);
            // Writes all rows as one block starting at Scan0, so it relies on the locked bitmap
            // using the same row stride as the buffer.
            Marshal.Copy(pixels, 0, data.Scan0, count);
            newBitmap.UnlockBits(data);

			return newBitmap;
		}
	}
}
