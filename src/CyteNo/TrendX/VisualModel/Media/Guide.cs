namespace CyteNo.TrendX.VisualModel.Media
{
	/// <summary>
	/// The names of the XPS print schema (its elements, attributes and namespaces) that
	/// <see cref="PrintToolXps"/> looks up when the printer does not list a paper size. The part hides
	/// these strings: they stand blank, as no hidden string is decoded (<c>Module.DecryptString</c> hands
	/// back the text it is given).
	/// </summary>
	internal static class Guide
	{
		public const string Xps_PageMediaSize = "";
		public const string Xps_Feature = "";
		public const string Xps_Option = "";
		public const string Xps_ScoredProperty = "";
		public const string Xps_Property = "";
		public const string Xps_Name = "";
		public const string Xps_Value = "";
		public const string Xps_Constrained = "";
	}
}
