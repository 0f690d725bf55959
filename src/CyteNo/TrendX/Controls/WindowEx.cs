namespace CyteNo.TrendX.Controls
{
	using System.Windows;

	/// <summary>
	/// The window that the framework's dialogs derive from.
	/// </summary>
	public class WindowEx : Window
	{
	}
}
