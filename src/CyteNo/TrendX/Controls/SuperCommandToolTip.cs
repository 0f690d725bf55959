namespace CyteNo.TrendX.Controls
{
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// A tool tip for a command button: without a title of its own it is titled with the command's
	/// text, followed by the command's key gesture.
	/// </summary>
	public class SuperCommandToolTip : SuperToolTip
	{
		/// <summary>Identifies the <see cref="Command"/> dependency property.</summary>
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
			"Command", typeof(ICommand), typeof(SuperCommandToolTip), new FrameworkPropertyMetadata(null, OnCommandChanged));

		/// <summary>Gets or sets the command that the tip describes.</summary>
		public ICommand Command
		{
			get { return (ICommand)this.GetValue(CommandProperty); }
			set { this.SetValue(CommandProperty, value); }
		}

		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tip = (SuperCommandToolTip)d;
			var command = e.NewValue as RoutedUICommand;
			if (command == null || !string.IsNullOrEmpty(tip.Title))
			{
				return;
			}
			var gesture = command.InputGestures.OfType<KeyGesture>().FirstOrDefault();
			tip.Title = gesture == null ? command.Text : command.Text + " (" + gesture.GetDisplayStringForCulture(CultureInfo.CurrentCulture) + ")";
		}
	}
}
