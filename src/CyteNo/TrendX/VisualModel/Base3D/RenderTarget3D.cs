using CyteNo.TrendX.Collections.Tree;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// Render target for a 3D view; View narrows the base view to View3D with a cast that throws if
    /// the base view is of another type.
    /// </summary>
    public abstract class RenderTarget3D : RenderTarget
    {
        public new View3D View { get { return (View3D)base.View; } }

        // Kept as an object, so the render target loads without PresentationCore.
        private object _SnapMarkerBitmap;

        /// <summary>
        /// The image drawn at each snap position; the devices tint it with the edit tools' cursor
        /// colour. Unless set, it is an 11-pixel white square outline on a transparent ground.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource SnapMarkerBitmap
        {
            get
            {
                if (this._SnapMarkerBitmap == null)
                {
                    const int size = 11;
                    var pixels = new uint[size * size];
                    for (int y = 0; y < size; y++)
                        for (int x = 0; x < size; x++)
                            if (x == 0 || y == 0 || x == size - 1 || y == size - 1)
                                pixels[y * size + x] = 0xFFFFFFFFu;
                    var bitmap = System.Windows.Media.Imaging.BitmapSource.Create(size, size, 96, 96,
                        System.Windows.Media.PixelFormats.Bgra32, null, pixels, size * 4);
                    bitmap.Freeze();
                    this._SnapMarkerBitmap = bitmap;
                }
                return (System.Windows.Media.Imaging.BitmapSource)this._SnapMarkerBitmap;
            }
            set { this._SnapMarkerBitmap = value; }
        }

        private bool _EnablesLightweightDraw;
        public bool EnablesLightweightDraw
        {
            get { return this._EnablesLightweightDraw; }
            set { this._EnablesLightweightDraw = value; }
        }
    }
}
