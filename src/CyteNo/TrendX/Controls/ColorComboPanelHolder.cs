namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Starts a group in a <see cref="ColorComboBox"/>'s flat list of items: the items after it, up
	/// to the next holder, are shown under its <see cref="Header"/>, laid out by its <see cref="ItemsPanel"/>.
	/// </summary>
	public class ColorComboPanelHolder
	{
		/// <summary>
		/// Lays the group's items out one under the other.
		/// </summary>
		public static readonly ItemsPanelTemplate StackItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel)));

		/// <summary>
		/// Lays the group's items out in rows (the default).
		/// </summary>
		private static readonly ItemsPanelTemplate WrapItemsPanel = CreateWrapItemsPanel();

		/// <summary>
		/// Initializes a new instance with the header of the group.
		/// </summary>
		public ColorComboPanelHolder(object header)
		{
			this.Header = header;
			this.ItemsPanel = WrapItemsPanel;
		}

		/// <summary>Gets the header of the group.</summary>
		public object Header { get; private set; }

		/// <summary>Gets or sets the panel that lays the group's items out.</summary>
		public ItemsPanelTemplate ItemsPanel { get; set; }

		private static ItemsPanelTemplate CreateWrapItemsPanel()
		{
			var panel = new FrameworkElementFactory(typeof(WrapPanel));
			panel.SetValue(FrameworkElement.WidthProperty, 200.0);
			return new ItemsPanelTemplate(panel);
		}
	}
}
