namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Which faces are culled (D3DCULL); Clockwise and CullClockwise are one mode.
    /// </summary>
    public enum Cull : uint
    {
        None = 1,
        Clockwise = 2,
        CullClockwise = Clockwise
    }
}
