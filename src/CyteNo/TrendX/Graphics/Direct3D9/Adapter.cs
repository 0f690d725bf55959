namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// One display adapter of a <see cref="Direct3D"/> object.
    /// </summary>
    public sealed unsafe class Adapter
    {
        private readonly Direct3D direct3D;

        internal Adapter(Direct3D direct3D, uint ordinal)
        {
            this.direct3D = direct3D;
            this.Ordinal = ordinal;
        }

        /// <summary>
        /// The adapter's number, 0 for the default one.
        /// </summary>
        internal uint Ordinal { get; private set; }

        /// <summary>
        /// Describes the adapter; getWhqlLevel asks for its driver's certification too
        /// (D3DENUM_WHQL_LEVEL).
        /// </summary>
        public AdapterIdentifier GetIdentifier(bool getWhqlLevel)
        {
            D3DADAPTER_IDENTIFIER9 identifier;
            Direct3DException.Check(this.direct3D.ComPointer->GetAdapterIdentifier(this.Ordinal, getWhqlLevel ? 2u : 0u, out identifier));
            return new AdapterIdentifier(identifier.Description);
        }

        /// <summary>
        /// Whether the depth-stencil format can be used with the render target format in the
        /// adapter's display format.
        /// </summary>
        public bool CheckDepthStencilMatch(DeviceType deviceType, Format adapterFormat, Format renderTargetFormat, Format depthStencilFormat)
        {
            return this.direct3D.ComPointer->CheckDepthStencilMatch(this.Ordinal, (uint)deviceType, (uint)adapterFormat, (uint)renderTargetFormat, (uint)depthStencilFormat) >= 0;
        }

        public Caps GetDeviceCaps(DeviceType deviceType)
        {
            D3DCAPS9 caps;
            Direct3DException.Check(this.direct3D.ComPointer->GetDeviceCaps(this.Ordinal, (uint)deviceType, out caps));
            return new Caps(caps);
        }
    }
}
