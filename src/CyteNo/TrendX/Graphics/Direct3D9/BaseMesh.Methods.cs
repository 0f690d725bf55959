using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public unsafe partial class BaseMesh
    {
        /// <summary>
        /// The device that made the mesh (ID3DXBaseMesh::GetDevice), as a DeviceEx where it is a
        /// Direct3D 9Ex one.
        /// </summary>
        public Device Device
        {
            get
            {
                IDirect3DDevice9* device;
                Direct3DException.Check(this.dg->GetDevice(out device));
                return Device.FromNative(device);
            }
        }

        /// <summary>
        /// Releases the native object; a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.dg != null)
            {
                this.dg->Release();
                this.dg = null;
            }
        }
    }
}
