namespace CyteNo.TrendX.Graphics.Direct3D11
{
	/// <summary>
	/// Stands in for the native Effects 11 thread pump interface: the wrapper keeps only its
	/// address.
	/// </summary>
	internal struct NativeThreadPumpHandle
	{
	}
}
