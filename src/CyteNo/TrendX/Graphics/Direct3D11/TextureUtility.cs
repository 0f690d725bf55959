/*
 * Turns WPF bitmaps and encoded image data into Direct3D 11 texture inputs that fit within the
 * device's maximum texture dimension. GetMaxTextureSize maps the device feature level to that
 * limit. The three GetSupportedImageLoadInformation overloads read image information from a
 * pointer, a byte array or a stream and hand it to CheckMaxTextureSize, which shrinks width and
 * height in proportion when the larger side exceeds the limit. CreateTexture looks the bitmap
 * format up in a fixed read-only table, converts and scales the bitmap with WPF as needed, copies
 * its pixels into a pinned array and creates a texture from them.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using SampleDescription = Microsoft.WindowsAPICodePack.DirectX.Graphics.SampleDescription;

namespace CyteNo.TrendX.Graphics.Direct3D11
{
    static public class TextureUtility
    {
        #region Private Structs

        /// <summary>
        /// One table row: the bitmap format to match, the WPF format to convert to, and the DXGI
        /// format the converted bytes are uploaded as. The bytes are copied unchanged, so
        /// TargetFormat and DxgiFormat must share one memory layout.
        /// </summary>
        private struct FormatMapping
        {
            #region Public Constructors
            public FormatMapping(PixelFormat src, PixelFormat dest, Format destFormat)
            {
                this.SourceFormat = src;
                this.TargetFormat = dest;
                this.DxgiFormat = destFormat;
            }
            #endregion
            public readonly PixelFormat SourceFormat;
            public readonly PixelFormat TargetFormat;
            public readonly Format DxgiFormat;
        }
        #endregion
        #region Public Static Methods

        /// <summary>
        /// D3D11 generic function for GetMaxTextureSize.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ff476876(v=vs.85).aspx
        /// </remarks>
        static public int GetMaxTextureSize(this D3DDevice device)
        {
            // Feature level 11 uses the Direct3D 11 constant, both 10.x levels use the Direct3D 10
            // constant, and 9.3 allows 4096. Any level not listed falls back to 2048, the smallest
            // limit here.
            switch (device.DeviceFeatureLevel)
            {
                case FeatureLevel.Level_11_1:
                case FeatureLevel.Level_11_0:
                    return Direct3DConstants.ReqTexture2DUOrVDimension; // 16384

                case FeatureLevel.Level_10_1:
                    return CyteNo.TrendX.Graphics.Direct3D10.Direct3DConstants.ReqTexture2DUOrVDimension;

                case FeatureLevel.Level_10_0:
                    return CyteNo.TrendX.Graphics.Direct3D10.Direct3DConstants.ReqTexture2DUOrVDimension;

                case FeatureLevel.Level_9_3:
                    return 4096;

                case FeatureLevel.Level_9_2:
                case FeatureLevel.Level_9_1:
                    return 2048;

                default:
                    return 2048;
            }
        }

        /// <summary>
        /// Scales by the larger side so the aspect ratio is kept. Example at level 9_3 (limit
        /// 4096): for 8000x3000 the multiplier is 0.512, giving 4096x1536. If the image already
        /// fits, Width and Height keep the values set by the ImageLoadInformation constructor.
        /// </summary>
        static private ImageLoadInformation CheckMaxTextureSize(D3DDevice device, ImageInformation imageInfo, uint mipLevels)
        {
            var loadInfo = new ImageLoadInformation();

            loadInfo.MipLevels = mipLevels;

            var maxSize = GetMaxTextureSize(device);
            var maxDimension = System.Math.Max(imageInfo.Width, imageInfo.Height);

            if (maxDimension > maxSize)
            {
                var multiplier = (double)maxSize / maxDimension;

                // The casts to uint truncate toward zero, so a scaled side never ends up larger
                // than the limit.
                loadInfo.Width = (uint)(imageInfo.Width * multiplier);
                loadInfo.Height = (uint)(imageInfo.Height * multiplier);
            }

            return loadInfo;
        }

        /// <summary>
        /// The overloads differ only in where the image information is read from; the size check
        /// itself is shared.
        /// </summary>
        static public ImageLoadInformation GetSupportedImageLoadInformation(this D3DDevice device, IntPtr data, uint dataSize, uint mipLevels)
        {
            var imageInfo = ImageInformationFactory.GetFromMemory(data, dataSize);

            return CheckMaxTextureSize(device, imageInfo, mipLevels);
        }

        static public ImageLoadInformation GetSupportedImageLoadInformation(this D3DDevice device, byte[] data, uint mipLevels)
        {
            var imageInfo = ImageInformationFactory.GetFromMemory(data);

            return CheckMaxTextureSize(device, imageInfo, mipLevels);
        }

        static public ImageLoadInformation GetSupportedImageLoadInformation(this D3DDevice device, Stream stream, uint mipLevels)
        {
            var imageInfo = ImageInformationFactory.GetFromStream(stream);

            return CheckMaxTextureSize(device, imageInfo, mipLevels);
        }

        /// <summary>
        /// Maps of source formats to the closest supported WIC Pixel Format as well as the equivalent D3D11 Texture2D format.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ee719654(v=vs.85).aspx#WIC_and_DXGI
        /// </summary>
        static private readonly FormatMapping[] mapFormats = new FormatMapping[]
            {
                new FormatMapping( PixelFormats.Bgr101010, PixelFormats.Bgr32, Format.B8G8R8X8UniformNormalized ),
                new FormatMapping( PixelFormats.Bgr24, PixelFormats.Bgr32, Format.B8G8R8X8UniformNormalized ),
                new FormatMapping( PixelFormats.Bgr32, PixelFormats.Bgr32, Format.B8G8R8X8UniformNormalized ),
                new FormatMapping( PixelFormats.Bgr555, PixelFormats.Bgr32, Format.B8G8R8X8UniformNormalized ),
                new FormatMapping( PixelFormats.Bgr565, PixelFormats.Bgr32, Format.B8G8R8X8UniformNormalized ),

                new FormatMapping( PixelFormats.Bgra32, PixelFormats.Bgra32, Format.B8G8R8A8UniformNormalized ),
                new FormatMapping( PixelFormats.BlackWhite, PixelFormats.Gray8, Format.R8UniformNormalized ),
                new FormatMapping( PixelFormats.Cmyk32, PixelFormats.Bgr32, Format.B8G8R8X8UniformNormalized ),

                new FormatMapping( PixelFormats.Gray16, PixelFormats.Gray16, Format.R16UniformNormalized ),
                new FormatMapping( PixelFormats.Gray2, PixelFormats.Gray8, Format.R8UniformNormalized ),
                new FormatMapping( PixelFormats.Gray32Float, PixelFormats.Gray32Float, Format.R32Float ),
                new FormatMapping( PixelFormats.Gray4, PixelFormats.Gray8, Format.R8UniformNormalized ),
                new FormatMapping( PixelFormats.Gray8, PixelFormats.Gray8, Format.R8UniformNormalized ),

                new FormatMapping( PixelFormats.Pbgra32, PixelFormats.Bgra32, Format.B8G8R8A8UniformNormalized ),

                new FormatMapping( PixelFormats.Prgba128Float, PixelFormats.Rgba128Float, Format.R32G32B32A32Float ),
                new FormatMapping( PixelFormats.Prgba64, PixelFormats.Rgba64, Format.R16G16B16A16UniformNormalized ),

                new FormatMapping( PixelFormats.Rgb128Float, PixelFormats.Rgb128Float, Format.R32G32B32A32Float ),
                new FormatMapping( PixelFormats.Rgb24, PixelFormats.Bgr32, Format.B8G8R8X8UniformNormalized ),
                new FormatMapping( PixelFormats.Rgb48, PixelFormats.Bgr32, Format.B8G8R8X8UniformNormalized ),
                new FormatMapping( PixelFormats.Rgba128Float, PixelFormats.Rgba128Float, Format.R32G32B32A32Float ),
                new FormatMapping( PixelFormats.Rgba64, PixelFormats.Rgba64, Format.R16G16B16A16UniformNormalized ),
            };

        /// <summary>
        /// Fills a D3D11 Texture2D object from a (WPF) BitmapSource.
        /// </summary>
        static public Texture2D CreateTexture(this D3DDevice device, BitmapSource bitmap, uint mipLevels)
        {
            var pixelFormat = bitmap.Format;
            var palette = bitmap.Palette;

            // Convert bitmap format
            if (palette != null)
            {
                // The palette only chooses the lookup key. Any entry that is not fully opaque
                // selects Bgra32; otherwise Bgr32 is used. The bitmap itself stays indexed until
                // the conversion below.
                bool hasAlpha = palette.Colors.Any(col => col.A != 255);
                if (hasAlpha == false)
                    pixelFormat = PixelFormats.Bgr32;
                else pixelFormat = PixelFormats.Bgra32;
            }

            // FindIndex returns -1 for a format missing from the table. CreateTexture then returns
            // null instead of throwing, so callers must check for null.
            var selectedFormatIndex = Array.FindIndex(mapFormats, format => format.SourceFormat == pixelFormat);
            if (selectedFormatIndex < 0)
            {
                return null; // Desired pixel format not found.
            }

            var selectedFormat = mapFormats[selectedFormatIndex];
            // The comparison uses the bitmap's own format, not the lookup key. Paletted bitmaps
            // are therefore always converted, while a Bgr32 bitmap passes through unchanged. A
            // Bgr24 bitmap, for example, becomes Bgr32.
            if (selectedFormat.TargetFormat != bitmap.Format)
            {
                // Convert the bitmap, because DirectX does not support this format.
                bitmap = new FormatConvertedBitmap(bitmap, selectedFormat.TargetFormat, palette, 0.0);
            }

            var maxSize = GetMaxTextureSize(device);
            var maxDimension = System.Math.Max(bitmap.PixelWidth, bitmap.PixelHeight);

            // Scaling happens after conversion and uses the same proportional rule as
            // CheckMaxTextureSize. Example: 5000x2500 at a limit of 4096 gives a multiplier of
            // 0.8192, so the result is about 4096x2048.
            if (maxDimension > maxSize)
            {
                var multiplier = (double)maxSize / maxDimension;

                var st = new ScaleTransform(multiplier, multiplier);
                bitmap = new TransformedBitmap(bitmap, st);
            }

            var pixelWidth = bitmap.PixelWidth;
            var pixelHeight = bitmap.PixelHeight;
            PixelFormat pf = bitmap.Format;

            // Rounds each row up to a whole number of 4-byte words. For Gray8 at width 5 the row
            // is (40+31)/32*4 = 8 bytes, not 5. For Bgr32 at width 3 it is 12 bytes. The same
            // stride is passed as SystemMemoryPitch, so the padding at the end of each row is
            // skipped when the texture is filled.
            int rawStride = (pf.BitsPerPixel * pixelWidth + 31) / 32 * 4;
            var pixelHeightInBytes = rawStride * pixelHeight;

            var pixels = new byte[pixelHeightInBytes];
            bitmap.CopyPixels(pixels, rawStride, 0);

            // Pinning stops the garbage collector from moving the array while native code reads
            // from its address. The handle is freed in the finally block once CreateTexture2D has
            // returned, because Direct3D 11 takes its copy of the initial data when the texture is
            // created.
            var pinnedArray = GCHandle.Alloc(pixels, GCHandleType.Pinned);

            try
            {
                var pixelsPtr = pinnedArray.AddrOfPinnedObject();
                var texture2dDesc = new Texture2DDescription();
                var subresourceData = new SubresourceData();

                texture2dDesc.Width = (uint)pixelWidth;
                texture2dDesc.Height = (uint)pixelHeight;
                // Only one initial-data entry is passed, so the texture holds a single mip level
                // filled from this array.
                texture2dDesc.MipLevels = 1;
                // The texture is a single non-array image with no multisampling (count 1, quality
                // 0), and it can only be bound for shader reads.
                texture2dDesc.ArraySize = 1;
                texture2dDesc.Format = selectedFormat.DxgiFormat;
                texture2dDesc.BindingOptions = BindingOptions.ShaderResource;
                texture2dDesc.SampleDescription = new SampleDescription(1, 0);

                subresourceData.SystemMemory = pixelsPtr;
                subresourceData.SystemMemoryPitch = (uint)rawStride;

                return device.CreateTexture2D(texture2dDesc,
                    new SubresourceData[] { subresourceData });
            }
            finally
            {
                pinnedArray.Free();
            }
        }
        #endregion
    }
}
