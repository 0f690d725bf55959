using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

internal sealed partial class GeometryDrawFragmentDirect3D11
{
    /// <summary>
    /// The effect's resource name is a hidden string of the part, left blank as SpriteDrawFragment's is.
    /// </summary>
    private const string EffectResourcePath = "";

    /// <summary>
    /// The effect's constant buffer that the context's common constant buffer is bound to, named after
    /// the common parameters as in SpriteDrawFragment.
    /// </summary>
    private static readonly string CommonConstantBufferN = typeof(ElementDrawFragmentContextDirect3D112D.CommonParameter).Name;
}
