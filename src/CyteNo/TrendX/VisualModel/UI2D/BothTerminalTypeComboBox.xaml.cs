/*
 * A WPF Grid wraps a combo box that lists the TerminalTypePair values from TerminalTypes and
 * mirrors its selected item two-way onto SelectedValue. Assigning TerminalTypes rebuilds the list
 * through UpdateItems while keeping the current selection. comboBox_SelectionChanged re-raises the
 * inner combo box's selection changes through SelectionChanged, with this control as sender.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.TopologyObject;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// BothTerminalTypeComboBox.xaml の相互作用ロジック
    /// </summary>
    [SuppressMessage(
        "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
        Justification = "GUIコードのため、変数の循環参照を除去しない限り、複雑度を下げられない")]
    public partial class BothTerminalTypeComboBox : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Nullable and null by default, and two-way by default, so a consumer's binding receives
        /// the user's choice without setting a mode.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(TerminalTypePair?), typeof(BothTerminalTypeComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        private event SelectionChangedEventHandler XXXSelectionChanged;
        /// <summary>
        /// Handlers are kept in the private XXXSelectionChanged delegate, which
        /// comboBox_SelectionChanged invokes.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { this.XXXSelectionChanged += value; }
            remove { this.XXXSelectionChanged -= value; }
        }

        /// <summary>
        /// Defaults to TerminalTypePair.TerminalTypePairs, so a new control already has items; each
        /// change rebuilds the list.
        /// </summary>
        public static readonly DependencyProperty TerminalTypesProperty = DependencyProperty.Register(
            "TerminalTypes", typeof(IEnumerable<TerminalTypePair>), typeof(BothTerminalTypeComboBox), new UIPropertyMetadata(TerminalTypePair.TerminalTypePairs, onTerminalTypePairsChanged));

        private PropertyPath binding = new PropertyPath(SelectedValueProperty);

        public BothTerminalTypeComboBox()
        {
            this.InitializeComponent();

            // Runs after InitializeComponent because it uses comboBox, and before the binding so
            // that items exist when SelectedValue is first applied.
            this.UpdateItems();

            var binding = new Binding();
            binding.Path = this.binding;
            binding.Source = this;
            // The source is this control, so picking an item writes SelectedValue and setting
            // SelectedValue selects the matching item.
            BindingOperations.SetBinding(this.comboBox, Selector.SelectedItemProperty, binding);
        }

        private void UpdateItems()
        {
            // Saved before Clear, which drops the selection; it is restored afterwards when an
            // equal item is in the new list.
            var selectedValue = this.comboBox.SelectedValue;

            this.comboBox.Items.Clear();
            foreach (var type in this.TerminalTypes)
            {
                this.comboBox.Items.Add(type);
            }

            this.comboBox.SelectedValue = selectedValue;
        }


        public IEnumerable<TerminalTypePair> TerminalTypes
        {
            get { return (IEnumerable<TerminalTypePair>)this.GetValue(TerminalTypesProperty); }
            set { this.SetValue(TerminalTypesProperty, value); }
        }

        private static void onTerminalTypePairsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (BothTerminalTypeComboBox)d;
            self.UpdateItems();
        }

        public TerminalTypePair? SelectedValue
        {
            get { return (TerminalTypePair?)this.GetValue(SelectedValueProperty); }
            set { this.SetValue(SelectedValueProperty, value); }
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is raised when no handler is attached; the inner event arguments pass
            // through unchanged.
            if (this.XXXSelectionChanged != null)
            {
                this.XXXSelectionChanged(this, e);
            }
        }
    }
}
