/*
 * Pairs an optional fill brush with an optional pen and owns both. Each Draw overload fills first
 * and strokes second, so the outline lands on top of the fill, and a null brush or pen is skipped.
 * Dispose releases both one time and nulls them, so a Draw after disposal draws nothing.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
    public sealed class ElementBrushAndPenDirect3D112D
        : System.IDisposable
    {
        /// <summary>
        /// Set by Dispose so that a second call returns at once instead of disposing the brush and
        /// pen again.
        /// </summary>
        private bool isDispoed;

        private ElementBrushDirect3D112D brush;
        private ElementPenDirect3D112D pen;

        internal ElementBrushAndPenDirect3D112D(ElementBrushDirect3D112D brush, ElementPenDirect3D112D pen)
        {
            this.Brush = brush;
            this.Pen = pen;
        }

        public ElementBrushDirect3D112D Brush
        {
            get
            {
                return this.brush;
            }
            private set
            {
                this.brush = value;
            }
        }

        public ElementPenDirect3D112D Pen
        {
            get
            {
                return this.pen;
            }
            private set
            {
                this.pen = value;
            }
        }

        /// <summary>
        /// The brush gets the fill and geometry callbacks, and the pen gets the draw callback
        /// through DrawWithStroke, which works out stroke width and dash style from the context
        /// before calling it.
        /// </summary>
        public void Draw(ElementDrawFragmentContextDirect3D112D context, ElementBrushDirect3D112D.FillGeometryCallback fillGeometry, ElementPenDirect3D112D.DrawGeometryCallback drawGeometry, ElementBrushDirect3D112D.GetGeometryCallback getGeometry)
        {
            if (this.Brush != null) {
                this.Brush.Draw(context, fillGeometry, getGeometry);
            }

            if (this.Pen != null) {
                this.Pen.DrawWithStroke(context, drawGeometry);
            }
        }

        /// <summary>
        /// Same fill-then-stroke order as the callback overload, with both parts drawing the given
        /// Direct2D geometry.
        /// </summary>
        public void Draw(ElementDrawFragmentContextDirect3D112D context, Geometry geometry)
        {
            if (this.Brush != null) {
                this.Brush.Draw(context, geometry);
            }

            if (this.Pen != null) {
                this.Pen.Draw(context, geometry);
            }
        }

        private void Dispose(bool disposing)
        {
            // The class declares no finalizer, so only the call from Dispose() with true reaches
            // the release steps below.
            if (!disposing) {
                return;
            }

            if (this.Brush != null) {
                this.Brush.Dispose();
                // Nulling through the private setter makes later Draw calls skip the released
                // brush.
                this.Brush = null;
            }

            if (this.Pen != null) {
                this.Pen.Dispose();
                this.Pen = null;
            }
        }

        public void Dispose()
        {
            if (this.isDispoed) {
                return;
            }

            // The flag is set before the work runs, so a repeated call returns even if releasing
            // the brush or pen throws.
            this.isDispoed = true;
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
