namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Interop;

	/// <summary>
	/// Hands a WPF window to Windows Forms dialogs as their owner.
	/// </summary>
	public sealed class FormsHostIWin32Window : System.Windows.Forms.IWin32Window
	{
		private readonly Window window;

		/// <summary>
		/// Initializes a new instance for <paramref name="window"/> (null: the dialog has no owner).
		/// </summary>
		public FormsHostIWin32Window(Window window)
		{
			this.window = window;
		}

		/// <summary>
		/// Gets the window handle of the WPF window.
		/// </summary>
		public IntPtr Handle
		{
			get { return this.window == null ? IntPtr.Zero : new WindowInteropHelper(this.window).Handle; }
		}
	}
}
