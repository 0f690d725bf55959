namespace CyteNo.TrendX.Controls
{
	/// <summary>
	/// The system's dialog that chooses files to open.
	/// </summary>
	public sealed class OpenFileDialog : FileDialogBase
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public OpenFileDialog()
			: base(new Microsoft.Win32.OpenFileDialog())
		{
		}

		/// <summary>Gets or sets whether several files may be chosen.</summary>
		public bool Multiselect
		{
			get { return ((Microsoft.Win32.OpenFileDialog)this.Dialog).Multiselect; }
			set { ((Microsoft.Win32.OpenFileDialog)this.Dialog).Multiselect = value; }
		}
	}
}
