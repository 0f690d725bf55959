namespace CyteNo.TrendX.Data.NotationManager.UI
{
	using System.Globalization;
	using System.Windows.Controls;

	/// <summary>
	/// Lets a validation rule accept empty text (which stands for null).
	/// </summary>
	public sealed class AllowsNullRule : ValidationRule
	{
		private readonly ValidationRule rule;

		/// <summary>
		/// Initializes a new instance over <paramref name="rule"/>, which checks the other texts.
		/// </summary>
		public AllowsNullRule(ValidationRule rule)
		{
			this.rule = rule;
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			return string.IsNullOrWhiteSpace(value as string) ? ValidationResult.ValidResult : this.rule.Validate(value, cultureInfo);
		}
	}
}
