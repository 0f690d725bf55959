namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// A 3D element that carries <see cref="ElementFeatures3D"/>; the exporters read them through
	/// this interface.
	/// </summary>
	public interface IFeaturedElement3D
	{
		/// <summary>Gets the element's features.</summary>
		ElementFeatures3D Features { get; }
	}
}
