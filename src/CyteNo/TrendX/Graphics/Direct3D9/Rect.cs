namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// A rectangle of pixels (D3DRECT, RECT): Right and Bottom lie just outside it.
    /// </summary>
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        internal D3DRECT ToNative()
        {
            return new D3DRECT { X1 = this.Left, Y1 = this.Top, X2 = this.Right, Y2 = this.Bottom };
        }
    }
}
