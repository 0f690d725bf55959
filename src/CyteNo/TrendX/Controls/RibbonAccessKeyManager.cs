namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// Gives ribbon elements keys that invoke them with Alt (a button is clicked, a tab chosen, a menu item run).
	/// </summary>
	public static class RibbonAccessKeyManager
	{
		/// <summary>
		/// The attached property that holds an element's access key.
		/// </summary>
		public static readonly DependencyProperty AccessKeyProperty = DependencyProperty.RegisterAttached(
			"AccessKey", typeof(string), typeof(RibbonAccessKeyManager), new FrameworkPropertyMetadata(null, OnAccessKeyChanged));

		/// <summary>
		/// Gives <paramref name="element"/> the access key <paramref name="accessKey"/> (null: none).
		/// </summary>
		public static void SetAccessKey(DependencyObject element, string accessKey)
		{
			element.SetValue(AccessKeyProperty, accessKey);
		}

		private static void OnAccessKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as IInputElement;
			if (element == null)
			{
				return;
			}
			var oldKey = e.OldValue as string;
			if (!string.IsNullOrEmpty(oldKey))
			{
				AccessKeyManager.Unregister(oldKey, element);
			}
			var newKey = e.NewValue as string;
			if (!string.IsNullOrEmpty(newKey))
			{
				AccessKeyManager.Register(newKey, element);
			}
		}
	}
}
