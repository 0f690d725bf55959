namespace CyteNo.TrendX.Controls
{
	using System.Windows;

	/// <summary>
	/// A file dialog of the system (<see cref="Microsoft.Win32.FileDialog"/>) behind <see cref="IFileDialog"/>.
	/// </summary>
	public abstract class FileDialogBase : IFileDialog
	{
		private readonly Microsoft.Win32.FileDialog dialog;

		internal FileDialogBase(Microsoft.Win32.FileDialog dialog)
		{
			this.dialog = dialog;
		}

		/// <summary>Gets or sets the title of the dialog.</summary>
		public string Title
		{
			get { return this.dialog.Title; }
			set { this.dialog.Title = value; }
		}

		/// <summary>Gets or sets the full path of the chosen file.</summary>
		public string FileName
		{
			get { return this.dialog.FileName; }
			set { this.dialog.FileName = value; }
		}

		public string[] FileNames
		{
			get { return this.dialog.FileNames; }
		}

		public string Filter
		{
			get { return this.dialog.Filter; }
			set { this.dialog.Filter = value; }
		}

		public string InitialDirectory
		{
			get { return this.dialog.InitialDirectory; }
			set { this.dialog.InitialDirectory = value; }
		}

		public bool DereferenceLinks
		{
			get { return this.dialog.DereferenceLinks; }
			set { this.dialog.DereferenceLinks = value; }
		}

		public bool RestoreDirectory
		{
			get { return this.dialog.RestoreDirectory; }
			set { this.dialog.RestoreDirectory = value; }
		}

		internal Microsoft.Win32.FileDialog Dialog
		{
			get { return this.dialog; }
		}

		/// <summary>
		/// Shows the dialog over the active window; true when the user chose a file.
		/// </summary>
		public bool? ShowDialog()
		{
			return this.ShowDialog(CommonDialogUtility.GetActiveWindow());
		}

		/// <summary>
		/// Shows the dialog over <paramref name="owner"/>; true when the user chose a file.
		/// </summary>
		public bool? ShowDialog(Window owner)
		{
			return owner == null ? this.dialog.ShowDialog() : this.dialog.ShowDialog(owner);
		}
	}
}
