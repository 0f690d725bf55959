namespace CyteNo.TrendX.Data.NotationManager
{
	/// <summary>
	/// Base for sexagesimal units; concrete subclasses supply conversion through ToIndividualCore
	/// and ToUniversalCore.
	/// </summary>
	public abstract class SexagesimalMeasure : Measure
	{
		internal SexagesimalMeasure(MeasureType measureType, string name)
			: base(measureType, name)
		{
		}
		/// <summary>
		/// Internal wrappers delegate directly to the core conversions, adding no checks.
		/// </summary>
		internal object ToIndividualValue(object value)
		{
			return ToIndividualCore(value);
		}
		internal object ToUniversalValue(object value)
		{
			return ToUniversalCore(value);
		}
	}
}
