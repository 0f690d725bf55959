/*
 * Draws a 2D circle with Direct3D 11 by handing its fill color, outline color and geometry to a
 * circle drawer fetched from the drawing context. The colors are packed into ARGB integers once,
 * at construction. An optional matrix is pushed onto the context's transform stack only while the
 * circle is drawn.
 */
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 円要素2Dの Direct3D 11 による描画を行います。
    /// </summary>
    public sealed class CircleElementDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
    {
        private readonly uint _brushColor;
        private readonly uint _penColor;
        private readonly Matrix4? _matrix;
        private readonly Circle2D _circle;

        public CircleElementDrawFragmentDirect3D11(Color brushColor, Color penColor, Matrix4? matrix, Circle2D circle)
        {
            // Converting here means each Draw call passes the stored packed values instead of
            // converting the Color again.
            this._brushColor = ColorType.ToArgb(brushColor);
            this._penColor   = ColorType.ToArgb(penColor);
            this._matrix     = matrix;
            this._circle     = circle;
        }

        public override void Draw(ElementDrawFragmentContextDirect3D11 context)
        {
            CircleDrawerHolder type = context.GetElementTypeResource<CircleDrawerHolder>();
            if (this._matrix.HasValue)
            {
                context.PushTransform(this._matrix.Value);
            }
            try
            {
                type.Draw(this._brushColor, this._penColor, this._circle);
            }
            finally
            {
                if (this._matrix.HasValue)
                {
                    context.PopTransform();
                }
            }
        }
    }
}
