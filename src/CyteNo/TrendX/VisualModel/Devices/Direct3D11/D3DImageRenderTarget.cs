/*
 * Hands a shared Direct3D 9 surface to a WPF D3DImage as its back buffer and marks which parts of
 * it changed. Both update methods do nothing when the handle has no shared surface or the image's
 * front buffer is unavailable. Otherwise they work between Lock and Unlock, and any exception
 * inside is swallowed. UpdateDirtyRects turns 3D regions into device rectangles through
 * ClipToDevice, which crops them to the device size.
 */
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D9;
using System.Windows.Interop;
using System.Windows;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using Rect = System.Windows.Rect;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11 {
    /// <summary>
    /// D3DImageRenderTargetクラスはDeviceRenderTargetContextクラスのD3DImage用の実装です。
    /// </summary>
    internal sealed class D3DImageRenderTarget : DeviceRenderTargetContext {
        public D3DImageRenderTarget(DeviceRenderContext deviceRendererContext, int bufferCount, int simultaneousRenderingCount, double depth)
            : base(deviceRendererContext, bufferCount, simultaneousRenderingCount, depth) {
        }

        /// <summary>
        /// Marks the whole device area, from 0,0 to DeviceWidth by DeviceHeight, as dirty, so the
        /// image redraws all of it.
        /// </summary>
        internal void UpdateBackBuffer(RenderSurfaceHandle device, D3DImage image) {
            if (device.SharedSurface != null) {
                if (!image.IsFrontBufferAvailable) {
                    return;
                }
                //ImageSourceのバックバッファとDeviceのサーフェスの両方を待機
                image.Lock();
                try {
                    //buffer.DeviceSurfaceとしてDirectXデバイスで描画
                    image.SetBackBuffer(D3DResourceType.IDirect3DSurface9, ((Resource)device.SharedSurface).Pointer);
                    Int32Rect dirtyRect = new Int32Rect(0, 0, this.DeviceWidth, this.DeviceHeight);
                    image.AddDirtyRect(dirtyRect);
                } catch { }
                finally {
                    image.Unlock();
                } //this is the also the last unlock called.
            }
        }
        /// <summary>
        /// When matrix4 is given, each region's transformed bounds are used instead of its own
        /// bounds.
        /// </summary>
        internal void UpdateDirtyRects(RenderSurfaceHandle device, D3DImage image, Matrix4? matrix4, Rect3D[] dirtyRegion) {
            if (device.SharedSurface != null) {
                if (!image.IsFrontBufferAvailable) {
                    return;
                }
                image.Lock();//ImageSourceのバックバッファとDeviceのサーフェスの両方を待機
                try {//buffer.DeviceSurfaceとしてDirectXデバイスで描画
                    image.SetBackBuffer(D3DResourceType.IDirect3DSurface9, ((Resource)device.SharedSurface).Pointer);
                    IEnumerable<Rect3D> dirty;
                    if (dirtyRegion != null) {
                        if (matrix4 == null) dirty = dirtyRegion.Select(rct => rct.Bounds);
                        else dirty= dirtyRegion.Select(rct=>rct.GetTransformedBounds(matrix4.Value));
                    } else {
                        // With no regions given, it falls back to the whole device area, as
                        // UpdateBackBuffer does; the finally block still unlocks after this
                        // return.
                        Int32Rect dirtyRect = new Int32Rect(0, 0, this.DeviceWidth, this.DeviceHeight);
                        image.AddDirtyRect(dirtyRect);
                        return;
                    }

                    // Regions that lie fully outside the device give null and are dropped, so
                    // AddDirtyRect gets only rectangles inside the surface.
                    foreach(var rect in dirty.Select(rct=>ClipToDevice(rct)).Where(rct=>rct.HasValue).Select(rct=>rct.Value))
                        image.AddDirtyRect(rect);
                } catch { }
                finally {
                    image.Unlock();
                } //this is the also the last unlock called.
            }
        }

        /// <summary>
        /// Returns null for an empty rectangle or one wholly off the device, and otherwise a
        /// cropped rectangle.
        /// </summary>
        private Int32Rect? ClipToDevice(Rect3D rct) {
            Rect Area = ConvertRect(rct);
            if (Area.Width == 0 || Area.Height == 0) return null;
            // For example, X=-10 with Width=30 becomes X=0 with Width=20; a Width of 10 or less
            // would leave nothing, giving null.
            if (Area.X < 0) {
                if (Area.Width + Area.X <= 0) return null;
                Area.Width += Area.X;
                Area.X = 0;
            }
            if (Area.Y < 0) {
                if (Area.Height + Area.Y <= 0) return null;
                Area.Height += Area.Y;
                Area.Y = 0;
            }
            if (this.DeviceWidth <= Area.X || this.DeviceHeight <= Area.Y) return null;
            // For example, on a device 100 wide, X=90 with Width=30 is cut to Width=10.
            if (this.DeviceWidth < Area.X + Area.Width) {
                Area.Width = this.DeviceWidth - Area.X;
                if (Area.Width <= 0) return null;
            }
            if (this.DeviceHeight < Area.Y + Area.Height) {
                Area.Height = this.DeviceHeight - Area.Y;
                if (Area.Height <= 0) return null;
            }
            // The casts drop any fractional part of the position and size.
            return new Int32Rect((int)Area.X,(int)Area.Y,(int)Area.Width,(int)Area.Height);
        }
    }
}
