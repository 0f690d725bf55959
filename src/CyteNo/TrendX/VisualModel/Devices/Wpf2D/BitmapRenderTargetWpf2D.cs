/*
 * Renders an element block into a wrapped WPF RenderTargetBitmap: it draws into a DrawingVisual,
 * scales the visual by 96 over the bitmap's DPI, and then renders that visual into the bitmap.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media;

using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
    /// <summary>
    /// BitmapRenderTargetWpf2D is BitmapRenderTargetと類似しているので注意。
    /// </summary>
    public sealed class BitmapRenderTargetWpf2D : StillRenderTargetWpf2D
    {
        readonly SafeRenderTargetBitmap _safeBitmap;

        /// <summary>
        /// initialize new instance of <see cref="BitmapRenderTargetWpf2D"/>
        /// </summary>
        public BitmapRenderTargetWpf2D(RenderTargetBitmap bitmap)
            : base(1.0)
        {
            _safeBitmap = new SafeRenderTargetBitmap(bitmap);
        }

        public override RenderTarget CreateInstance()
        {
            // Builds a new target around the bitmap obtained by converting the wrapper back to
            // RenderTargetBitmap.
            return new BitmapRenderTargetWpf2D((RenderTargetBitmap)_safeBitmap);
        }

        public override void RenderStill(UpdateRenderParameter parameter, ElementBlock elementBlock)
        {
            var drawingVisual = new DrawingVisual();

            // Disposing the drawing context closes it, which commits the drawing before the visual
            // is rendered below.
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                Render(drawingContext, parameter, elementBlock);
            }

            // For a 192 DPI bitmap the factor on that axis is 96/192 = 0.5.
            drawingVisual.Transform = new ScaleTransform(96.0 / _safeBitmap.DpiX, 96.0 / _safeBitmap.DpiY);

            _safeBitmap.Render(drawingVisual);
        }
    }
}
