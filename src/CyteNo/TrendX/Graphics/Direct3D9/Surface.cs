using System;
using CyteNo.TrendX.Graphics.Direct3D9.Interop;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DSurface9 interface.
    /// </summary>
    public sealed unsafe class Surface : Resource
    {
        internal Surface(IDirect3DSurface9* comPointer, int memoryPressure)
            : base((IDirect3DResource9*)comPointer, memoryPressure)
        {
        }

        private IDirect3DSurface9* Native
        {
            get { return (IDirect3DSurface9*)this.ComPointer; }
        }

        /// <summary>
        /// Creates a surface to render to; a lockable one can be read back by LockRect.
        /// </summary>
        public static Surface CreateRenderTarget(Device device, uint width, uint height, Format format, MultiSampleType multiSample, uint multiSampleQuality, bool lockable)
        {
            IDirect3DSurface9* native;
            Direct3DException.Check(device.ComPointer->CreateRenderTarget(width, height, (uint)format, (uint)multiSample, multiSampleQuality, lockable ? 1 : 0, out native, null));
            return new Surface(native, FormatHelper.Bytes(width, height, format));
        }

        /// <summary>
        /// Creates a surface that is only locked and copied, never rendered to.
        /// </summary>
        public static Surface CreateOffscreenPlain(Device device, uint width, uint height, Format format, Pool pool)
        {
            IDirect3DSurface9* native;
            Direct3DException.Check(device.ComPointer->CreateOffscreenPlainSurface(width, height, (uint)format, (uint)device.GetPoolEx(pool), out native, null));
            return new Surface(native, FormatHelper.Bytes(width, height, format));
        }

        public LockedRect LockRect(LockFlags flags)
        {
            D3DLOCKED_RECT locked;
            Direct3DException.Check(this.Native->LockRect(out locked, null, (uint)flags));
            return new LockedRect(locked.Bits, locked.Pitch);
        }

        public void UnlockRect()
        {
            Direct3DException.Check(this.Native->UnlockRect());
        }

        /// <summary>
        /// Copies a rectangle of another surface into a rectangle of this one, filtered where the
        /// sizes differ (D3DXLoadSurfaceFromSurface); a null rectangle is the whole surface, a null
        /// palette none, and colorKey 0 keys nothing out.
        /// </summary>
        public void LoadFromSurface(uint[] destinationPalette, Rect? destinationRect, Surface source, uint[] sourcePalette, Rect? sourceRect, Filter filter, uint colorKey)
        {
            var destinationArea = destinationRect.HasValue ? destinationRect.Value.ToNative() : new D3DRECT();
            var sourceArea = sourceRect.HasValue ? sourceRect.Value.ToNative() : new D3DRECT();
            fixed (uint* destinationEntries = destinationPalette)
            fixed (uint* sourceEntries = sourcePalette)
            {
                Direct3DException.Check(Direct3D9NativeMethods.D3DXLoadSurfaceFromSurface(
                    this.Native,
                    destinationEntries,
                    destinationRect.HasValue ? &destinationArea : null,
                    source.Native,
                    sourceEntries,
                    sourceRect.HasValue ? &sourceArea : null,
                    (uint)filter,
                    colorKey));
            }
        }
    }
}
