namespace CyteNo.TrendX.Data.NotationManager.UI
{
	using System.Globalization;
	using System.Windows.Controls;

	/// <summary>
	/// Accepts the text of a notation text box when the notation reads a value from it that lies in
	/// the box's range (and is not zero where zero is not allowed).
	/// </summary>
	public class BindingValueValidationRule : ValidationRule
	{
		private readonly UINotation notation;
		private readonly double? minValue;
		private readonly double? maxValue;
		private readonly bool allowsZero;

		/// <summary>
		/// Initializes a new instance for the notation and the range of the text box <paramref name="box"/>.
		/// </summary>
		public BindingValueValidationRule(UINotation notation, NotationValueTextBoxBase box, double? minValue, double? maxValue, bool allowsZero)
		{
			this.notation = notation;
			this.minValue = minValue;
			this.maxValue = maxValue;
			this.allowsZero = allowsZero;
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			object parsed;
			if (!this.notation.TryParse(value as string, out parsed) || !(parsed is double))
			{
				return new ValidationResult(false, "数値を入力してください。");
			}
			double number = (double)parsed;
			if (this.minValue.HasValue && number < this.minValue.Value)
			{
				return new ValidationResult(false, this.notation.ToString(this.minValue.Value) + " 以上の値を入力してください。");
			}
			if (this.maxValue.HasValue && number > this.maxValue.Value)
			{
				return new ValidationResult(false, this.notation.ToString(this.maxValue.Value) + " 以下の値を入力してください。");
			}
			if (!this.allowsZero && number == 0.0)
			{
				return new ValidationResult(false, "0 以外の値を入力してください。");
			}
			return ValidationResult.ValidResult;
		}
	}
}
