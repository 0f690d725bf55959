namespace CyteNo.TrendX.Controls
{
	/// <summary>
	/// Handles <see cref="TextBoxEx.InputCompleted"/>.
	/// </summary>
	public delegate void InputCompleteEventHandler(object sender, InputCompleteEventArgs e);
}
