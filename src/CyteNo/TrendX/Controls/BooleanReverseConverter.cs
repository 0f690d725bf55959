namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	/// <summary>
	/// Converts a <see cref="bool"/> to its opposite, both ways.
	/// </summary>
	public sealed class BooleanReverseConverter : IValueConverter
	{
		/// <summary>
		/// The shared instance.
		/// </summary>
		public static readonly BooleanReverseConverter NormalConverter = new BooleanReverseConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is bool && (bool)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is bool && (bool)value);
		}
	}
}
