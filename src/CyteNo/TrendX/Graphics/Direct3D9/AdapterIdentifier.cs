namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// What an adapter says of itself (D3DADAPTER_IDENTIFIER9).
    /// </summary>
    public sealed class AdapterIdentifier
    {
        internal AdapterIdentifier(string description)
        {
            this.Description = description;
        }

        /// <summary>
        /// The adapter's name as its driver gives it.
        /// </summary>
        public string Description { get; private set; }
    }
}
