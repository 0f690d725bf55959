namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// How presented back buffers are swapped (D3DSWAPEFFECT).
    /// </summary>
    public enum SwapEffect : uint
    {
        Discard = 1
    }
}
