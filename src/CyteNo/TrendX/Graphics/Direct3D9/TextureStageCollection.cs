namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The device's texture stages, reached through <see cref="Device"/>.
    /// </summary>
    public sealed class TextureStageCollection
    {
        private readonly Device device;

        internal TextureStageCollection(Device device)
        {
            this.device = device;
        }
    }
}
