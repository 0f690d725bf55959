namespace CyteNo.TrendX.Controls
{
	using System.Windows;

	/// <summary>
	/// The data of <see cref="TextBoxEx.InputCompleted"/>: the user has finished typing (Enter, or the focus left after a change).
	/// </summary>
	public class InputCompleteEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// Initializes a new instance for the given routed event.
		/// </summary>
		public InputCompleteEventArgs(RoutedEvent routedEvent, object source)
			: base(routedEvent, source)
		{
		}
	}
}
