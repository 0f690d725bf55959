namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the list with observer feature. This list will raise the event when the item is
	/// inserted, removed (and canceled) or changed.
	/// </summary>
	public class ObservableValueList<T> : ObservableList<T>
	{
	}
}
