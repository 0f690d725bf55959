namespace CyteNo.TrendX.Controls
{
	using System.Windows;

	/// <summary>
	/// Holds the new and the old value of a routed value-changed event.
	/// </summary>
	/// <typeparam name="T">The type of the value.</typeparam>
	public class ValueChangedEventArgs<T> : RoutedEventArgs
	{
		/// <summary>
		/// Initializes a new instance with the new and the old value.
		/// </summary>
		public ValueChangedEventArgs(T newValue, T oldValue)
		{
			this.NewValue = newValue;
			this.OldValue = oldValue;
		}

		/// <summary>
		/// Gets the value after the change.
		/// </summary>
		public T NewValue { get; private set; }

		/// <summary>
		/// Gets the value before the change.
		/// </summary>
		public T OldValue { get; private set; }
	}
}
