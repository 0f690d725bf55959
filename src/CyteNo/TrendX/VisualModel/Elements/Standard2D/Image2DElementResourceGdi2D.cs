/*
 * Holds the GDI device image built from an image element's bitmap source and raw bytes, and
 * disposes it when the resource is disposed.
 */
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// GDI による <see cref="Image2DElement"/> のリソースを表します。
    /// </summary>
    public sealed class Image2DElementResourceGdi2D : ElementResource
    {
        /// <summary>
        /// イメージです。
        /// </summary>
        private DeviceImageGdi2D image;

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public Image2DElementResourceGdi2D(ElementDrawContextGdi2D context, BitmapSource source, byte[] bits)
        {
            // The device image is created immediately in the constructor from the source and bits;
            // the GDI draw context is not used here.
            Image = new DeviceImageGdi2D(source, bits);
        }

        /// <summary>
        /// イメージを取得または設定します。
        /// </summary>
        internal DeviceImageGdi2D Image
        {
            get
            {
                return image;
            }
            private set
            {
                image = value;
            }
        }

        /// <summary>
        /// 派生クラスで、マネージ リソースの破棄およびアンマネージ リソースの解放またはリセットを行います。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // With disposing false, as on a finalizer path, the image is not touched.
            if (!disposing)
            {
                return;
            }
            if (Image != null)
            {
                Image.Dispose();
                // Setting the reference to null after disposing means a repeated Dispose call does
                // nothing.
                Image = null;
            }
        }
    }
}
