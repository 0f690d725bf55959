/*
 * Holds the Direct2D1 device image built from an image element's bitmap source and raw bytes, and
 * disposes it when the resource is disposed.
 */
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Direct2D1 による <see cref="Image2DElement"/> のリソースを表します。
    /// </summary>
    public sealed class Image2DElementResourceDirect2D1 : ElementResource
    {
        /// <summary>
        /// イメージです。
        /// </summary>
        private DeviceImageDirect2D1 image;

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public Image2DElementResourceDirect2D1(ElementDrawContextDirect2D1 context, BitmapSource source, byte[] bits)
        {
            // The device image is created immediately in the constructor from the source and bits;
            // the draw context is not used here.
            Image = new DeviceImageDirect2D1(source, bits);
        }

        /// <summary>
        /// イメージを取得または設定します。
        /// </summary>
        internal DeviceImageDirect2D1 Image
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
            // When Dispose runs with disposing false, as on a finalizer path, the image is left
            // alone.
            if (!disposing)
            {
                return;
            }
            if (Image != null)
            {
                Image.Dispose();
                // Clearing the reference after disposing makes a later Dispose call skip the image
                // instead of disposing it twice.
                Image = null;
            }
        }
    }
}
