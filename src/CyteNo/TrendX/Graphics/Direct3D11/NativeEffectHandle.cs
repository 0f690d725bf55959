namespace CyteNo.TrendX.Graphics.Direct3D11
{
	/// <summary>
	/// Stands in for the native Effects 11 effect interface, which a renderer is not rebuilt for:
	/// the wrapper keeps only its address; the effect's state lives in the managed Effect.
	/// </summary>
	internal struct NativeEffectHandle
	{
	}
}
