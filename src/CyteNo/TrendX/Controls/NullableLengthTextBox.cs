namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;

	/// <summary>
	/// A text box for a number that may be left empty: <see cref="Length"/> is the number typed, null
	/// while the box is empty. Text that is not a number fails <see cref="ValidationRule"/>.
	/// </summary>
	public class NullableLengthTextBox : TextBoxEx
	{
		/// <summary>
		/// Identifies the <see cref="Length"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LengthProperty = DependencyProperty.Register(
			"Length", typeof(double?), typeof(NullableLengthTextBox),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		private readonly LengthRule rule = new LengthRule();

		/// <summary>
		/// Initializes a new instance whose text is bound to <see cref="Length"/> through <see cref="ValidationRule"/>.
		/// </summary>
		public NullableLengthTextBox()
		{
			var binding = new Binding();
			binding.Source = this;
			binding.Path = new PropertyPath(LengthProperty);
			binding.Mode = BindingMode.TwoWay;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			binding.Converter = new LengthConverter();
			binding.ValidationRules.Add(this.rule);
			this.SetBinding(TextProperty, binding);
		}

		/// <summary>
		/// Gets or sets the number in the box; null while it is empty.
		/// </summary>
		public double? Length
		{
			get { return (double?)this.GetValue(LengthProperty); }
			set { this.SetValue(LengthProperty, value); }
		}

		/// <summary>
		/// Gets the rule that the text must pass: empty, or a number.
		/// </summary>
		public ValidationRule ValidationRule
		{
			get { return this.rule; }
		}

		/// <summary>
		/// Reads the text of the box: empty, or a finite number.
		/// </summary>
		private static bool TryParse(object text, CultureInfo culture, out double? length)
		{
			string s = (text as string ?? string.Empty).Trim();
			length = null;
			if (s.Length == 0)
			{
				return true;
			}
			double value;
			if (!double.TryParse(s, NumberStyles.Float, culture, out value) || double.IsNaN(value) || double.IsInfinity(value))
			{
				return false;
			}
			length = value;
			return true;
		}

		private sealed class LengthRule : ValidationRule
		{
			public override ValidationResult Validate(object value, CultureInfo cultureInfo)
			{
				double? length;
				return TryParse(value, cultureInfo, out length) ? ValidationResult.ValidResult : new ValidationResult(false, "数値を入力してください。");
			}
		}

		private sealed class LengthConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return value == null ? string.Empty : ((double)value).ToString(culture);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				double? length;
				return TryParse(value, culture, out length) ? (object)length : DependencyProperty.UnsetValue;
			}
		}
	}
}
