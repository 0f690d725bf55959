namespace CyteNo.TrendX.Data.NotationManager.UI
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	/// <summary>
	/// Converts a value in universal units to the text of a notation and back. While the user types in
	/// the box, the text that he typed stays as it is as long as it stands for the value.
	/// </summary>
	public class ToStringConverter : IValueConverter
	{
		private readonly UINotation notation;
		private readonly NotationValueTextBoxBase box;

		/// <summary>
		/// Initializes a new instance for the notation of <paramref name="box"/>.
		/// </summary>
		public ToStringConverter(UINotation notation, NotationValueTextBoxBase box)
		{
			this.notation = notation;
			this.box = box;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return string.Empty;
			}
			object typed;
			if (this.box != null && this.box.IsKeyboardFocusWithin && this.notation.TryParse(this.box.Text, out typed) && Equals(typed, value))
			{
				return this.box.Text;
			}
			return this.notation.ToString(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			object result;
			return this.notation.TryParse(value as string, out result) ? result : DependencyProperty.UnsetValue;
		}
	}
}
