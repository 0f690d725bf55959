namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The device's lights, reached through <see cref="Device"/>.
    /// </summary>
    public sealed class LightCollection
    {
        private readonly Device device;

        internal LightCollection(Device device)
        {
            this.device = device;
        }
    }
}
