/*
 * WPF control that lists every MarkerType value in an inner combo box and exposes the choice as a
 * nullable SelectedValue dependency property that binds two-way by default. The inner box's
 * SelectedItem is bound to SelectedValue, so setting the property selects the matching item and
 * picking an item updates the property. comboBox_SelectionChanged re-raises the inner box's
 * selection events through SelectionChanged, with this control as sender.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CyteNo.TrendX.VisualModel.Base2D;
using System.Windows.Markup;
namespace CyteNo.TrendX.VisualModel.UI2D
{
	public partial class MarkerTypeComboBox : System.Windows.Controls.Grid
	{
		PropertyPath selectedValuePropertyPath = new PropertyPath(SelectedValueProperty);

		public static readonly DependencyProperty SelectedValueProperty =
			DependencyProperty.Register("SelectedValue", typeof(MarkerType?), typeof(MarkerTypeComboBox),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public MarkerTypeComboBox()
		{
			this.InitializeComponent();

			// Items appear in the order Enum.GetValues returns them, which is ascending by
			// underlying value.
			foreach (object v in Enum.GetValues(typeof(MarkerType)))
			{
				this.comboBox.Items.Add(v);
			}
			Binding b = new Binding();
			b.Path = selectedValuePropertyPath;
			b.Source = this;
			BindingOperations.SetBinding(this.comboBox, Selector.SelectedItemProperty, b);
		}

		public MarkerType? SelectedValue
		{
			get
			{
				return (MarkerType?)this.GetValue(SelectedValueProperty);
			}
			set
			{
				this.SetValue(SelectedValueProperty, value);
			}
		}

		private SelectionChangedEventHandler selectionChangedContainer;
		public event SelectionChangedEventHandler SelectionChanged
		{
			add
			{
                SelectionChangedEventHandler before;
                SelectionChangedEventHandler after;
				// A combined delegate is built and swapped in with CompareExchange. If another
				// thread changed the field in the meantime, the loop retries, so concurrent add
				// and remove calls lose no handler.
				do
				{
					before = this.selectionChangedContainer;
					after = (SelectionChangedEventHandler)Delegate.Combine(before, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.selectionChangedContainer, after, before) != before);
			}
			remove
			{
                SelectionChangedEventHandler before;
                SelectionChangedEventHandler after;
				do
				{
					before = this.selectionChangedContainer;
					after = (SelectionChangedEventHandler)Delegate.Remove(before, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.selectionChangedContainer, after, before) != before);
			}
		}

		private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.selectionChangedContainer != null)
			{
				this.selectionChangedContainer(this, e);
			}
		}
    }
}
