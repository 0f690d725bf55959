namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The device's clip planes, reached through <see cref="Device"/>.
    /// </summary>
    public sealed unsafe class ClipPlaneCollection
    {
        private readonly Device device;

        internal ClipPlaneCollection(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Sets the plane at the index (a, b, c, d: points where a x + b y + c z + d is negative are
        /// clipped away while the plane is enabled).
        /// </summary>
        public CyteNo.TrendX.Graphics.Direct3D.Vector4 this[int index]
        {
            set { Direct3DException.Check(this.device.ComPointer->SetClipPlane((uint)index, (float*)&value)); }
        }
    }
}
