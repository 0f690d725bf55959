using System.IO;
using System.Windows.Media.Imaging;
using BitmapSource = System.Windows.Media.Imaging.BitmapSource;

using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;

using CyteNo.TrendX.Graphics.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    /// <summary>
    /// Direct2D1 기반 이미지의 장치 리소스입니다.
    /// </summary>
    public sealed class DeviceImageDirect2D1 : DeviceImage
    {
        /// <summary>
        /// 이미지 소스를 나타냅니다.
        /// </summary>
        BitmapSource _source;

        /// <summary>
        /// 비트맵 비트를 나타냅니다.
        /// </summary>
        byte[] _bits;

        /// <summary>
        /// Direct2D 비트맵을 나타냅니다.
        /// </summary>
        D2DBitmap _dxBitmap;

        /// <summary>
        /// 비트맵 생성 동기화 객체를 나타냅니다.
        /// </summary>
        readonly object _sync = new object();

        /// <summary>
        /// Direct2D 비트맵으로 장치 리소스를 초기화합니다.
        /// </summary>
        /// <param name="bitmap">Direct2D 비트맵</param>
        public DeviceImageDirect2D1(D2DBitmap bitmap)
        {
            _dxBitmap = bitmap;
        }

        /// <summary>
        /// Wic 기반 메모리 비트맵 이미지의 장치 리소스를 초기화합니다.
        /// </summary>
        /// <param name="source">이미지 소스</param>
        /// <param name="bits">비트맵 비트</param>
        public DeviceImageDirect2D1(BitmapSource source, byte[] bits)
        {
            _source = source;
            _bits = bits;
        }

        /// <summary>
        /// 로드된 형식에 따라 비트맵을 리턴합니다.
        /// </summary>
        /// <param name="renderTarget">렌더링 타겟</param>
        /// <param name="imagingFactory">이미징 팩토리</param>
        /// <returns>비트맵</returns>
        D2DBitmap CreateBitmap(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget renderTarget, ImagingFactory imagingFactory)
        {
            // Decoding runs from the stored encoded bytes; the stream is closed once the bitmap is
            // created.
            using (MemoryStream memory = new MemoryStream(_bits))
                return BitmapUtility.CreateBitmap(renderTarget, imagingFactory, memory);
        }

        /// <summary>
        /// 실제 비트맵을 가져옵니다.
        /// </summary>
        /// <returns>실제 비트맵</returns>
        public D2DBitmap GetBitmap(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget renderTarget, ImagingFactory imagingFactory)
        {
            // The bitmap is made lazily on first request, bound to the render target given then;
            // later calls return it regardless of the target passed.
            if (_dxBitmap == null)
            {
                lock (_sync)
                {
                    if (_dxBitmap != null)
                        return _dxBitmap;

                    // With neither a bitmap nor source data, there is nothing to create and the result
                    // is null.
                    if (_source == null)
                        return null;

                    D2DBitmap bitmap = CreateBitmap(renderTarget, imagingFactory);
                    // Source data is dropped after the first attempt, even a failed one, so a null
                    // bitmap is never retried.
                    _source = null;
                    _bits = null;

                    if (bitmap == null)
                        return null;

                    // Only the thread holding the lock converts, so no other bitmap can have been
                    // stored and all callers share this one.
                    _dxBitmap = bitmap;
                }
            }

            return _dxBitmap;
        }

        /// <summary>
        /// 사용 중인 리소스를 해제합니다.
        /// </summary>
        /// <param name="disposing">false 인 경우에는 관리되는 객체를 해제하지 않습니다.</param>
        protected override void Dispose(bool disposing)
        {
            // The bitmap is released on both dispose paths, not only when disposing is true.
            if (_dxBitmap != null)
            {
                _dxBitmap.Dispose();
                _dxBitmap = null;
            }

            base.Dispose(disposing);
        }
    }
}
