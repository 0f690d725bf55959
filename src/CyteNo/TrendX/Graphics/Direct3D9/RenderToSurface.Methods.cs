using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public sealed unsafe partial class RenderToSurface
    {
        /// <summary>
        /// Creates a helper that renders into surfaces of the given size and format
        /// (D3DXCreateRenderToSurface), with a depth buffer of depthStencilFormat where
        /// depthStencil is true.
        /// </summary>
        public RenderToSurface(Device device, uint width, uint height, Format format, bool depthStencil, Format depthStencilFormat)
            : this(Create(device, width, height, format, depthStencil, depthStencilFormat), CalcSurfaceBytes(width, height, format))
        {
        }

        private static ID3DXRenderToSurface* Create(Device device, uint width, uint height, Format format, bool depthStencil, Format depthStencilFormat)
        {
            ID3DXRenderToSurface* native;
            Direct3DException.Check(Direct3D9NativeMethods.D3DXCreateRenderToSurface(device.ComPointer, width, height, (uint)format, depthStencil ? 1 : 0, (uint)depthStencilFormat, out native));
            return native;
        }

        ~RenderToSurface()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Makes the surface the device's render target, drawn to within the viewport, until
        /// EndScene.
        /// </summary>
        public void BeginScene(Surface surface, Viewport viewport)
        {
            var area = viewport.ToNative();
            Direct3DException.Check(this.native->BeginScene((IDirect3DSurface9*)surface.ComPointer, &area));
        }

        public void EndScene(Filter mipFilter)
        {
            Direct3DException.Check(this.native->EndScene((uint)mipFilter));
        }

        private void OnReleaseResource()
        {
            if (this.native != null)
            {
                this.native->Release();
                this.native = null;
            }
            if (this.memoryPressure > 0)
            {
                GC.RemoveMemoryPressure(this.memoryPressure);
                this.memoryPressure = 0;
            }
        }
    }
}
