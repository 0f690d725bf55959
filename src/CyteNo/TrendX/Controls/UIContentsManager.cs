namespace CyteNo.TrendX.Controls
{
	using System.Windows;

	/// <summary>
	/// Joins controls to the <see cref="UIContents"/> that they show.
	/// </summary>
	public static class UIContentsManager
	{
		/// <summary>
		/// The attached property that names the contents a control shows.
		/// </summary>
		public static readonly DependencyProperty UIContentsProperty = DependencyProperty.RegisterAttached(
			"UIContents", typeof(UIContents), typeof(UIContentsManager), new PropertyMetadata(null));

		/// <summary>
		/// Makes <paramref name="element"/> show <paramref name="contents"/>: it is updated now and whenever the contents are.
		/// </summary>
		public static void SetUIContents(DependencyObject element, UIContents contents)
		{
			var old = (UIElementSet)element.GetValue(UIContentsProperty);
			element.SetValue(UIContentsProperty, contents);
			UIElementSet.Move(element, old, contents);
		}

		/// <summary>
		/// Updates every control that shows <paramref name="contents"/>.
		/// </summary>
		public static void UpdateElementsFromContents(UIContents contents)
		{
			if (contents != null)
			{
				contents.UpdateElements();
			}
		}
	}
}
