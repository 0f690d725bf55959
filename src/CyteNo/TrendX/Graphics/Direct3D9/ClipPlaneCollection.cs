namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The device's clip planes, reached through <see cref="Device"/>.
    /// </summary>
    public sealed class ClipPlaneCollection
    {
        private readonly Device device;

        internal ClipPlaneCollection(Device device)
        {
            this.device = device;
        }
    }
}
