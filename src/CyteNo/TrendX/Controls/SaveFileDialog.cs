namespace CyteNo.TrendX.Controls
{
	/// <summary>
	/// The system's dialog that chooses the file to save to.
	/// </summary>
	public sealed class SaveFileDialog : FileDialogBase
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public SaveFileDialog()
			: base(new Microsoft.Win32.SaveFileDialog())
		{
		}
	}
}
