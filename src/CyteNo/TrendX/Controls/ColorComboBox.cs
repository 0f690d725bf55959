namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Media;

	/// <summary>
	/// A combo box of colours. Its items are <see cref="ColorNameItem"/>s, a <see cref="CustomColorName"/>
	/// (any colour, through the system's colour dialog) and <see cref="ColorComboPanelHolder"/>s that
	/// start the groups of the drop-down. <see cref="InternalSelectedColor"/> is null while no colour
	/// is chosen (several differ); the box then shows <see cref="DefaultColorContent"/>.
	/// </summary>
	public class ColorComboBox : ComboBox
	{
		/// <summary>Identifies the <see cref="InternalSelectedColor"/> dependency property.</summary>
		public static readonly DependencyProperty InternalSelectedColorProperty = DependencyProperty.Register(
			"InternalSelectedColor", typeof(Color?), typeof(ColorComboBox),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnInternalSelectedColorChanged));

		/// <summary>Identifies the <see cref="DefaultColorContent"/> dependency property.</summary>
		public static readonly DependencyProperty DefaultColorContentProperty = DependencyProperty.Register(
			"DefaultColorContent", typeof(object), typeof(ColorComboBox), new FrameworkPropertyMetadata(null));

		/// <summary>Identifies the <see cref="IsUseTranslateCustomColor"/> dependency property.</summary>
		public static readonly DependencyProperty IsUseTranslateCustomColorProperty = DependencyProperty.Register(
			"IsUseTranslateCustomColor", typeof(bool), typeof(ColorComboBox), new FrameworkPropertyMetadata(false));

		/// <summary>Identifies the <see cref="SelectedColorChanged"/> routed event.</summary>
		public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
			"SelectedColorChanged", RoutingStrategy.Bubble, typeof(EventHandler<ColorChangedEventArgs>), typeof(ColorComboBox));

		private readonly Dictionary<ColorComboPanelHolder, GroupStyle> groupStyles = new Dictionary<ColorComboPanelHolder, GroupStyle>();
		private Color lastColor = Colors.Black;
		private bool isSynchronizing;

		static ColorComboBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorComboBox), new FrameworkPropertyMetadata(typeof(ColorComboBox)));
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public ColorComboBox()
		{
			this.GroupStyleSelector = this.SelectGroupStyle;
		}

		/// <summary>Gets the key of the list (an <see cref="ArrayList"/> of <see cref="ColorNameItem"/>) of the standard colours.</summary>
		public static ResourceKey NormalColorsKey
		{
			get { return new ComponentResourceKey(typeof(ColorComboBox), "NormalColors"); }
		}

		/// <summary>Gets the key of the list of the translucent colours.</summary>
		public static ResourceKey TransparentColorsKey
		{
			get { return new ComponentResourceKey(typeof(ColorComboBox), "TransparentColors"); }
		}

		/// <summary>Gets the key of the template of a group's header.</summary>
		public static ResourceKey GroupHeaderTemplateKey
		{
			get { return new ComponentResourceKey(typeof(ColorComboBox), "GroupHeaderTemplate"); }
		}

		/// <summary>
		/// Gets or sets the chosen colour; the last one chosen while <see cref="InternalSelectedColor"/> is null.
		/// </summary>
		public Color SelectedColor
		{
			get { return this.InternalSelectedColor ?? this.lastColor; }
			set { this.InternalSelectedColor = value; }
		}

		/// <summary>Gets or sets the chosen colour; null when none is chosen.</summary>
		public Color? InternalSelectedColor
		{
			get { return (Color?)this.GetValue(InternalSelectedColorProperty); }
			set { this.SetValue(InternalSelectedColorProperty, value); }
		}

		/// <summary>Gets or sets what the box shows while no colour is chosen.</summary>
		public object DefaultColorContent
		{
			get { return this.GetValue(DefaultColorContentProperty); }
			set { this.SetValue(DefaultColorContentProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether a colour chosen in the colour dialog keeps the translucency of the
		/// colour chosen before (the dialog itself only gives opaque colours).
		/// </summary>
		public bool IsUseTranslateCustomColor
		{
			get { return (bool)this.GetValue(IsUseTranslateCustomColorProperty); }
			set { this.SetValue(IsUseTranslateCustomColorProperty, value); }
		}

		/// <summary>
		/// Occurs when <see cref="InternalSelectedColor"/> changes, by the user or by code.
		/// </summary>
		public event EventHandler<ColorChangedEventArgs> SelectedColorChanged
		{
			add { this.AddHandler(SelectedColorChangedEvent, value); }
			remove { this.RemoveHandler(SelectedColorChangedEvent, value); }
		}

		/// <summary>
		/// Groups the new items under their holders, which themselves are not choosable.
		/// </summary>
		protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			base.OnItemsSourceChanged(oldValue, newValue);
			this.groupStyles.Clear();
			this.Items.GroupDescriptions.Clear();
			this.Items.Filter = null;
			if (newValue != null)
			{
				this.Items.Filter = item => !(item is ColorComboPanelHolder);
				this.Items.GroupDescriptions.Add(new HolderGroupDescription(newValue));
			}
			this.SelectItemOfColor();
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			if (this.isSynchronizing)
			{
				return;
			}
			var named = this.SelectedItem as ColorNameItem;
			if (named != null)
			{
				this.InternalSelectedColor = named.Color;
				return;
			}
			var custom = this.SelectedItem as CustomColorName;
			if (custom != null)
			{
				this.ChooseCustomColor(custom);
			}
		}

		private static void OnInternalSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = (ColorComboBox)d;
			if (e.NewValue != null)
			{
				box.lastColor = (Color)e.NewValue;
			}
			box.SelectItemOfColor();
			box.RaiseEvent(new ColorChangedEventArgs(SelectedColorChangedEvent, box.SelectedColor));
		}

		/// <summary>
		/// Lets the user choose a colour in the system's colour dialog; on cancel the choice before stays.
		/// </summary>
		private void ChooseCustomColor(CustomColorName custom)
		{
			var current = this.SelectedColor;
			using (var dialog = new System.Windows.Forms.ColorDialog())
			{
				dialog.FullOpen = true;
				dialog.Color = System.Drawing.Color.FromArgb(current.R, current.G, current.B);
				if (dialog.ShowDialog(new FormsHostIWin32Window(Window.GetWindow(this))) != System.Windows.Forms.DialogResult.OK)
				{
					this.SelectItemOfColor();
					return;
				}
				byte alpha = this.IsUseTranslateCustomColor ? current.A : (byte)255;
				var chosen = Color.FromArgb(alpha, dialog.Color.R, dialog.Color.G, dialog.Color.B);
				custom.Color = chosen;
				this.InternalSelectedColor = chosen;
			}
		}

		/// <summary>
		/// Selects the item of the chosen colour: its named colour, else the custom entry (which then
		/// stands for it), else none.
		/// </summary>
		private void SelectItemOfColor()
		{
			var color = this.InternalSelectedColor;
			object match = null;
			CustomColorName custom = null;
			foreach (object item in this.Items)
			{
				var named = item as ColorNameItem;
				if (named != null && color.HasValue && named.Color == color.Value)
				{
					match = named;
					break;
				}
				custom = custom ?? item as CustomColorName;
			}
			if (match == null && custom != null && color.HasValue)
			{
				custom.Color = color;
				match = custom;
			}
			this.isSynchronizing = true;
			try
			{
				this.SelectedItem = match;
			}
			finally
			{
				this.isSynchronizing = false;
			}
		}

		/// <summary>
		/// Gives each group its holder's header and panel.
		/// </summary>
		private GroupStyle SelectGroupStyle(CollectionViewGroup group, int level)
		{
			var holder = group.Name as ColorComboPanelHolder;
			GroupStyle style;
			if (holder == null)
			{
				return System.Windows.Controls.GroupStyle.Default;
			}
			if (!this.groupStyles.TryGetValue(holder, out style))
			{
				style = new GroupStyle();
				style.HeaderTemplate = this.TryFindResource(GroupHeaderTemplateKey) as DataTemplate;
				style.Panel = holder.ItemsPanel;
				this.groupStyles.Add(holder, style);
			}
			return style;
		}

		/// <summary>
		/// Names each item's group by the holder that stands before it in the flat list.
		/// </summary>
		private sealed class HolderGroupDescription : GroupDescription
		{
			private readonly Dictionary<object, ColorComboPanelHolder> holders = new Dictionary<object, ColorComboPanelHolder>();

			public HolderGroupDescription(IEnumerable items)
			{
				ColorComboPanelHolder holder = null;
				foreach (object item in items)
				{
					var next = item as ColorComboPanelHolder;
					if (next != null)
					{
						holder = next;
					}
					else if (item != null && holder != null && !this.holders.ContainsKey(item))
					{
						this.holders.Add(item, holder);
					}
				}
			}

			public override object GroupNameFromItem(object item, int level, CultureInfo culture)
			{
				ColorComboPanelHolder holder;
				return item != null && this.holders.TryGetValue(item, out holder) ? holder : null;
			}
		}
	}
}
