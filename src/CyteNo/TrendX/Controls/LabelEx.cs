namespace CyteNo.TrendX.Controls
{
	using System.Windows.Controls;

	/// <summary>
	/// The label of the framework's dialogs.
	/// </summary>
	public class LabelEx : Label
	{
	}
}
