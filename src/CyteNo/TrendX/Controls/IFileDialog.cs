namespace CyteNo.TrendX.Controls
{
	/// <summary>
	/// The settings that the open and the save file dialogs share.
	/// </summary>
	public interface IFileDialog
	{
		/// <summary>Gets or sets the file type filter ("label|*.ext|...").</summary>
		string Filter { get; set; }

		/// <summary>Gets or sets the folder that the dialog shows first.</summary>
		string InitialDirectory { get; set; }

		/// <summary>Gets or sets whether a chosen shortcut stands for the file it points to.</summary>
		bool DereferenceLinks { get; set; }

		/// <summary>Gets or sets whether the current directory is put back after the dialog closes.</summary>
		bool RestoreDirectory { get; set; }

		/// <summary>Gets the full paths of the chosen files.</summary>
		string[] FileNames { get; }
	}
}
