namespace CyteNo.TrendX.Controls
{
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using CyteNo.TrendX.ApplicationFramework;

	/// <summary>
	/// Helpers for showing the system's common dialogs.
	/// </summary>
	public static class CommonDialogUtility
	{
		/// <summary>
		/// Gets the application's active window (the main window when none is active), or null outside an application.
		/// </summary>
		public static Window GetActiveWindow()
		{
			var application = Application.Current;
			if (application == null)
			{
				return null;
			}
			return application.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive) ?? application.MainWindow;
		}

		/// <summary>
		/// Shows the print dialog. When the system can not show it (no printer installed), the reason is shown over <paramref name="owner"/> and the dialog counts as cancelled.
		/// </summary>
		public static bool? SafeShowDialog(PrintDialog dialog, Window owner)
		{
			try
			{
				return dialog.ShowDialog();
			}
			catch (PrintDialogException exception)
			{
				TrendXApplication.MessageBox(owner, exception.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			return false;
		}
	}
}
