namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	/// <summary>
	/// An entry of a table of the native drawing (layer, line type, pen width, pen colour).
	/// </summary>
	public abstract class NativeMetaObject
	{
		/// <summary>
		/// Whether the drawing uses the entry; the import passes on only entries that are used.
		/// </summary>
		public bool IsCoverage;

		/// <summary>The flag of a table record that marks a used entry.</summary>
		internal const int CoverageFlag = 8;
	}
}
