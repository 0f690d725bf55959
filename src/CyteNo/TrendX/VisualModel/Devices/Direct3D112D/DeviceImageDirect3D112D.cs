/*
 * Keeps an image for the Direct3D 11 device, either as a ready shader resource view or as encoded
 * bytes with their BitmapSource, and turns the bytes into a texture on the first GetTexture call.
 * Once a load has been tried, source and bits are dropped, so later calls return only the cached
 * texture or null. Interlocked.CompareExchange lets only one thread's texture be stored, and a
 * texture that loses the race is disposed. Dispose releases the stored texture before the base
 * class cleans up.
 */
using System.Threading;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Graphics.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    public sealed class DeviceImageDirect3D112D : DeviceImage
    {
        private BitmapSource source;
        private byte[] bits;
        private ShaderResourceView texture;

        public DeviceImageDirect3D112D(ShaderResourceView texture)
        {
            this.texture = texture;
        }

        public DeviceImageDirect3D112D(BitmapSource source, byte[] bits)
        {
            this.source = source;
            this.bits = bits;
        }

        private ShaderResourceView LoadTexture(D3DDevice device)
        {
            // Read into a local so the null check and the load use the same array even if another
            // thread clears the field in between.
            var bits = this.bits;
            if (bits == null) {
                return null;
            }

            var loadInformation = TextureUtility.GetSupportedImageLoadInformation(device, bits, 1);
            return ShaderResourceViewFactory.CreateFromMemory(device, bits, loadInformation);
        }

        public ShaderResourceView GetTexture(D3DDevice device)
        {
            if (this.texture != null) {
                return this.texture;
            }

            // Only the source is checked here; bytes that another thread has dropped meanwhile
            // give no texture from LoadTexture.
            if (source == null) {
                return null;
            }

            var makeTexture = LoadTexture(device);

            // Cleared even when the load gave nothing, so a failed load is not retried; later
            // calls stop at the source check and return null.
            this.source = null;
            this.bits = null;

            if (makeTexture == null) {
                // Another thread may have stored a texture meanwhile, so the field is returned
                // rather than null.
                return this.texture;
            }

            // Stores makeTexture only while the field is still null; a non-null result means
            // another thread got there first.
            ShaderResourceView result = Interlocked.CompareExchange(ref this.texture, makeTexture, null);

            if (result != null) {
                (makeTexture as DirectUnknown).Dispose();
            }

            return this.texture;
        }

        protected override void Dispose(bool disposing)
        {
            // After disposal the field is null, so a later GetTexture finds no texture and, with
            // source already cleared, returns null.
            if (this.texture != null) {
                (this.texture as DirectUnknown).Dispose();
                this.texture = null;
            }

            base.Dispose(disposing);
        }
    }
}
