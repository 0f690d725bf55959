/*
 * Turns WPF colors and packed uint values into the Direct3D-side Color, scaling each 0–255 byte
 * channel to a 0–1 float.
 */
namespace CyteNo.TrendX.Graphics.Direct3D
{
    /// <summary>
    /// Windows.Media.Colorの拡張メソッドを定義します。
    /// </summary>
    public static class ColorConverter
    {
        public static Color ToDirect3D(this System.Windows.Media.Color value)
        {
            // Each channel divided by 255f, e.g. R=255 gives 1f and R=51 gives 0.2f.
            return new Color(value.R / 255f, value.G / 255f, value.B / 255f, value.A / 255f);
        }

        public static Color ToDirect3DColor(this uint value)
        {
            return new Color(value);
        }

        public static Color ToDirect3D(uint value)
        {
            return ToDirect3DColor(value);
        }

    }
}
