/*
 * Per-type Direct3D 11 resource for the clip-area element, holding one texture made from the
 * rectangle tracker image. GetTexture builds the texture on first use and caches it, and the cache
 * is released when a Direct3D 11 render target is being disposed, so the next call builds it
 * again.
 */
using System.Runtime.InteropServices;
using System.Threading;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// Direct3D 11 ã«ãŠã‘ã‚‹ <see cref="ClipAreaElement"/> ã®è¨­å®šã‚’ã¾ã¨ã‚ãŸãƒ‡ãƒ¼ã‚¿ã§ã™ã€‚
    /// </summary>
    internal sealed class ClipAreaElementTypeResourceDirect3D11
        : ElementTypeResource
    {
        SpinLock textureLock = new SpinLock(false);
        /// <summary>
        /// Cached view of the tracker texture; null until GetTexture first runs and again after
        /// Destroy.
        /// </summary>
        private ShaderResourceView texture;

        #region éƒ¨å“ãƒªã‚½ãƒ¼ã‚¹å‡¦ç†
        /// <summary>
        /// ãƒªã‚½ãƒ¼ã‚¹ã‚’ç ´æ£„ã—ã¾ã™ã€‚
        /// </summary>
        private void Destroy()
        {
            // Disposes the cached view and clears it, so a later GetTexture builds a fresh one.
            if (this.texture != null)
            {
                this.texture.Dispose();
                this.texture = null;
            }
        }
        /// <summary>
        /// Copies the tracker bitmap into a byte array one row at a time, with stride = bits per
        /// pixel × width / 8; for example 32 bits and width 9 give 36 bytes. The array is pinned so
        /// its address stays fixed while Direct3D reads it as initial data, which an immutable
        /// texture needs.
        /// </summary>
        private static ShaderResourceView GetTextureCore(D3DDevice device)
        {
            var bmp = TrackerImages.GetImage(TrackerType.Rect);
            var width = bmp.PixelWidth;
            var height = bmp.PixelHeight;
            var bpp = bmp.Format.BitsPerPixel * width / 8;
            var pixels = new byte[bpp * height];
            bmp.CopyPixels(pixels, bpp, 0);
            var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                var ptr = handle.AddrOfPinnedObject();
                Texture2DDescription tex2dDesc = default(Texture2DDescription);
                SubresourceData[] subresData;
                tex2dDesc.Width = (uint)width;
                tex2dDesc.Height = (uint)height;
                tex2dDesc.MipLevels = 1;
                tex2dDesc.ArraySize = 1;
                tex2dDesc.Format = Format.B8G8R8A8UNorm;
                tex2dDesc.SampleDescription = new SampleDescription(1, 0);
                tex2dDesc.Usage = Usage.Immutable;
                tex2dDesc.BindingOptions = BindingOptions.ShaderResource;
                subresData = new SubresourceData[1];
                subresData[0].SystemMemory = ptr;
                subresData[0].SystemMemoryPitch = (uint)bpp;
                // The temporary Texture2D is disposed once the shader resource view has been made
                // from it.
                using (var tex2d = device.CreateTexture2D(tex2dDesc, subresData))
                {
                    return device.CreateShaderResourceView(tex2d);
                }
            }
            finally
            {
                // Unpins the pixel array even when creating the texture throws.
                handle.Free();
            }
        }
        /// <summary>
        /// Several callers may build a texture at the same time; CompareExchange keeps the first
        /// one stored, and any later builder disposes its own and returns the stored one.
        /// </summary>
        internal ShaderResourceView GetTexture(D3DDevice device)
        {
            if (this.texture != null) return this.texture;

            var newtex = GetTextureCore(device);
            var oldtex = Interlocked.CompareExchange(ref this.texture, newtex, null);
            if (oldtex != null) newtex.Dispose();
            return this.texture;
        }
        /// <summary>
        /// ãƒªã‚½ãƒ¼ã‚¹ã‚’ç ´æ£„ã—ã¾ã™ã€‚
        /// </summary>
        /// <param name="context">ãƒªã‚½ãƒ¼ã‚¹ç ´æ£„ã®çŠ¶æ³ã‚’æä¾›ã™ã‚‹ <see cref="ResourceDisposeContext"/>ã€‚</param>
        protected override void OnResourceDispose(ResourceDisposeContext context)
        {
            // Only disposals tied to a Direct3D 11 render target drop the texture.
            if (ResourceDisposeContext.Matches(context, typeof(Devices.Direct3D11.RenderTargetDirect3D11)))
            {
                Destroy();
            }
        }
        #endregion
    }
}
