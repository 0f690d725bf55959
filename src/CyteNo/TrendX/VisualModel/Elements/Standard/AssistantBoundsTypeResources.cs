/*
 * Holds tracker images shared by elements, one resource per render target kind. The two Direct3D11
 * variants stack every tracker image vertically into one immutable texture and build its shader
 * resource view lazily on first request. The GDI variant caches one System.Drawing bitmap per
 * tracker type, created on demand under a spin lock. Each releases its objects only when the
 * dispose context matches its own render target type, and clears the field so the next request
 * builds them again.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using Bitmap = System.Drawing.Bitmap;
using D3D11 = Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using DXGI = Microsoft.WindowsAPICodePack.DirectX.Graphics;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
    #region 2D

    #region Direct3D11
    /// <summary> トラッカーイメージの共有リソース (Direct3D11) </summary>
    internal sealed class TrackerImageResourceDirect3D11 : ElementTypeResource
    {
        #region Objects

        /// <summary> トラッカーリソースビュー </summary>
        private D3D11.ShaderResourceView _hTrackerResourceView;

        /// <summary> ロックスピン </summary>
        private SpinLock _lockSpin = new SpinLock(false);

        #endregion

        #region Functions

        private void ResourceDispose()
        {
            // Setting the field to null lets the next GetShaderView call build a fresh view.
            if (_hTrackerResourceView is not null) { _hTrackerResourceView.Dispose(); _hTrackerResourceView = null; }
        }

        private static D3D11.ShaderResourceView CreateHTracker(D3D11.D3DDevice device)
        {
            // The texture has one band per tracker type. For example, 8 images of 16x16 at 32 bits
            // per pixel give a stride of 64 bytes, 1024 bytes per image, an 8192-byte buffer and a
            // 16x128 texture.
            int w = TrackerImages.ItemCount;
            int width = 0, height = 0, stride = 0, index = 0;
            byte[] buffer = null;
            // The indices 0 to w-1 are cast through byte to TrackerType, and GetImage runs only as
            // the enumerator advances.
            var bitmaps = Enumerable.Range(0, w).Select(i => TrackerImages.GetImage((TrackerType)(byte)i));
            using (var e = bitmaps.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var bitmap = e.Current;
                    // Width, height and format come from the first image only. Every later image
                    // must match them, because its copy offset and row pitch are derived from
                    // these values.
                    if (buffer is null) { width = bitmap.PixelWidth; height = bitmap.PixelHeight; var format = bitmap.Format; stride = (format.BitsPerPixel * width) / 8; buffer = new byte[(stride * height) * w]; }
                    // An offset of stride*height*index puts image number index at rows
                    // index*height onward.
                    bitmap.CopyPixels(buffer, stride, stride * height * index);
                    index++;
                }
            }

            // The buffer is pinned so its address stays fixed while CreateTexture2D reads the
            // initial data, and it is unpinned in finally even if creation throws.
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                var addr = handle.AddrOfPinnedObject();
                var description = new D3D11.Texture2DDescription();
                var subresource = new D3D11.SubresourceData[1];
                description.Width = (uint)width;
                description.Height = (uint)(height * w);
                description.MipLevels = 1;
                description.ArraySize = 1;
                // The format takes 4 bytes per pixel, so stride matches the texture rows only when
                // the source images are 32 bits per pixel.
                description.Format = DXGI.Format.B8G8R8A8UNorm;
                description.SampleDescription = new DXGI.SampleDescription(1, 0);
                // Immutable content can't be changed after creation, so new images need a disposed
                // and rebuilt view.
                description.Usage = D3D11.Usage.Immutable;
                description.BindingOptions = D3D11.BindingOptions.ShaderResource;

                subresource[0] = new D3D11.SubresourceData();
                subresource[0].SystemMemory = addr;
                subresource[0].SystemMemoryPitch = (uint)stride;

                // The local texture wrapper is released once the view exists; callers keep only
                // the view.
                using (var texture = device.CreateTexture2D(description, subresource))
                    return device.CreateShaderResourceView(texture);
            }
            finally { handle.Free(); }
        }

        /// <summary> <see cref="_hTrackerResourceView"/>を取得 (未作成なら新規作成) </summary>
        internal D3D11.ShaderResourceView GetShaderView(D3D11.D3DDevice device)
        {
            if (_hTrackerResourceView is null)
            {
                var view = CreateHTracker(device);
                // Two threads may both find the field null and both create a view. CompareExchange
                // installs only the first, and the loser disposes its own, so every caller gets
                // the stored view.
                if (Interlocked.CompareExchange(ref _hTrackerResourceView, view, null) is not null) view.Dispose();
            }
            return _hTrackerResourceView;
        }

        #endregion

        protected override void OnResourceDispose(ResourceDisposeContext context)
        {
            // Only a dispose for the Direct3D11 render target releases the view; other contexts
            // leave it cached.
            if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D11))) this.ResourceDispose();
        }
    }
    #endregion

    #region Direct3D11 on Direct2D1
    /// <summary> トラッカーイメージの共有リソース (Direct3D11 on Direct2D1) </summary>
    internal sealed class TrackerImageResource2D : ElementTypeResource
    {
        #region Objects

        /// <summary> トラッカーリソースビュー </summary>
        private D3D11.ShaderResourceView _hTrackerResourceView;

        /// <summary> ロックスピン </summary>
        private SpinLock _lockSpin = new SpinLock(false);

        #endregion

        #region Functions

        private void ResourceDispose()
        {
            // Nulling the field makes the next GetShaderView rebuild the view.
            if (_hTrackerResourceView is not null) { _hTrackerResourceView.Dispose(); _hTrackerResourceView = null; }
        }

        /// <summary>
        /// Builds the same vertically stacked atlas as the Direct3D11 variant, with the same rules
        /// on image sizes.
        /// </summary>
        private static D3D11.ShaderResourceView CreateHTracker(D3D11.D3DDevice device)
        {
            int w = TrackerImages.ItemCount;
            int width = 0, height = 0, stride = 0, index = 0;
            byte[] buffer = null;
            var bitmaps = Enumerable.Range(0, w).Select(i => TrackerImages.GetImage((TrackerType)(byte)i));
            using (var e = bitmaps.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var bitmap = e.Current;
                    if (buffer is null) { width = bitmap.PixelWidth; height = bitmap.PixelHeight; var format = bitmap.Format; stride = (format.BitsPerPixel * width) / 8; buffer = new byte[(stride * height) * w]; }
                    bitmap.CopyPixels(buffer, stride, stride * height * index);
                    index++;
                }
            }

            // Pinned for the same reason: the texture reads its initial data from this address.
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                var addr = handle.AddrOfPinnedObject();
                var description = new D3D11.Texture2DDescription();
                var subresource = new D3D11.SubresourceData[1];
                description.Width = (uint)width;
                description.Height = (uint)(height * w);
                description.MipLevels = 1;
                description.ArraySize = 1;
                description.Format = DXGI.Format.B8G8R8A8UNorm;
                description.SampleDescription = new DXGI.SampleDescription(1, 0);
                description.Usage = D3D11.Usage.Immutable;
                description.BindingOptions = D3D11.BindingOptions.ShaderResource;

                subresource[0] = new D3D11.SubresourceData();
                subresource[0].SystemMemory = addr;
                subresource[0].SystemMemoryPitch = (uint)stride;

                using (var texture = device.CreateTexture2D(description, subresource))
                    return device.CreateShaderResourceView(texture);
            }
            finally { handle.Free(); }
        }

        /// <summary> <see cref="_hTrackerResourceView"/>を取得 (未作成なら新規作成) </summary>
        internal D3D11.ShaderResourceView GetShaderView(D3D11.D3DDevice device)
        {
            if (_hTrackerResourceView is null)
            {
                var view = CreateHTracker(device);
                // Same race handling: the first view stored wins and a duplicate is disposed.
                if (Interlocked.CompareExchange(ref _hTrackerResourceView, view, null) is not null) view.Dispose();
            }
            return _hTrackerResourceView;
        }

        #endregion

        protected override void OnResourceDispose(ResourceDisposeContext context)
        {
            // Released only for the Direct3D11-on-Direct2D1 render target.
            if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D112D))) this.ResourceDispose();
        }
    }
    #endregion

    #region Gdi
    /// <summary> トラッカービットマップの共有リソース (Gdi) </summary>
    internal sealed class TrackerBitmapResourceGdi2D : ElementTypeResource
    {
        #region Objects

        /// <summary> トラッカーイメージ </summary>
        private Bitmap[] _hTrackerImages;

        /// <summary> ロックスピン </summary>
        private SpinLock _lockSpin = new SpinLock(false);

        #endregion

        #region Functions

        private void ResourceDispose()
        {
            if (_hTrackerImages is not null)
            {
                // Every cached bitmap that isn't null is disposed, and then the array is dropped
                // so LoadBitmap rebuilds entries on demand.
                var horizontalBitmaps = _hTrackerImages;
                foreach (var bitmap in horizontalBitmaps)
                    if (bitmap is not null) bitmap.Dispose();
                _hTrackerImages = null;
            }
        }

        private Bitmap Create(TrackerType t)
        {
            Bitmap image = null;
            // A cached bitmap is shared with other callers and owned by this resource, so callers
            // must not dispose it.
            if (_hTrackerImages is not null && (image = _hTrackerImages[(int)t]) is not null) return image; //共有

            var source = TrackerImages.GetImage(t);
            // If no source image exists, a null entry is stored; null isn't treated as cached, so
            // later calls try again.
            image = source is null ? null : Graphics.Gdi.BitmapUtility.CreateBitmap(source);
            // The array is sized by ItemCount and indexed by (int)t, so t must be below ItemCount.
            if (_hTrackerImages is null) _hTrackerImages = new Bitmap[TrackerImages.ItemCount];
            _hTrackerImages[(int)t] = image;
            return image;
        }

        /// <summary> <see cref="_hTrackerImages"/>から取得 (未作成なら新規作成) </summary>
        internal Bitmap LoadBitmap(TrackerType t)
        {
            // Create runs through LockUtility.Lock with _lockSpin, because it reads and lazily
            // fills the shared array.
            return LockUtility.Lock(ref _lockSpin, () => this.Create(t));
        }

        #endregion

        protected override void OnResourceDispose(ResourceDisposeContext context)
        {
            // Only a dispose for the GDI render target frees the bitmaps.
            if (ResourceDisposeContext.Matches(context, typeof(RenderTargetGdi2D))) this.ResourceDispose();
        }
    }
    #endregion

    #endregion
}
