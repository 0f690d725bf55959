namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents dictionary with observer feature. This dictionary will raise the event when the item is
	/// inserted, removed (and canceled) or changed.
	/// </summary>
	/// <typeparam name="TKey">The type of the key.</typeparam>
	/// <typeparam name="TValue">The type of the value.</typeparam>
	public class ObservableValueDictionary<TKey, TValue> : ObservableDictionary<TKey, TValue>
	{
	}
}
