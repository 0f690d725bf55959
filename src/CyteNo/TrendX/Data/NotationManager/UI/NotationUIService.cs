namespace CyteNo.TrendX.Data.NotationManager.UI
{
	using System.Windows;

	/// <summary>
	/// Hands a <see cref="NotationManager"/> down an element tree: every notation text box under the
	/// element writes and reads its values by the manager's notations.
	/// </summary>
	public static class NotationUIService
	{
		/// <summary>
		/// The inherited attached property that holds the notation manager of an element tree.
		/// </summary>
		public static readonly DependencyProperty NotationManagerProperty = DependencyProperty.RegisterAttached(
			"NotationManager", typeof(NotationManager), typeof(NotationUIService),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Sets the notation manager of <paramref name="element"/> and the elements under it (null: none).
		/// </summary>
		public static void SetNotationManager(DependencyObject element, NotationManager manager)
		{
			element.SetValue(NotationManagerProperty, manager);
		}
	}
}
