namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// A group of commands on a <see cref="SideRibbon"/>, with its header over or under its items.
	/// </summary>
	public class SideRibbonBar : HeaderedItemsControl
	{
		/// <summary>Identifies the <see cref="IsTopHeader"/> dependency property.</summary>
		public static readonly DependencyProperty IsTopHeaderProperty = RibbonBar.IsTopHeaderProperty.AddOwner(typeof(SideRibbonBar));

		static SideRibbonBar()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SideRibbonBar), new FrameworkPropertyMetadata(typeof(SideRibbonBar)));
		}

		/// <summary>Gets or sets whether the header stands over the items instead of under them.</summary>
		public bool IsTopHeader
		{
			get { return (bool)this.GetValue(IsTopHeaderProperty); }
			set { this.SetValue(IsTopHeaderProperty, value); }
		}
	}
}
