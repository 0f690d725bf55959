namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	/// <summary>
	/// Focus helpers for the dialogs' lists.
	/// </summary>
	public static class ControlHelper
	{
		/// <summary>
		/// Gives the keyboard focus to the selected item of <paramref name="listBox"/> (to the list
		/// itself when nothing is selected), so that the arrow keys move on from it. With
		/// <paramref name="scrollsIntoView"/> the selected item is first scrolled into view.
		/// </summary>
		public static void ListBoxSetFocus(ListBox listBox, bool scrollsIntoView)
		{
			FocusItem(listBox, listBox.SelectedItem, scrollsIntoView);
		}

		/// <summary>
		/// Gives the keyboard focus to the container of <paramref name="item"/>, or to the list when it has none.
		/// </summary>
		internal static void FocusItem(ListBox listBox, object item, bool scrollsIntoView)
		{
			if (item != null && scrollsIntoView)
			{
				listBox.ScrollIntoView(item);
				listBox.UpdateLayout();
			}
			var container = item == null ? null : listBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
			if (container != null)
			{
				Keyboard.Focus(container);
			}
			else
			{
				listBox.Focus();
			}
		}

		/// <summary>
		/// Gets the nearest element of type <typeparamref name="T"/> that holds <paramref name="element"/>
		/// (itself included), following the visual tree and, out of popups, the logical tree.
		/// </summary>
		internal static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
		{
			while (element != null && !(element is T))
			{
				DependencyObject parent = element is Visual ? VisualTreeHelper.GetParent(element) : null;
				element = parent ?? LogicalTreeHelper.GetParent(element);
			}
			return (T)element;
		}
	}
}
