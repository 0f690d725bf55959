/*
 * Holds a pen's dash pattern, colors and eraser flag in the 2D base and turns them into an
 * ElementPenDirect3D112D through CreatePen, which gives null when nothing would be drawn.
 */
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    public sealed class ElementPenFragmentDirect3D112D
        : ElementPenFragment2D
    {
        internal ElementPenFragmentDirect3D112D(double[] dashStyle, Color background)
            : base(0, dashStyle, background)
        {

        }

        internal ElementPenFragmentDirect3D112D(double[] dashStyle, Color background, Color foreground)
            : base(0, 0, dashStyle, background, foreground)
        {

        }

        private ElementPenFragmentDirect3D112D(Color color, bool isEraser)
            : base(0, null, color, isEraser)
        {
        }

        /// <summary>
        /// An eraser has no dash pattern and carries only the given color.
        /// </summary>
        internal static ElementPenFragmentDirect3D112D CreateEraser(Color color)
        {
            return new ElementPenFragmentDirect3D112D(color, true);
        }

        /// <summary>
        /// An eraser always gets an eraser pen, whatever its colors. A non-null but empty dash
        /// array gives no pen. Otherwise a pen is made only if at least one color has a non-zero
        /// alpha byte, so background 0x00FFFFFF with foreground 0x00000000 gives null.
        /// </summary>
        internal ElementPenDirect3D112D CreatePen()
        {
            if (this.IsEraser) {
                return new ElementPenDirect3D112D(true);
            }

            if (base.DashStyle != null && base.DashStyle.Length == 0) {
                return null;
            }

            bool hasBackgroundColor = (base.BackgroundColor & 0xFF000000) != 0;
            bool hasForegroundColor = (base.ForegroundColor & 0xFF000000) != 0;

            if (hasBackgroundColor || hasForegroundColor)
            {
                return new ElementPenDirect3D112D(base.DashStyle, base.BackgroundColor, base.ForegroundColor);
            }

            return null;
        }
    }
}
