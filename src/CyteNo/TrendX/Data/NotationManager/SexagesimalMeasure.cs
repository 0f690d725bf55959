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
		/// <summary>
		/// Converts a value in the standard unit into one number whose digits carry the degrees,
		/// two digits of minutes and two of seconds with one decimal: 12 degrees 30 minutes 15
		/// seconds gives 123015.
		/// </summary>
		internal object MinutesAndSecondsToDecimal(object value)
		{
			var degrees = (double)ToIndividualCore(value);
			var seconds = System.Math.Round(System.Math.Abs(degrees) * 3600d, 1, System.MidpointRounding.AwayFromZero);
			var wholeDegrees = System.Math.Floor(seconds / 3600d);
			seconds -= wholeDegrees * 3600d;
			var minutes = System.Math.Floor(seconds / 60d);
			seconds -= minutes * 60d;
			var packed = wholeDegrees * 10000d + minutes * 100d + seconds;
			return degrees < 0 ? -packed : packed;
		}
	}
}
