namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// An item of a <see cref="RibbonDropdownButton"/>'s menu: it runs its command when clicked.
	/// </summary>
	public class RibbonDropdownButtonItem : MenuItem
	{
		/// <summary>Identifies the <see cref="GroupId"/> dependency property.</summary>
		public static readonly DependencyProperty GroupIdProperty = DependencyProperty.Register(
			"GroupId", typeof(string), typeof(RibbonDropdownButtonItem), new FrameworkPropertyMetadata(null));

		/// <summary>Gets or sets the group of the item; a separator stands between items of different groups.</summary>
		public string GroupId
		{
			get { return (string)this.GetValue(GroupIdProperty); }
			set { this.SetValue(GroupIdProperty, value); }
		}
	}
}
