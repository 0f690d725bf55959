namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// How an effect is compiled and kept (D3DXSHADER and D3DXFX flags).
    /// </summary>
    [System.Flags]
    public enum FxFlags : uint
    {
        SkipValidation = 0x2,
        PreferFlowControl = 0x400,
        NotCloneable = 0x800,
        LargeAddressAware = 0x20000
    }
}
