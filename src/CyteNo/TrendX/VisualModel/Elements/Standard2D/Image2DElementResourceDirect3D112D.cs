/*
 * Holds the native images used to draw a 2D image element on the Direct3D 11 2D-profile device.
 * The constructor builds two device images from the same bitmap and file bytes, one of the
 * Direct3D kind and one of the Direct2D kind. Drawing code reads them through the internal Image
 * and Image2 properties. Dispose releases both images and clears the references.
 */
using System;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 2D 図要素のうち Direct3D 11 (2D プロフィール側)の描画デバイスによって描画を行うネイティブ資源を取り扱います。
    /// </summary>
    public sealed class Image2DElementResourceDirect3D112D : ElementResource
    {
        private DeviceImageDirect3D112D _image;
        private DeviceImageDirect2D1 _image2 = null;

        #region Image2DElementResourceDirect3D112D(ElementDrawContextDirect3D112D context, BitmapSource source, byte[] bits)
        /// <summary>
        /// <see cref="Image2DElementResourceDirect3D112D"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="context">
        /// ネイティブ資源の割り当てに使用する描画用コンテキスト。
        /// </param>
        /// <param name="source">
        /// ネイティブ資源の元となる画像。
        /// </param>
        /// <param name="bits"> <paramref name="source"/>
        /// の指す画像ファイルのバイト配列。
        /// </param>
        public Image2DElementResourceDirect3D112D(ElementDrawContextDirect3D112D context, BitmapSource source, byte[] bits)
        {
            // Both images are built from the same source and byte array, so each property offers
            // the same picture for its own device kind.
            this.Image = new DeviceImageDirect3D112D(source, bits);
            this.Image2 = new DeviceImageDirect2D1(source, bits);
        }
        #endregion

        #region internal Image { get; private set; }
        // Image プロパティ
        internal DeviceImageDirect3D112D Image
        {
            get => this._image;
            private set => this._image = value;
        }
        #endregion

        internal DeviceImageDirect2D1 Image2
        {
            get => this._image2;
            private set => this._image2 = value;
        }
        #region override Dispose(Boolean disposing)
        // Dispose メソッド (全般)
        /// <summary>
        /// 要素の描画に使用するネイティブ資源を解放します。
        /// </summary>
        /// <param name="disposing"> <b>true</b>
        /// を指定すると、<see cref="Dispose()"/> メソッドから呼び出されています。
        /// <b>false</b> を指定すると、ファイナライザから呼び出されています。
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            // Native images are released only on the explicit Dispose path; when this is called
            // with false, nothing is freed here.
            if (disposing)
            {
                if (this.Image != null)
                {
                    ((DeviceImage)this.Image).Dispose();
                    // Clearing the reference makes a second Dispose call skip this image instead
                    // of disposing it again.
                    this.Image = null;
                }
                if (this.Image2 != null)
                {
                    ((DeviceImage)this.Image2).Dispose();
                    this.Image2 = null;
                }
            }
        }
        #endregion
    }
}
