namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The multisampling of a render target (D3DMULTISAMPLE_TYPE).
    /// </summary>
    public enum MultiSampleType : uint
    {
        None = 0
    }
}
