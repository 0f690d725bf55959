namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Collections.ObjectModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Shapes;

	/// <summary>
	/// A ribbon button that drops down a menu of <see cref="Items"/> (after <see cref="MenuOpening"/>
	/// lets the owner fill it). Items of different <see cref="RibbonDropdownButtonItem.GroupId"/> are
	/// parted by separators. With <see cref="AutoDropdownEnabled"/> the menu also opens when the mouse rests on the button.
	/// </summary>
	public class RibbonDropdownButton : RibbonButton
	{
		/// <summary>Identifies the <see cref="IsVisibleDropdownMark"/> dependency property.</summary>
		public static readonly DependencyProperty IsVisibleDropdownMarkProperty = DependencyProperty.Register(
			"IsVisibleDropdownMark", typeof(bool), typeof(RibbonDropdownButton), new FrameworkPropertyMetadata(true, OnIsVisibleDropdownMarkChanged));

		/// <summary>Identifies the <see cref="AutoDropdownEnabled"/> dependency property.</summary>
		public static readonly DependencyProperty AutoDropdownEnabledProperty = DependencyProperty.Register(
			"AutoDropdownEnabled", typeof(bool), typeof(RibbonDropdownButton), new FrameworkPropertyMetadata(true));

		private readonly ObservableCollection<object> items = new ObservableCollection<object>();
		private readonly ContextMenu menu = new ContextMenu();
		private readonly Path dropdownMark = new Path();

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public RibbonDropdownButton()
		{
			this.dropdownMark.Data = Geometry.Parse("M 0 0 L 6 0 L 3 3 Z");
			this.dropdownMark.Fill = SystemColors.ControlTextBrush;
			this.dropdownMark.Margin = new Thickness(2.0);
			this.dropdownMark.HorizontalAlignment = HorizontalAlignment.Center;
			this.dropdownMark.VerticalAlignment = VerticalAlignment.Center;
			this.Panel.Children.Add(this.dropdownMark);
			this.menu.PlacementTarget = this;
			this.menu.Placement = PlacementMode.Bottom;
		}

		/// <summary>Gets the items of the drop-down menu.</summary>
		public ObservableCollection<object> Items
		{
			get { return this.items; }
		}

		/// <summary>Gets or sets whether the arrow that marks the drop-down is shown.</summary>
		public bool IsVisibleDropdownMark
		{
			get { return (bool)this.GetValue(IsVisibleDropdownMarkProperty); }
			set { this.SetValue(IsVisibleDropdownMarkProperty, value); }
		}

		/// <summary>Gets or sets whether the menu opens when the mouse rests on the button, without a click.</summary>
		public bool AutoDropdownEnabled
		{
			get { return (bool)this.GetValue(AutoDropdownEnabledProperty); }
			set { this.SetValue(AutoDropdownEnabledProperty, value); }
		}

		/// <summary>
		/// Occurs just before the menu opens, so that its items can be made.
		/// </summary>
		public event EventHandler MenuOpening;

		protected override void OnClick()
		{
			base.OnClick();
			this.OpenMenu();
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			if (this.AutoDropdownEnabled && !this.menu.IsOpen)
			{
				this.OpenMenu();
			}
		}

		private static void OnIsVisibleDropdownMarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((RibbonDropdownButton)d).dropdownMark.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Fills the menu with the items, a separator between groups, and opens it under the button.
		/// </summary>
		private void OpenMenu()
		{
			var handler = this.MenuOpening;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
			this.menu.Items.Clear();
			string groupId = null;
			foreach (object item in this.items)
			{
				var button = item as RibbonDropdownButtonItem;
				if (button != null)
				{
					if (this.menu.Items.Count != 0 && button.GroupId != groupId)
					{
						this.menu.Items.Add(new Separator());
					}
					groupId = button.GroupId;
				}
				this.menu.Items.Add(item);
			}
			if (this.menu.Items.Count != 0)
			{
				this.menu.IsOpen = true;
			}
		}
	}
}
