/*
 * A brush fragment with one fixed ARGB color, given either as a WPF Color converted through
 * ColorType.ToArgb or as a packed uint. CreateBrush makes a new ElementBrushDirect3D112D from this
 * fragment and that color on every call.
 */
using System.Windows.Media;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    public sealed class SolidElementBrushFragmentDirect3D112D : ElementBrushFragmentDirect3D112D
    {
        /// <summary>
        /// Packed ARGB value, stored as given when the uint constructor is used.
        /// </summary>
        private readonly uint color;

        public SolidElementBrushFragmentDirect3D112D(uint stateColor, Color color)
            : base(stateColor)
        {
            this.color = ColorType.ToArgb(color);
        }

        public SolidElementBrushFragmentDirect3D112D(uint stateColor, uint color)
            : base(stateColor)
        {
            this.color = color;
        }

        /// <summary>
        /// Element position and translation are not used, so every call gives an equal brush with
        /// the same color.
        /// </summary>
        public override ElementBrushDirect3D112D CreateBrush(
            ElementDrawFragmentContextDirect3D112D context,
            Math.Geometry.Vector2 elementPosition,
            Math.Geometry.Vector2? translation)
        {
            return new ElementBrushDirect3D112D(this, color);
        }
    }
}
