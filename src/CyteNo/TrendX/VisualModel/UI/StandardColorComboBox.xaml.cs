/*
 * Fills a ColorComboBox with its items when it loads. The list holds a header and the normal
 * colour set, then, if enabled, a header and the transparent colour set, then a stacked group
 * holding a custom colour entry. Everything goes into a NestToFlatList used as ItemsSource.
 * ContainsTransparentColors, true by default, controls both the transparent group and the base
 * flag IsUseTranslateCustomColor.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	public class StandardColorComboBox : ColorComboBox
	{
		public static readonly DependencyProperty ContainsTransparentColorsProperty;
		public StandardColorComboBox()
		{
			Loaded += new RoutedEventHandler(this_Loaded);
		}
		public bool ContainsTransparentColors
		{
			get
			{
				return (bool)GetValue(ContainsTransparentColorsProperty);
			}
			set
			{
				SetValue(ContainsTransparentColorsProperty, value);
			}
		}
		/// <summary>
		/// 色が選ばれていないときの <see cref="ColorComboBox.SelectedColor"/> を設定します。選ばれていた色はなくなります。
		/// </summary>
		public System.Windows.Media.Color DefaultColor
		{
			set
			{
				this.InternalSelectedColor = value;
				this.InternalSelectedColor = null;
			}
		}
		static StandardColorComboBox()
		{
			ContainsTransparentColorsProperty = DependencyProperty.Register("ContainsTransparentColors", typeof(bool), typeof(StandardColorComboBox), new PropertyMetadata(true));
		}
		private void AddColorGroup(string header, ResourceKey resourceKey, IList target)
		{
			ComboBoxItem comboBoxItem;
			object resource;
			target.Add(new ColorComboPanelHolder(header));
			// FindResource throws if the key cannot be resolved from this control.
			resource = base.FindResource(resourceKey);
			// A Style resource is wrapped in a new ComboBoxItem that uses it, so the list receives
			// an element. Any other resource is added as it is.
			if (resource is Style)
			{
				comboBoxItem = new ComboBoxItem();
				comboBoxItem.Style = (Style)resource;
				resource = comboBoxItem;
			}
			target.Add(resource);
		}
		/// <summary>
		/// The list is built anew on each Loaded event and replaces any earlier ItemsSource.
		/// </summary>
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			base.IsUseTranslateCustomColor = ContainsTransparentColors;
			NestToFlatList nestToFlatList = new NestToFlatList();
			IList source = nestToFlatList.Source;
			AddColorGroup("3FFF4262", ColorComboBox.NormalColorsKey, source);
			if (ContainsTransparentColors)
			{
				AddColorGroup("3FFF4261", ColorComboBox.TransparentColorsKey, source);
			}
			ColorComboPanelHolder colorComboPanelHolder = new ColorComboPanelHolder("3FFF4263");
			colorComboPanelHolder.ItemsPanel = ColorComboPanelHolder.StackItemsPanel;
			source.Add(colorComboPanelHolder);
			source.Add(new CustomColorName());
			base.ItemsSource = nestToFlatList;
			base.DefaultColorContent = "";
			// The fixed width of 100 overrides any width set on the control before it loaded.
			base.Width = 100.0;
		}
	}
}
