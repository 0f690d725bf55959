namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The device's render states, reached through <see cref="Device"/>.
    /// </summary>
    public sealed unsafe class RenderState
    {
        // D3DRS_CLIPPLANEENABLE
        private const uint ClipPlaneEnableState = 152;

        private readonly Device device;

        internal RenderState(Device device)
        {
            this.device = device;
        }

        /// <summary>Sets which clip planes are enabled, one bit for each plane index.</summary>
        public int ClipPlaneEnable
        {
            set { Direct3DException.Check(this.device.ComPointer->SetRenderState(ClipPlaneEnableState, (uint)value)); }
        }
    }
}
