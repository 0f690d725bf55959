using System;
using System.Drawing;

namespace CyteNo.TrendX.Graphics.Gdi
{
    /// <summary>
    /// Represents the converter of <see cref="Color"/>.
    /// </summary>
    public static class ColorConverter
    {
        /// <summary>
        /// Converts WPF color to GDI color.
        /// </summary>
        /// <param name="value">The WPF color.</param>
        /// <returns>The GDI color.</returns>
        public static Color ToGdi(this System.Windows.Media.Color value)
        {
            return System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
        }

        /// <summary>
        /// Converts <see cref="uint"/> color to GDI color.
        /// </summary>
        /// <param name="value">The Color value of the Double Word.</param>
        /// <returns>GDI color.</returns>
        public static Color ToGdiColor(this uint value)
        {
            // The cast keeps all 32 bits, read as 0xAARRGGBB. For example, 0xFF0000FF gives opaque
            // blue, and values above int.MaxValue simply turn negative.
            return System.Drawing.Color.FromArgb((int)value);
        }
    }
}
