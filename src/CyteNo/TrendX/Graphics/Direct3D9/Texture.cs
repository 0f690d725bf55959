using System;
using System.IO;
using CyteNo.TrendX.Graphics.Direct3D9.Interop;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DTexture9 interface.
    /// </summary>
    public sealed unsafe class Texture : Resource
    {
        private Texture(IDirect3DTexture9* comPointer, int memoryPressure)
            : base((IDirect3DResource9*)comPointer, memoryPressure)
        {
        }

        /// <summary>
        /// Creates a texture; a Direct3D 9Ex device opens the resource that a non-zero
        /// sharedHandle names, or sets it to a new shared one.
        /// </summary>
        public Texture(Device device, uint width, uint height, uint levels, Usage usage, Format format, Pool pool, ref IntPtr sharedHandle)
        {
            IDirect3DTexture9* native;
            fixed (IntPtr* handle = &sharedHandle)
            {
                Direct3DException.Check(device.ComPointer->CreateTexture(width, height, levels, (uint)usage, (uint)format, (uint)device.GetPoolEx(pool), out native, handle));
            }
            this.Initialize((IDirect3DResource9*)native, FormatHelper.Bytes(width, height, format));
        }

        /// <summary>
        /// Creates a texture of levels mip levels; 0 asks for the whole chain.
        /// </summary>
        public static Texture Create(Device device, uint width, uint height, uint levels, Usage usage, Format format, Pool pool)
        {
            IDirect3DTexture9* native;
            Direct3DException.Check(device.ComPointer->CreateTexture(width, height, levels, (uint)usage, (uint)format, (uint)device.GetPoolEx(pool), out native, null));
            return new Texture(native, FormatHelper.Bytes(width, height, format));
        }

        /// <summary>
        /// Creates a texture from the bytes of an image file (D3DXCreateTextureFromFileInMemory).
        /// </summary>
        public static Texture CreateFromFileInMemory(Device device, Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            byte[] data;
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                data = memory.ToArray();
            }
            IDirect3DTexture9* native;
            fixed (byte* bytes = data)
            {
                Direct3DException.Check(Direct3D9NativeMethods.D3DXCreateTextureFromFileInMemory(device.ComPointer, bytes, (uint)data.Length, out native));
            }
            return new Texture(native, data.Length);
        }

        private IDirect3DTexture9* Native
        {
            get { return (IDirect3DTexture9*)this.ComPointer; }
        }

        public Surface GetSurfaceLevel(uint level)
        {
            IDirect3DSurface9* surface;
            Direct3DException.Check(this.Native->GetSurfaceLevel(level, out surface));
            return new Surface(surface, 0);
        }

        public LockedRect LockRect(uint level, LockFlags flags)
        {
            D3DLOCKED_RECT locked;
            Direct3DException.Check(this.Native->LockRect(level, out locked, null, (uint)flags));
            return new LockedRect(locked.Bits, locked.Pitch);
        }

        public void UnlockRect(uint level)
        {
            Direct3DException.Check(this.Native->UnlockRect(level));
        }
    }
}
