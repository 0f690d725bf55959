namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// One element of a vertex: where it is in which stream, its type and what it is for
    /// (D3DVERTEXELEMENT9).
    /// </summary>
    public struct VertexElement
    {
        public ushort Stream;
        public ushort Offset;
        public DeclarationType Type;
        public DeclarationUsage Usage;
        public byte UsageIndex;

        public VertexElement(ushort stream, ushort offset, DeclarationType type, DeclarationUsage usage, byte usageIndex)
        {
            this.Stream = stream;
            this.Offset = offset;
            this.Type = type;
            this.Usage = usage;
            this.UsageIndex = usageIndex;
        }

        internal D3DVERTEXELEMENT9 ToNative()
        {
            return new D3DVERTEXELEMENT9 { Stream = this.Stream, Offset = this.Offset, Type = (byte)this.Type, Usage = (byte)this.Usage, UsageIndex = this.UsageIndex };
        }
    }
}
