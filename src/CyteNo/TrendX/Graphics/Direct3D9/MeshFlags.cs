namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// How a mesh is made (D3DXMESH); Direct3D 9Ex devices take no managed buffers.
    /// </summary>
    [System.Flags]
    public enum MeshFlags : uint
    {
        VertexBufferManaged = 0x20,
        IndexBufferManaged = 0x200
    }
}
