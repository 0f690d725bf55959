/*
 * Shows a list of CommandPositionUI objects as combo box items and keeps CurrentPositionUI in step
 * with the chosen item in both directions. Setting PositionUISource rebuilds the items through
 * UpdateItems. Setting CurrentPositionUI selects the item whose Tag is that same object, and a
 * user's choice writes the tagged object back. The control is disabled when the list has fewer
 * than two entries. Its own Width and Height are passed on to the inner combo box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

namespace CyteNo.TrendX.VisualModel.UI
{
	public partial class PositionUISelectComboBox : UserControl
	{
		public static readonly DependencyProperty PositionUISourceProperty;

		public static readonly DependencyProperty CurrentPositionUIProperty;

		public IList<CommandPositionUI> PositionUISource
		{
			get
			{
				return (IList<CommandPositionUI>)this.GetValue(PositionUISourceProperty);
			}
			set
			{
				this.SetValue(PositionUISourceProperty, value);
			}
		}
		private static void OnPositionUISourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PositionUISelectComboBox positionUISelectComboBox = (PositionUISelectComboBox)d;
			positionUISelectComboBox.UpdateItems();
		}

		public CommandPositionUI CurrentPositionUI
		{
			get
			{
				return (CommandPositionUI)this.GetValue(CurrentPositionUIProperty);
			}
			set
			{
				this.SetValue(CurrentPositionUIProperty, value);
			}
		}
		private static void OnCurrentPositionUIChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PositionUISelectComboBox positionUISelectComboBox = (PositionUISelectComboBox)d;
			CommandPositionUI commandPositionUI = (CommandPositionUI)e.NewValue;
			// Items are matched by reference on Tag. A null or unlisted value clears the selection
			// to -1, and if an item was selected before, the SelectionChanged handler then writes
			// null back, so an unlisted object ends up as null.
			int num = 0;
			if (commandPositionUI != null)
			{
				foreach (ComboBoxItem comboBoxItem in positionUISelectComboBox.positionUIComboBox.Items)
				{
					if (comboBoxItem.Tag == commandPositionUI)
					{
						positionUISelectComboBox.positionUIComboBox.SelectedIndex = num;
						return;
					}
					num++;
				}
			}
			positionUISelectComboBox.positionUIComboBox.SelectedIndex = -1;
		}

		public PositionUISelectComboBox()
		{
			this.InitializeComponent();
			// With the default null source, this first rebuild disables the control and sets
			// CurrentPositionUI to null.
			this.UpdateItems();
		}
		protected override void OnAccessKey(AccessKeyEventArgs e)
		{
			base.OnAccessKey(e);
			// After the access key is handled, focus moves to the first focusable child, which is
			// the inner combo box.
			base.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
		}
		private void UpdateItems()
		{
			// The handler is detached so that clearing and refilling the items does not write
			// CurrentPositionUI while the rebuild is under way. It is attached again once the list
			// is complete.
			this.positionUIComboBox.SelectionChanged -= new SelectionChangedEventHandler(this.PositionUIComboBox_SelectionChanged);
			this.positionUIComboBox.Items.Clear();
			if (this.PositionUISource == null || this.PositionUISource.Count == 0)
			{
				this.IsEnabled = false;
			}
			else
			{
				// A single entry is still shown, but there is nothing to switch to, so the control
				// stays disabled.
				this.IsEnabled = this.PositionUISource.Count > 1;
				int num = 0;
				foreach (CommandPositionUI current in this.PositionUISource)
				{
					ComboBoxItem comboBoxItem = new ComboBoxItem();
					if (!string.IsNullOrEmpty(current.Name))
					{
						comboBoxItem.Content = current.Name;
					}
					else
					{
						// An entry with no name is labelled with its runtime type name.
						comboBoxItem.Content = current.GetType().ToString();
					}
					comboBoxItem.Tag = current;
					this.positionUIComboBox.Items.Add(comboBoxItem);
					// If the current object appears more than once, the last match stays selected,
					// because each later match overwrites SelectedIndex.
					if (current == this.CurrentPositionUI)
					{
						this.positionUIComboBox.SelectedIndex = num;
					}
					num++;
				}
			}
			this.positionUIComboBox.SelectionChanged += new SelectionChangedEventHandler(this.PositionUIComboBox_SelectionChanged);
			// The rebuilt state is pushed back. If the previous CurrentPositionUI is no longer
			// listed, the property becomes null, and two-way binding carries that to the bound
			// source.
			if (this.positionUIComboBox.SelectedIndex == -1)
			{
				this.CurrentPositionUI = null;
				return;
			}
			ComboBoxItem comboBoxItem2 = (ComboBoxItem)this.positionUIComboBox.SelectedItem;
			this.CurrentPositionUI = (CommandPositionUI)comboBoxItem2.Tag;
		}
		private void PositionUIComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.positionUIComboBox.SelectedIndex == -1)
			{
				this.CurrentPositionUI = null;
				return;
			}
			ComboBoxItem comboBoxItem = (ComboBoxItem)this.positionUIComboBox.SelectedItem;
			this.CurrentPositionUI = (CommandPositionUI)comboBoxItem.Tag;
		}
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == FrameworkElement.WidthProperty)
			{
				// NaN and infinite sizes both map to NaN, so the inner combo box sizes itself. A
				// finite value such as 120 is copied as is.
				double num = (double)e.NewValue;
				if (double.IsNaN(num))
				{
					this.positionUIComboBox.Width = double.NaN;
				}
				else if (double.IsInfinity(num))
				{
					this.positionUIComboBox.Width = double.NaN;
				}
				else
				{
					this.positionUIComboBox.Width = num;
				}
			}
			if (e.Property == FrameworkElement.HeightProperty)
			{
				double num2 = (double)e.NewValue;
				if (double.IsNaN(num2))
				{
					this.positionUIComboBox.Height = double.NaN;
					return;
				}
				if (double.IsInfinity(num2))
				{
					this.positionUIComboBox.Height = double.NaN;
					return;
				}
				this.positionUIComboBox.Height = num2;
			}
		}

		static PositionUISelectComboBox()
		{
			PositionUISourceProperty = DependencyProperty.Register("PositionUISource", typeof(IList<CommandPositionUI>), typeof(PositionUISelectComboBox), new UIPropertyMetadata(null, new PropertyChangedCallback(OnPositionUISourceChanged)));
			// Binds two-way by default, so a selection made in the control updates the bound
			// source without extra binding setup.
			CurrentPositionUIProperty = DependencyProperty.Register("CurrentPositionUI", typeof(CommandPositionUI), typeof(PositionUISelectComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnCurrentPositionUIChanged)));
		}
	}
}
