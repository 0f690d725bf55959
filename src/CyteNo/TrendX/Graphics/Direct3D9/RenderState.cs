namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The device's render states, reached through <see cref="Device"/>.
    /// </summary>
    public sealed class RenderState
    {
        private readonly Device device;

        internal RenderState(Device device)
        {
            this.device = device;
        }
    }
}
