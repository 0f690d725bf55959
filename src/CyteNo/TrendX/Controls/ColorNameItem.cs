namespace CyteNo.TrendX.Controls
{
	using System.Windows.Media;

	/// <summary>
	/// A named colour of a <see cref="ColorComboBox"/>'s lists.
	/// </summary>
	public class ColorNameItem
	{
		/// <summary>Gets or sets the colour.</summary>
		public Color Color { get; set; }

		/// <summary>Gets or sets the name shown for the colour.</summary>
		public string ColorName { get; set; }
	}
}
