namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Windows.Controls;
	using System.Windows.Threading;

	/// <summary>
	/// Helpers for items controls whose containers are made later than their items.
	/// </summary>
	public static class ItemsControlUtility
	{
		/// <summary>
		/// Once the list has laid out its new items, scrolls <paramref name="item"/> into view and
		/// gives the keyboard focus to its container.
		/// </summary>
		public static void DelayScrollIntoViewAndFocus(ListBox listBox, object item)
		{
			listBox.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => ControlHelper.FocusItem(listBox, item, true)));
		}
	}
}
