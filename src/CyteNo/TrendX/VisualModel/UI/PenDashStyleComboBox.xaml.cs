/*
 * Wraps an inner combo box that lists a model's pen dash styles and exposes the chosen key as a
 * two-way bindable SelectedValue. Items are copied from the model's map with cloned values and
 * sorted ascending by the selected-value path. They are rebuilt only when the model changes or its
 * entries differ by key, color or dash style. A settings button opens a modal dialog on the model,
 * then reloads the list for controls that do not implement IStateUI. SetupUsesRegularPen's enable
 * binding lasts until the next UpdateContents call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI {
    /// <summary>
    /// PenDashStyleComboBox.xaml の相互作用ロジック.
    /// </summary>
    public partial class PenDashStyleComboBox {
        /// <summary>
        /// Read in the constructor, so it affects only instances created after it is set; false
        /// removes the inner context menu.
        /// </summary>
        public static bool EnablesSettingMenu = true;
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register(
                nameof(SelectedValue),
                typeof(uint?),
                typeof(PenDashStyleComboBox),
                new FrameworkPropertyMetadata(
                    null as uint?,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private Model model;

        public event SelectionChangedEventHandler SelectionChanged;

        //-----------------------------------

        public PenDashStyleComboBox() {
            this.InitializeComponent();

            if(!EnablesSettingMenu)
                this.comboBox.ContextMenu = null;

            // Links the inner combo box's SelectedValue to this control's property, so a change on
            // either side reaches the other.
            var binding = new Binding(nameof(SelectedValue));
            binding.Source = this;
            BindingOperations.SetBinding(
                this.comboBox,
                Selector.SelectedValueProperty,
                binding);

            var sortDescription =
                new System.ComponentModel.SortDescription(
                    this.comboBox.SelectedValuePath,
                    System.ComponentModel.ListSortDirection.Ascending);
            // Sorts the view rather than the array, so Items indexes follow key order and not the
            // map's order.
            this.comboBox.Items.SortDescriptions.Add(sortDescription);
        }

        //-----------------------------------

        public uint? SelectedValue {
            get { return (uint?)this.GetValue(SelectedValueProperty); }
            set { this.SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// Hides the inherited ToolTip and forwards to the inner combo box.
        /// </summary>
        protected new ToolTip ToolTip {
            get { return (ToolTip)this.comboBox.ToolTip; }
            set { this.comboBox.ToolTip = value; }
        }

        //-----------------------------------

        protected void SetupUsesRegularPen(
            object source, string name)
        {
            var binding = new Binding(name);
            binding.Source = source;
            // Inverts the source flag, so the inner combo box is disabled while that property is
            // true.
            binding.Converter = BooleanReverseConverter.NormalConverter;
            this.comboBox.SetBinding(IsEnabledProperty, binding);
        }

        public void UpdateContents(Model model) {
            bool changed = true;

            // For the same model, the order-sensitive comparison keeps the current items when
            // every entry matches by key, color and dash style, which avoids rebuilding them.
            if(model == this.model) {
                var oldValue = (KeyValuePair<uint, PenDashStyleItem>[])
                               this.comboBox.ItemsSource;
                var newValue = model.PenDashStyleMap.AsEnumerable();
                var comparer = new PenDashStyleComparer();
                if(newValue.SequenceEqual(oldValue, comparer))
                    changed = false;
            }

            this.model = model;

            if(changed) {
                // Values are cloned, so the list holds copies rather than the model's own items.
                this.comboBox.ItemsSource = (
                    from pair in model.PenDashStyleMap
                    select new KeyValuePair<uint, PenDashStyleItem>(
                        pair.Key, pair.Value.Clone())
                ).ToArray();
            }

            // Removes any binding made by SetupUsesRegularPen.
            BindingOperations.ClearBinding(this.comboBox, IsEnabledProperty);
        }

        //-----------------------------------

        protected override void OnAccessKey(AccessKeyEventArgs e) {
            base.OnAccessKey(e);
            // Sends keyboard focus to the first focusable element inside the control.
            this.MoveFocus(
                new TraversalRequest(FocusNavigationDirection.First));
        }

        //-----------------------------------

        private void comboBox_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            // With no subscribers, this handler leaves SelectedValue to the binding alone.
            if(this.SelectionChanged == null)
                return;

            uint? value = null;

            var index = this.comboBox.SelectedIndex;
            // An index of -1 means nothing is selected, so the value stays null.
            if(index != -1) {
                var item = (KeyValuePair<uint, PenDashStyleItem>)
                           this.comboBox.Items[index];
                value = item.Key;
            }

            // Writes only on a real change, to avoid a redundant property update.
            if(value != this.SelectedValue)
                this.SelectedValue = value;

            this.SelectionChanged(this, e);
        }

        private void ButtonSetting_Click(
            object sender, RoutedEventArgs e)
        {
            var setting =
                new PenDashStyleSettingDialog(this.model);

            setting.SelectedValue = this.SelectedValue;
            setting.Owner = WindowUtility.GetWindowFromVisual(this);
            setting.ShowDialog();

            SideRibbon.LoseFocus(this);

            // Controls that implement IStateUI stop here without reloading the list.
            if(this is IStateUI)
                return;

            uint? currentValue = this.SelectedValue;
            this.UpdateContents(this.model);
            // Clearing first makes restoring the same key a real property change, so the binding
            // pushes it to the rebuilt list; setting an equal value would raise no change.
            this.SelectedValue = null;
            this.SelectedValue = currentValue;
        }

        //-----------------------------------

        private sealed class PenDashStyleComparer
            : IEqualityComparer<KeyValuePair<uint, PenDashStyleItem>>
        {
            public bool Equals(
                KeyValuePair<uint, PenDashStyleItem> x,
                KeyValuePair<uint, PenDashStyleItem> y)
            {
                if(x.Key != y.Key)
                    return false;
                if(x.Value.Color != y.Value.Color)
                    return false;
                return x.Value.DashStyle == y.Value.DashStyle;
            }

            public int GetHashCode(KeyValuePair<uint, PenDashStyleItem> obj) {
                // XOR of the same three fields that Equals compares, so equal pairs always get
                // equal hashes.
                return obj.Key.GetHashCode()
                     ^ obj.Value.Color.GetHashCode()
                     ^ obj.Value.DashStyle.GetHashCode();
            }
        }
    }
}
