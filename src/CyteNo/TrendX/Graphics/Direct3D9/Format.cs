namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The format of a surface, texture or buffer (D3DFORMAT).
    /// </summary>
    public enum Format : uint
    {
        Unknown = 0,
        R8G8B8 = 20,
        A8R8G8B8 = 21,
        X8R8G8B8 = 22,
        R5G6B5 = 23,
        X1R5G5B5 = 24,
        A8B8G8R8 = 32,
        A16B16G16R16 = 36,
        L8 = 50,
        D16Lockable = 70,
        D32 = 71,
        D15S1 = 73,
        D24S8 = 75,
        D24X8 = 77,
        D24X4S4 = 79,
        D16 = 80,
        L16 = 81,
        D32SingleLockable = 82,
        D24SingleS8 = 83,
        D32Lockable = 84,
        Index16 = 101,
        Index32 = 102,
        A32B32G32R32F = 116
    }
}
