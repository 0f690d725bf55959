namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Facts about formats.
    /// </summary>
    internal static class FormatHelper
    {
        /// <summary>
        /// The size of a pixel of the format, in bits; formats not named take 32.
        /// </summary>
        public static int BitsPerPixel(Format format)
        {
            switch (format)
            {
                case Format.L8:
                    return 8;
                case Format.R5G6B5:
                case Format.X1R5G5B5:
                case Format.L16:
                case Format.D16:
                case Format.D16Lockable:
                case Format.D15S1:
                case Format.Index16:
                    return 16;
                case Format.R8G8B8:
                    return 24;
                case Format.A16B16G16R16:
                    return 64;
                case Format.A32B32G32R32F:
                    return 128;
                default:
                    return 32;
            }
        }

        /// <summary>
        /// The bytes of a surface of the size and format.
        /// </summary>
        public static int Bytes(uint width, uint height, Format format)
        {
            return (int)(width * height * (uint)BitsPerPixel(format) / 8u);
        }
    }
}
