/*
 * Builds Direct3D 9 textures either from an embedded assembly resource or from a WPF BitmapSource.
 * The bitmap path first rewrites pixel formats listed in conversionMap into nearby ones, then
 * picks the Direct3D format from formatMap, returning null if none fits. Pixels are copied into a
 * scratch offscreen surface at the bitmap's own size and then loaded into level 0 of a texture,
 * which is grown to powers of two when the device requires them. Both maps are built on first use
 * and kept for later calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Graphics.Direct3D9.Interop;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public static class TextureUtility
    {
        /// <summary>
        /// Maps WPF formats that have no formatMap entry to a format that does, e.g. Rgb24 to
        /// Bgr24.
        /// </summary>
        private static Dictionary<PixelFormat, PixelFormat> conversionMap;
        /// <summary>
        /// Resolves the resource name the same way as the effect loader, prefixing the assembly
        /// name.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public static Texture CreateTexture(
             this Device device,
             Type type,
             string path)
        {
            var assembly = type.Assembly;

            path = assembly.GetName().Name + '.' + path;

            using(var stream = assembly.GetManifestResourceStream(path))
            {
                return Texture.CreateFromFileInMemory(device, stream);
            }
        }

        private static void InitializeConversionMap()
        {
            // A non-null map means it was already built, so later calls skip the work.
            if(conversionMap != null)
            {
                return;
            }

            conversionMap = new Dictionary<PixelFormat, PixelFormat>();
            conversionMap.Add(PixelFormats.Bgr101010, PixelFormats.Bgr24);
            conversionMap.Add(PixelFormats.BlackWhite, PixelFormats.Gray8);
            conversionMap.Add(PixelFormats.Cmyk32, PixelFormats.Bgr24);
            conversionMap.Add(PixelFormats.Gray2, PixelFormats.Gray8);
            conversionMap.Add(PixelFormats.Gray32Float, PixelFormats.Gray16);
            conversionMap.Add(PixelFormats.Gray4, PixelFormats.Gray8);
            conversionMap.Add(PixelFormats.Indexed1, PixelFormats.Bgr24);
            conversionMap.Add(PixelFormats.Indexed2, PixelFormats.Bgr24);
            conversionMap.Add(PixelFormats.Indexed4, PixelFormats.Bgr24);
            conversionMap.Add(PixelFormats.Indexed8, PixelFormats.Bgr24);
            conversionMap.Add(PixelFormats.Rgb128Float, PixelFormats.Bgr24);
            conversionMap.Add(PixelFormats.Rgb24, PixelFormats.Bgr24);
            conversionMap.Add(PixelFormats.Rgb48, PixelFormats.Bgr24);
        }

        /// <summary>
        /// Maps WPF formats to the Direct3D format the texture and scratch surface are created
        /// with.
        /// </summary>
        private static Dictionary<PixelFormat, Format> formatMap;

        private static void InitializeFormatMap()
        {
            if(formatMap != null)
            {
                return;
            }

            formatMap = new Dictionary<PixelFormat, Format>();
            formatMap.Add(PixelFormats.Bgr24, Format.R8G8B8);
            formatMap.Add(PixelFormats.Bgr32, Format.X8R8G8B8);
            formatMap.Add(PixelFormats.Bgr555, Format.X1R5G5B5);
            formatMap.Add(PixelFormats.Bgr565, Format.R5G6B5);
            formatMap.Add(PixelFormats.Bgra32, Format.A8R8G8B8);
            formatMap.Add(PixelFormats.Gray16, Format.L16);
            formatMap.Add(PixelFormats.Gray8, Format.L8);
            formatMap.Add(PixelFormats.Pbgra32, Format.A8R8G8B8);
            formatMap.Add(PixelFormats.Prgba128Float, Format.A32B32G32R32F);
            formatMap.Add(PixelFormats.Prgba64, Format.A16B16G16R16);
            formatMap.Add(PixelFormats.Rgba128Float, Format.A32B32G32R32F);
            formatMap.Add(PixelFormats.Rgba64, Format.A16B16G16R16);
        }

        [SuppressMessage("Microsoft.Usage", "CA2202")]
        public static Texture CreateTexture(
            Device device,
            BitmapSource bitmap,
            uint mipLevels,
            Usage usage,
            Pool pool)
        {
            // Both maps must exist before the lookups below.
            InitializeConversionMap();
            InitializeFormatMap();

            PixelFormat convertedMapFormat;
            BitmapPalette palette = null;

            if(conversionMap.TryGetValue(bitmap.Format, out convertedMapFormat))
            {
                // The palette is copied for the conversion, since indexed formats need their
                // colours to expand into Bgr24.
                if(bitmap.Palette != null)
                {
                    palette = new BitmapPalette(bitmap.Palette.Colors);
                }

                // From here bitmap refers to the converted image, so later size, stride and
                // CopyPixels use the converted format.
                bitmap = new FormatConvertedBitmap(bitmap, convertedMapFormat, palette, 0);
            }
            else
            {
                // Formats without a conversion are looked up unchanged.
                convertedMapFormat = bitmap.Format;
            }

            Format format;

            // Formats in neither map yield null and no Direct3D objects are created.
            if(!formatMap.TryGetValue(convertedMapFormat, out format))
            {
                return null;
            }

            var originalWidth = (uint)bitmap.PixelWidth;
            var originalHeight = (uint)bitmap.PixelHeight;
            var convertedWidth = originalWidth;
            var convertedHeight = originalHeight;
            var filter = Filter.None;

            // On devices needing power-of-two sizes each side doubles from 1 until it reaches the
            // original, e.g. 300 becomes 512 and 1 stays 1.
            if((device.DeviceCaps.TextureCaps & TextureCaps.Pow2) != 0)
            {
                convertedWidth = convertedHeight = 1u;

                while(convertedWidth < originalWidth)
                {
                    convertedWidth *= 2;
                }
                while(convertedHeight < originalHeight)
                {
                    convertedHeight *= 2;
                }

                // Triangle filtering resamples the image to the enlarged size; otherwise sizes
                // match and no filter is used.
                filter = Filter.Triangle;
            }

            // Rounds each row up to a 4-byte boundary: Bgr24 at width 5 gives 120 bits,
            // (120+31)/32*4 = 16 bytes.
            var stride = (bitmap.Format.BitsPerPixel * originalWidth + 32u - 1u) / 32u * 4u;

            // Only level 0 is filled below, so the lower mip levels come from automatic
            // generation.
            usage |= Usage.AutoGenerateMipMap;

            var texture = Texture.Create(
                device,
                convertedWidth,
                convertedHeight,
                mipLevels,
                usage,
                format,
                pool);

            // The scratch surface keeps the original size so raw rows can be copied without
            // scaling.
            using(var offscreen = Surface.CreateOffscreenPlain(
                device,
                originalWidth,
                originalHeight,
                format,
                Pool.Scratch))
            {
                var pixels = new byte[stride * originalHeight];
                // Reads the whole image with the padded stride into one buffer.
                bitmap.CopyPixels(pixels, (int)stride, 0);

                var locked = offscreen.LockRect(LockFlags.Discard);
                try
                {
                    // Copies row by row, since the locked surface pitch may differ from stride.
                    var rowBytes = (int)((bitmap.Format.BitsPerPixel * originalWidth + 7u) / 8u);
                    locked.CopyRows(pixels, (int)stride, rowBytes, (int)originalHeight);
                }
                finally
                {
                    // Unlocks in finally so a failed copy still releases the surface before it is
                    // disposed.
                    offscreen.UnlockRect();
                }

                // The level-0 surface is disposed after loading; the texture itself stays alive.
                using(Surface surface = texture.GetSurfaceLevel(0))
                {
                    surface.LoadFromSurface(
                        null,
                        null,
                        offscreen,
                        null,
                        null,
                        filter,
                        0);
                }
            }

            // Only the texture leaves the method; the scratch and level-0 surfaces are already
            // disposed.
            return texture;
        }

        [Obsolete("CreateTexture")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Texture CreateFromBitmap(
           Device device,
           BitmapSource bitmap,
           uint mipLevels,
           Usage usage,
           Pool pool)
        {
            // Forwards unchanged to CreateTexture, and the attributes hide this name from editors.
            return CreateTexture(device, bitmap, mipLevels, usage, pool);
        }
    }
}
