namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Media;

	/// <summary>
	/// The data of <see cref="ColorComboBox.SelectedColorChanged"/>.
	/// </summary>
	public class ColorChangedEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// Initializes a new instance with the colour chosen.
		/// </summary>
		public ColorChangedEventArgs(RoutedEvent routedEvent, Color newColor)
			: base(routedEvent)
		{
			this.NewColor = newColor;
		}

		/// <summary>
		/// Gets the colour now selected.
		/// </summary>
		public Color NewColor { get; private set; }
	}
}
