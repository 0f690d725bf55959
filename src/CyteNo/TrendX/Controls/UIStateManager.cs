namespace CyteNo.TrendX.Controls
{
	using System.Windows;

	/// <summary>
	/// Joins controls to the <see cref="UIState"/> that they follow.
	/// </summary>
	public static class UIStateManager
	{
		/// <summary>
		/// The attached property that names the state a control follows.
		/// </summary>
		public static readonly DependencyProperty UIStateProperty = DependencyProperty.RegisterAttached(
			"UIState", typeof(UIState), typeof(UIStateManager), new PropertyMetadata(null));

		/// <summary>
		/// Makes <paramref name="element"/> follow <paramref name="state"/>: it is updated now and whenever the state is.
		/// </summary>
		public static void SetUIState(DependencyObject element, UIState state)
		{
			var old = (UIElementSet)element.GetValue(UIStateProperty);
			element.SetValue(UIStateProperty, state);
			UIElementSet.Move(element, old, state);
		}
	}
}
