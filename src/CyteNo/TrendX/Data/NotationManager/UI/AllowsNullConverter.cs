namespace CyteNo.TrendX.Data.NotationManager.UI
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	/// <summary>
	/// Lets a converter of values take null: null is the empty text, and empty text is null.
	/// </summary>
	public sealed class AllowsNullConverter : IValueConverter
	{
		private readonly IValueConverter converter;

		/// <summary>
		/// Initializes a new instance over <paramref name="converter"/>, which converts the other values.
		/// </summary>
		public AllowsNullConverter(IValueConverter converter)
		{
			this.converter = converter;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value == null ? string.Empty : this.converter.Convert(value, targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return string.IsNullOrWhiteSpace(value as string) ? null : this.converter.ConvertBack(value, targetType, parameter, culture);
		}
	}
}
