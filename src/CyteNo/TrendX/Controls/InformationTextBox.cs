namespace CyteNo.TrendX.Controls
{
	using System.Windows;

	/// <summary>
	/// A text box that shows <see cref="Information"/> (greyed) while its text is empty.
	/// </summary>
	public class InformationTextBox : TextBoxEx
	{
		/// <summary>
		/// Identifies the <see cref="Information"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty InformationProperty = DependencyProperty.Register(
			"Information", typeof(string), typeof(InformationTextBox), new FrameworkPropertyMetadata(null));

		static InformationTextBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(InformationTextBox), new FrameworkPropertyMetadata(typeof(InformationTextBox)));
		}

		/// <summary>
		/// Gets or sets the text shown while the box is empty.
		/// </summary>
		public string Information
		{
			get { return (string)this.GetValue(InformationProperty); }
			set { this.SetValue(InformationProperty, value); }
		}
	}
}
