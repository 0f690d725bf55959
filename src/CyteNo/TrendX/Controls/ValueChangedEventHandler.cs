namespace CyteNo.TrendX.Controls
{
	/// <summary>
	/// Handles a routed value-changed event.
	/// </summary>
	public delegate void ValueChangedEventHandler<T>(object sender, ValueChangedEventArgs<T> e);
}
