namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// A ribbon button: an icon with a description under it (large size) or beside it (small size),
	/// or the icon alone. The <c>IsUse...Size</c> properties tell which sizes the button may take;
	/// it shows the largest of them that the <see cref="RibbonBar"/> holding it has room for.
	/// </summary>
	public class RibbonButton : Button
	{
		/// <summary>Identifies the <see cref="Icon"/> dependency property.</summary>
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
			"Icon", typeof(UIElement), typeof(RibbonButton), new FrameworkPropertyMetadata(null, OnLayoutChanged));

		/// <summary>Identifies the <see cref="Description"/> dependency property.</summary>
		public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
			"Description", typeof(string), typeof(RibbonButton), new FrameworkPropertyMetadata(null, OnLayoutChanged));

		/// <summary>Identifies the <see cref="IsUseLargeSize"/> dependency property.</summary>
		public static readonly DependencyProperty IsUseLargeSizeProperty = DependencyProperty.Register(
			"IsUseLargeSize", typeof(bool), typeof(RibbonButton), new FrameworkPropertyMetadata(true, OnSizesChanged));

		/// <summary>Identifies the <see cref="IsUseSmallWithSize"/> dependency property.</summary>
		public static readonly DependencyProperty IsUseSmallWithSizeProperty = DependencyProperty.Register(
			"IsUseSmallWithSize", typeof(bool), typeof(RibbonButton), new FrameworkPropertyMetadata(true, OnSizesChanged));

		/// <summary>Identifies the <see cref="IsUseSmallIconOnlySize"/> dependency property.</summary>
		public static readonly DependencyProperty IsUseSmallIconOnlySizeProperty = DependencyProperty.Register(
			"IsUseSmallIconOnlySize", typeof(bool), typeof(RibbonButton), new FrameworkPropertyMetadata(true, OnSizesChanged));

		private readonly Border iconHost = new Border();
		private readonly TextBlock descriptionBlock = new TextBlock();
		private int reductionLevel;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public RibbonButton()
		{
			this.Panel = new StackPanel();
			this.iconHost.HorizontalAlignment = HorizontalAlignment.Center;
			this.descriptionBlock.HorizontalAlignment = HorizontalAlignment.Center;
			this.descriptionBlock.VerticalAlignment = VerticalAlignment.Center;
			this.Panel.Children.Add(this.iconHost);
			this.Panel.Children.Add(this.descriptionBlock);
			this.Content = this.Panel;
			this.UpdateLayoutOfContent();
		}

		/// <summary>Gets or sets the element shown as the icon (an image, or a panel of them).</summary>
		public UIElement Icon
		{
			get { return (UIElement)this.GetValue(IconProperty); }
			set { this.SetValue(IconProperty, value); }
		}

		/// <summary>Gets or sets the text shown with the icon.</summary>
		public string Description
		{
			get { return (string)this.GetValue(DescriptionProperty); }
			set { this.SetValue(DescriptionProperty, value); }
		}

		/// <summary>Gets or sets whether the button may take the large size (32-pixel icon over the text).</summary>
		public bool IsUseLargeSize
		{
			get { return (bool)this.GetValue(IsUseLargeSizeProperty); }
			set { this.SetValue(IsUseLargeSizeProperty, value); }
		}

		/// <summary>Gets or sets whether the button may take the small size with text (16-pixel icon beside the text).</summary>
		public bool IsUseSmallWithSize
		{
			get { return (bool)this.GetValue(IsUseSmallWithSizeProperty); }
			set { this.SetValue(IsUseSmallWithSizeProperty, value); }
		}

		/// <summary>Gets or sets whether the button may take the small size without text (the 16-pixel icon alone).</summary>
		public bool IsUseSmallIconOnlySize
		{
			get { return (bool)this.GetValue(IsUseSmallIconOnlySizeProperty); }
			set { this.SetValue(IsUseSmallIconOnlySizeProperty, value); }
		}

		/// <summary>
		/// Gets or sets how far the ribbon bar has shrunk its buttons: 0 allows the large size,
		/// 1 the small size with text at most, 2 the icon alone at most.
		/// </summary>
		internal int ReductionLevel
		{
			get { return this.reductionLevel; }
			set
			{
				if (this.reductionLevel != value)
				{
					this.reductionLevel = value;
					this.UpdateLayoutOfContent();
				}
			}
		}

		/// <summary>
		/// Gets the panel that lays out the icon and the text.
		/// </summary>
		internal StackPanel Panel { get; private set; }

		private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((RibbonButton)d).UpdateLayoutOfContent();
		}

		private static void OnSizesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var button = (RibbonButton)d;
			button.UpdateLayoutOfContent();
			RibbonBar.ClearRibbonSizesCashOf(button);
		}

		/// <summary>
		/// Lays out the icon and the text for the size the button takes now.
		/// </summary>
		private void UpdateLayoutOfContent()
		{
			bool[] allowed = { this.IsUseLargeSize, this.IsUseSmallWithSize, this.IsUseSmallIconOnlySize };
			int size = -1;
			for (int level = this.reductionLevel; level < allowed.Length && size < 0; level++)
			{
				if (allowed[level])
				{
					size = level;
				}
			}
			for (int level = allowed.Length - 1; level >= 0 && size < 0; level--)
			{
				if (allowed[level])
				{
					size = level;
				}
			}
			if (size < 0)
			{
				size = 1;
			}
			bool isLarge = size == 0;
			this.Panel.Orientation = isLarge ? Orientation.Vertical : Orientation.Horizontal;
			this.iconHost.Width = this.iconHost.Height = isLarge ? 32.0 : 16.0;
			this.iconHost.Margin = isLarge ? new Thickness(0.0) : new Thickness(0.0, 0.0, 2.0, 0.0);
			if (this.iconHost.Child != this.Icon)
			{
				this.iconHost.Child = this.Icon;
			}
			this.iconHost.Visibility = this.Icon == null ? Visibility.Collapsed : Visibility.Visible;
			this.descriptionBlock.Text = this.Description;
			this.descriptionBlock.Visibility = size == 2 || string.IsNullOrEmpty(this.Description) ? Visibility.Collapsed : Visibility.Visible;
		}
	}
}
