using System;
using System.Runtime.InteropServices;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The calls of the IDirect3DDevice9 wrapper that hand on to the native device.
    /// </summary>
    public unsafe partial class Device
    {
        /// <summary>
        /// Creates a device on an adapter (IDirect3D9::CreateDevice).
        /// </summary>
        public Device(Direct3D direct3D, Adapter adapter, DeviceType deviceType, Win32Window focusWindow, CreateFlags createFlags, PresentationParameters presentationParameters)
        {
            var parameters = presentationParameters.ToNative();
            IDirect3DDevice9* device;
            Direct3DException.Check(direct3D.ComPointer->CreateDevice(adapter.Ordinal, (uint)deviceType, Win32Window.HandleOf(focusWindow), (uint)createFlags, ref parameters, out device));
            this.Initialize(device, true);
        }

        /// <summary>
        /// Wraps a device pointer that the caller owns a reference to, as a DeviceEx where the
        /// device is a Direct3D 9Ex one.
        /// </summary>
        internal static Device FromNative(IDirect3DDevice9* device)
        {
            IDirect3DDevice9Ex* deviceEx;
            if (device->QueryInterface(out deviceEx) < 0)
            {
                return new Device(device, true);
            }
            device->Release();
            return new DeviceEx(deviceEx, true);
        }

        /// <summary>
        /// The capabilities of the device.
        /// </summary>
        public Caps DeviceCaps
        {
            get
            {
                D3DCAPS9 caps;
                Direct3DException.Check(this.native->GetDeviceCaps(out caps));
                return new Caps(caps);
            }
        }

        /// <summary>
        /// The area of the render target that is drawn to.
        /// </summary>
        public Viewport Viewport
        {
            get
            {
                D3DVIEWPORT9 viewport;
                Direct3DException.Check(this.native->GetViewport(out viewport));
                return new Viewport(viewport);
            }
        }

        /// <summary>
        /// Throws a <see cref="Direct3DException"/> with the device's state when it is lost or not
        /// reset.
        /// </summary>
        public void TestCooperativeLevel()
        {
            Direct3DException.Check(this.native->TestCooperativeLevel());
        }

        public void Reset(PresentationParameters presentationParameters)
        {
            var parameters = presentationParameters.ToNative();
            Direct3DException.Check(this.native->Reset(ref parameters));
        }

        /// <summary>
        /// Clears the given rectangles, or the whole viewport where rects is null or empty.
        /// </summary>
        public void Clear(Rect[] rects, ClearFlags flags, uint color, float z, uint stencil)
        {
            var count = rects == null ? 0 : rects.Length;
            var native = stackalloc D3DRECT[System.Math.Max(count, 1)];
            for (var i = 0; i < count; i++)
            {
                native[i] = rects[i].ToNative();
            }
            Direct3DException.Check(this.native->Clear((uint)count, count == 0 ? null : native, (uint)flags, color, z, stencil));
        }

        public void SetRenderTarget(uint index, Surface value)
        {
            Direct3DException.Check(this.native->SetRenderTarget(index, value == null ? null : (IDirect3DSurface9*)value.ComPointer));
        }

        public Surface GetRenderTarget(uint index)
        {
            IDirect3DSurface9* surface;
            Direct3DException.Check(this.native->GetRenderTarget(index, out surface));
            return new Surface(surface, 0);
        }

        /// <summary>
        /// Binds a vertex buffer whose vertices are each a T.
        /// </summary>
        public void SetStreamSource<T>(uint streamNumber, VertexBuffer streamData, uint offsetInBytes) where T : struct
        {
            this.SetStreamSource(streamNumber, streamData, offsetInBytes, (uint)Marshal.SizeOf(typeof(T)));
        }

        public void SetStreamSource(uint streamNumber, VertexBuffer streamData, uint offsetInBytes, uint stride)
        {
            var buffer = streamData == null ? null : (IDirect3DVertexBuffer9*)streamData.ComPointer;
            Direct3DException.Check(this.native->SetStreamSource(streamNumber, buffer, offsetInBytes, stride));
        }

        public VertexBuffer GetStreamSource<T>(uint streamNumber, out uint offsetInBytes) where T : struct
        {
            uint stride;
            return this.GetStreamSource(streamNumber, out offsetInBytes, out stride);
        }

        /// <summary>
        /// The vertex buffer bound to a stream, or null where none is.
        /// </summary>
        public VertexBuffer GetStreamSource(uint streamNumber, out uint offsetInBytes, out uint stride)
        {
            IDirect3DVertexBuffer9* buffer;
            Direct3DException.Check(this.native->GetStreamSource(streamNumber, out buffer, out offsetInBytes, out stride));
            return buffer == null ? null : new VertexBuffer(buffer, 0);
        }

        public void SetIndices(IndexBuffer indexData)
        {
            Direct3DException.Check(this.native->SetIndices(indexData == null ? null : (IDirect3DIndexBuffer9*)indexData.ComPointer));
        }

        public void SetVertexDeclaration(VertexDeclaration declaration)
        {
            Direct3DException.Check(this.native->SetVertexDeclaration(declaration == null ? null : declaration.ComPointer));
        }

        public void DrawPrimitives(PrimitiveType primitiveType, uint startVertex, uint primitiveCount)
        {
            Direct3DException.Check(this.native->DrawPrimitive((uint)primitiveType, startVertex, primitiveCount));
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertexIndex, uint minVertexIndex, uint numVertices, uint startIndex, uint primitiveCount)
        {
            Direct3DException.Check(this.native->DrawIndexedPrimitive((uint)primitiveType, baseVertexIndex, minVertexIndex, numVertices, startIndex, primitiveCount));
        }

        /// <summary>
        /// Releases the native device where this wrapper owns it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.native != null)
            {
                if (this.freeOnRelease)
                {
                    this.native->Release();
                }
                this.native = null;
            }
        }
    }
}
