namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// A tab of the <see cref="Ribbon"/>: its ribbon bars stand side by side, the last ones shrinking
	/// first when the tab is too narrow. The tab is chosen by Alt and its <see cref="AccessKey"/>;
	/// <see cref="ContextGroupName"/> names the command context that the tab belongs to, over its header.
	/// </summary>
	public class RibbonTabItem : TabItem
	{
		/// <summary>Identifies the <see cref="ContextGroupName"/> dependency property.</summary>
		public static readonly DependencyProperty ContextGroupNameProperty = DependencyProperty.Register(
			"ContextGroupName", typeof(string), typeof(RibbonTabItem), new FrameworkPropertyMetadata(null));

		/// <summary>Identifies the <see cref="AccessKey"/> dependency property.</summary>
		public static readonly DependencyProperty AccessKeyProperty = RibbonAccessKeyManager.AccessKeyProperty.AddOwner(typeof(RibbonTabItem));

		private readonly ItemsControl bars = new ItemsControl();

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public RibbonTabItem()
		{
			this.bars.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(RibbonBarsPanel)));
			this.Content = this.bars;
			this.SetResourceReference(HeaderTemplateProperty, HeaderTemplateKey);
		}

		/// <summary>
		/// Gets the key of the header template that shows <see cref="ContextGroupName"/> over the header.
		/// </summary>
		public static ComponentResourceKey HeaderTemplateKey
		{
			get { return new ComponentResourceKey(typeof(RibbonTabItem), "HeaderTemplate"); }
		}

		/// <summary>Gets the ribbon bars of the tab.</summary>
		public ItemCollection Items
		{
			get { return this.bars.Items; }
		}

		/// <summary>Gets or sets the name of the command context that the tab belongs to.</summary>
		public string ContextGroupName
		{
			get { return (string)this.GetValue(ContextGroupNameProperty); }
			set { this.SetValue(ContextGroupNameProperty, value); }
		}

		/// <summary>Gets or sets the key that chooses the tab with Alt.</summary>
		public string AccessKey
		{
			get { return (string)this.GetValue(AccessKeyProperty); }
			set { this.SetValue(AccessKeyProperty, value); }
		}
	}
}
