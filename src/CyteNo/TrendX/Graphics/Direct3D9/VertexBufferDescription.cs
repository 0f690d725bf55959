namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// What a vertex buffer is (D3DVERTEXBUFFER_DESC).
    /// </summary>
    public struct VertexBufferDescription
    {
        internal VertexBufferDescription(uint size)
        {
            this.Size = size;
        }

        /// <summary>
        /// The size of the buffer, in bytes.
        /// </summary>
        public uint Size { get; private set; }
    }
}
