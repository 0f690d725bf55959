namespace CyteNo.TrendX.Data.NotationManager.UI
{
	using System.Windows;
	using System.Windows.Data;
	using CyteNo.TrendX.Controls;

	/// <summary>
	/// A text box for a number shown by a notation (see <see cref="NotationValueTextBoxBase"/>).
	/// </summary>
	public class NotationValueTextBox : NotationValueTextBoxBase
	{
		/// <summary>Identifies the <see cref="Value"/> dependency property.</summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
			"Value", typeof(double), typeof(NotationValueTextBox),
			new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

		/// <summary>Identifies the <see cref="ValueChanged"/> routed event.</summary>
		public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
			"ValueChanged", RoutingStrategy.Bubble, typeof(ValueChangedEventHandler<double>), typeof(NotationValueTextBox));

		/// <summary>Gets or sets the value, in universal units.</summary>
		public double Value
		{
			get { return (double)this.GetValue(ValueProperty); }
			set { this.SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// Occurs when <see cref="Value"/> changes.
		/// </summary>
		public event ValueChangedEventHandler<double> ValueChanged
		{
			add { this.AddHandler(ValueChangedEvent, value); }
			remove { this.RemoveHandler(ValueChangedEvent, value); }
		}

		internal override Binding MakeBinding()
		{
			var binding = new Binding();
			binding.Path = new PropertyPath(ValueProperty);
			binding.Source = this;
			binding.Mode = BindingMode.TwoWay;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			binding.ValidatesOnDataErrors = true;
			binding.ValidatesOnExceptions = true;
			if (this.CurrentUINotation != null)
			{
				binding.Converter = new ToStringConverter(this.CurrentUINotation, this);
				binding.ValidationRules.Add(new BindingValueValidationRule(this.CurrentUINotation, this, this.MinValue, this.MaxValue, this.AllowsZero));
			}
			return binding;
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = (NotationValueTextBox)d;
			box.RaiseEvent(new ValueChangedEventArgs<double>((double)e.NewValue, (double)e.OldValue) { RoutedEvent = ValueChangedEvent });
		}
	}
}
