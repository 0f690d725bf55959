namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Collections.Specialized;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// A group of commands on a ribbon, with its header under (or, on a side ribbon, over) the
	/// items and a dialog launcher at the header's end. When the bar has too little room it first
	/// shrinks its <see cref="RibbonButton"/>s (large, small with text, icon only) and at last, when
	/// it has a <see cref="CollapsedImage"/>, collapses to one button that drops its items down.
	/// </summary>
	[TemplatePart(Name = "PART_DialogLauncher", Type = typeof(ButtonBase))]
	[TemplatePart(Name = "PART_Expanded", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "PART_ExpandedHost", Type = typeof(Decorator))]
	[TemplatePart(Name = "PART_PopupHost", Type = typeof(Decorator))]
	[TemplatePart(Name = "PART_CollapsedButton", Type = typeof(ToggleButton))]
	public class RibbonBar : HeaderedItemsControl
	{
		/// <summary>Identifies the <see cref="CollapsedImage"/> dependency property.</summary>
		public static readonly DependencyProperty CollapsedImageProperty = DependencyProperty.Register(
			"CollapsedImage", typeof(UIElement), typeof(RibbonBar), new FrameworkPropertyMetadata(null, OnCollapsedImageChanged));

		/// <summary>Identifies the <see cref="IsTopHeader"/> dependency property.</summary>
		public static readonly DependencyProperty IsTopHeaderProperty = DependencyProperty.Register(
			"IsTopHeader", typeof(bool), typeof(RibbonBar), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));

		private readonly ContextMenu launcherMenu = new ContextMenu();
		private readonly double[] widths = { double.NaN, double.NaN, double.NaN };
		private EventHandler dialogLauncherClick;
		private ButtonBase launcher;
		private FrameworkElement expanded;
		private Decorator expandedHost;
		private Decorator popupHost;
		private ToggleButton collapsedButton;
		private bool isCollapsed;

		static RibbonBar()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonBar), new FrameworkPropertyMetadata(typeof(RibbonBar)));
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public RibbonBar()
		{
			((INotifyCollectionChanged)this.launcherMenu.Items).CollectionChanged += (sender, e) => this.UpdateLauncher();
		}

		/// <summary>Gets or sets the image that the collapsed bar shows; a bar without one never collapses.</summary>
		public UIElement CollapsedImage
		{
			get { return (UIElement)this.GetValue(CollapsedImageProperty); }
			set { this.SetValue(CollapsedImageProperty, value); }
		}

		/// <summary>Gets or sets whether the header stands over the items (on a side ribbon) instead of under them.</summary>
		public bool IsTopHeader
		{
			get { return (bool)this.GetValue(IsTopHeaderProperty); }
			set { this.SetValue(IsTopHeaderProperty, value); }
		}

		/// <summary>
		/// Gets the menu items that the dialog launcher drops down. While it holds none, the launcher raises <see cref="DialogLauncherClick"/>.
		/// </summary>
		public ItemCollection MenuLauncherItems
		{
			get { return this.launcherMenu.Items; }
		}

		/// <summary>
		/// Occurs when the dialog launcher is clicked. The launcher shows while this event has a handler or <see cref="MenuLauncherItems"/> holds items.
		/// </summary>
		public event EventHandler DialogLauncherClick
		{
			add
			{
				this.dialogLauncherClick += value;
				this.UpdateLauncher();
			}
			remove
			{
				this.dialogLauncherClick -= value;
				this.UpdateLauncher();
			}
		}

		/// <summary>
		/// Forgets the widths measured for each button size, after the items changed their size (shown or hidden).
		/// </summary>
		public void ClearRibbonSizesCash()
		{
			for (int i = 0; i < this.widths.Length; i++)
			{
				this.widths[i] = double.NaN;
			}
			this.InvalidateMeasure();
		}

		/// <summary>
		/// Clears the measured widths of the bar that holds <paramref name="element"/>.
		/// </summary>
		internal static void ClearRibbonSizesCashOf(DependencyObject element)
		{
			var bar = ControlHelper.FindAncestor<RibbonBar>(element);
			if (bar != null)
			{
				bar.ClearRibbonSizesCash();
			}
		}

		public override void OnApplyTemplate()
		{
			if (this.launcher != null)
			{
				this.launcher.Click -= this.launcher_Click;
			}
			base.OnApplyTemplate();
			this.launcher = this.GetTemplateChild("PART_DialogLauncher") as ButtonBase;
			this.expanded = this.GetTemplateChild("PART_Expanded") as FrameworkElement;
			this.expandedHost = this.GetTemplateChild("PART_ExpandedHost") as Decorator;
			this.popupHost = this.GetTemplateChild("PART_PopupHost") as Decorator;
			this.collapsedButton = this.GetTemplateChild("PART_CollapsedButton") as ToggleButton;
			if (this.launcher != null)
			{
				this.launcher.Click += this.launcher_Click;
			}
			this.isCollapsed = false;
			this.UpdateLauncher();
			this.ClearRibbonSizesCash();
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			this.ClearRibbonSizesCash();
		}

		/// <summary>
		/// Chooses the largest button size that fits the width given, collapsing the bar when none does.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			if (this.expanded == null || double.IsPositiveInfinity(constraint.Width))
			{
				this.SetCollapsed(false);
				this.SetReductionLevel(0);
				return base.MeasureOverride(constraint);
			}
			for (int level = 0; level < this.widths.Length; level++)
			{
				if (double.IsNaN(this.widths[level]))
				{
					this.SetCollapsed(false);
					this.SetReductionLevel(level);
					this.widths[level] = base.MeasureOverride(new Size(double.PositiveInfinity, constraint.Height)).Width;
				}
				if (this.widths[level] <= constraint.Width)
				{
					this.SetCollapsed(false);
					this.SetReductionLevel(level);
					return base.MeasureOverride(constraint);
				}
			}
			this.SetReductionLevel(this.widths.Length - 1);
			this.SetCollapsed(this.CollapsedImage != null);
			return base.MeasureOverride(constraint);
		}

		private static void OnCollapsedImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((RibbonBar)d).InvalidateMeasure();
		}

		private void launcher_Click(object sender, RoutedEventArgs e)
		{
			if (this.launcherMenu.Items.Count != 0)
			{
				this.launcherMenu.PlacementTarget = this.launcher;
				this.launcherMenu.Placement = PlacementMode.Bottom;
				this.launcherMenu.IsOpen = true;
			}
			else if (this.dialogLauncherClick != null)
			{
				this.dialogLauncherClick(this, EventArgs.Empty);
			}
		}

		private void UpdateLauncher()
		{
			if (this.launcher != null)
			{
				bool isUsed = this.dialogLauncherClick != null || this.launcherMenu.Items.Count != 0;
				this.launcher.Visibility = isUsed ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Moves the items between the bar and the drop-down of the collapsed button.
		/// </summary>
		private void SetCollapsed(bool value)
		{
			if (this.isCollapsed == value || this.expandedHost == null || this.popupHost == null || this.collapsedButton == null)
			{
				return;
			}
			this.isCollapsed = value;
			if (value)
			{
				this.expandedHost.Child = null;
				this.popupHost.Child = this.expanded;
				this.collapsedButton.Visibility = Visibility.Visible;
			}
			else
			{
				this.collapsedButton.IsChecked = false;
				this.collapsedButton.Visibility = Visibility.Collapsed;
				this.popupHost.Child = null;
				this.expandedHost.Child = this.expanded;
			}
		}

		private void SetReductionLevel(int level)
		{
			foreach (object item in this.Items)
			{
				SetReductionLevel(item as DependencyObject, level);
			}
		}

		private static void SetReductionLevel(DependencyObject element, int level)
		{
			if (element == null)
			{
				return;
			}
			var button = element as RibbonButton;
			if (button != null)
			{
				button.ReductionLevel = level;
				return;
			}
			foreach (object child in LogicalTreeHelper.GetChildren(element))
			{
				SetReductionLevel(child as DependencyObject, level);
			}
		}
	}
}
