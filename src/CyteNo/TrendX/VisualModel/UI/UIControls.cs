/*
 * A WPF control that lets the user pick a pen color key from a model's PenColorMap and exposes the
 * choice as a two-way bindable SelectedValue mirrored onto an inner combo box. UpdateContents
 * rebuilds the item array only when the model instance changes or its key and color pairs differ
 * from what is shown. The context menu opens a settings dialog and then refreshes the items while
 * keeping the selection. CommandPenColorComboBox registers with the UI managers on load; when
 * notified, it refreshes the items, stores the command manager and runs overridable hooks with
 * IsChangingInternally set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// ペンの色を選択するコンボボックスです。
    /// </summary>
	public partial class PenColorComboBox : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Raised only after SelectedValue has been synced from the inner selection, and only when
        /// at least one handler is attached.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// メニューを表示するかどうかを指定する値を取得または設定します。
        /// </summary>
        public static bool EnablesSettingMenu = true;

        /// <summary>
        /// Binds two-way by default, so an outside binding on SelectedValue writes back without
        /// setting Mode.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(UInt32?), typeof(PenColorComboBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Holds the model from the last UpdateContents call and stays null until then; the
        /// settings dialog and the skip check both read it.
        /// </summary>
        private Model model;

        public PenColorComboBox()
        {
            this.InitializeComponent();

            // 色設定メニューがないと設定できないよ
            if (EnablesSettingMenu == false)
            {
                // The static flag is read only here, so changing it later affects only controls
                // created afterwards.
                this.comboBox.ContextMenu = null;
            }

            // 相互バインドおなじみのやつ
            {
                // Ties the inner combo box's SelectedValue to this control's SelectedValue
                // property.
                var binding = new Binding("SelectedValue");
                binding.Source = this;
                BindingOperations.SetBinding(this.comboBox, Selector.SelectedValueProperty, binding);
            }

            // キー順でソート
            var description = new SortDescription(this.comboBox.SelectedValuePath, ListSortDirection.Ascending);
            // Sorting by the key path makes Items order differ from the ItemsSource array order,
            // which is why the selection handler reads Items rather than the array.
            this.comboBox.Items.SortDescriptions.Add(description);
        }

        /// <summary>
        /// 選択されたペンの色のキーを取得または設定します。
        /// </summary>
        public UInt32? SelectedValue
        {
            get { return (UInt32?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// ツールチップを取得または設定します。
        /// </summary>
        protected ToolTip ToolTip
        {
            get { return (ToolTip)this.comboBox.ToolTip; }
            set { this.comboBox.ToolTip = value; }
        }

        /// <summary>
        /// 指定した名前のプロパティを「SetRegularPen」属性の値に自動バインドするように設定します。
        /// </summary>
        protected void SetupUsesRegularPen(object source, string name)
        {
            var binding = new Binding(name);
            binding.Source = source;
            // UpdateContents clears this IsEnabled binding, so this method must be called after
            // UpdateContents.
            binding.Converter = BooleanReverseConverter.NormalConverter;
            this.comboBox.SetBinding(ComboBox.IsEnabledProperty, binding);
        }

        /// <summary>
        /// アイテムの中身を更新します。
        /// </summary>
        public void UpdateContents(Model model)
        {
            var needsUpdate = true;

            // 不要な再設定
            if (model == this.model)
            {
                // The cast holds because ItemsSource is only ever set to the array built below.
                var items = (KeyValuePair<UInt32, PenColorItem>[])this.comboBox.ItemsSource;
                var newValues = model.PenColorMap.AsEnumerable();

                // Pairs are compared in enumeration order by key and Color only; for example, {1:
                // red, 2: blue} against the same items skips the rebuild.
                if (newValues.SequenceEqual(items, new PenColorComparer()))
                {
                    needsUpdate = false;
                }
            }
            this.model = model;

            if (needsUpdate)
            {
                // Items hold the Clone() results, so the next comparison is made against the
                // values captured at this rebuild.
                this.comboBox.ItemsSource = model.PenColorMap.Select(pair => new KeyValuePair<UInt32, PenColorItem>(pair.Key, pair.Value.Clone())).ToArray();
            }
            // Runs on every call, even when nothing was rebuilt.
            BindingOperations.ClearBinding(this.comboBox, ComboBox.IsEnabledProperty);
        }

        protected override void OnAccessKey(AccessKeyEventArgs e)
        {
            base.OnAccessKey(e);
            // Sends focus to the first focusable element inside this grid, so the access key
            // reaches the inner combo box.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                UInt32? value = null;

                // どこにバインドしても常にSelectionIndexは-1にならないので自分で作る
                var index = this.comboBox.SelectedIndex;
                // An index of -1 means nothing is selected, so value stays null.
                if (index != -1)
                {
                    var item = (KeyValuePair<UInt32, PenColorItem>)this.comboBox.Items[index];
                    value = item.Key;
                }

                if (SelectedValue != value)
                {
                    this.SelectedValue = value;
                }

                SelectionChanged(this, e);
            }
        }

        private void PenColorSetting_Click(object sender, RoutedEventArgs e)
        {
            var window = new PenColorSettingDialog(this.model);
            window.SelectedValue = this.SelectedValue;
            window.Owner = WindowUtility.GetWindowFromVisual(this);
            window.ShowDialog();

            // IsOpenをセットしたら有効になっちゃってまれに2回呼ばれるので、明示的に。
            SideRibbon.LoseFocus(this);

            // Command-driven subclasses return here without refreshing the items.
            if (this is IStateUI)
            {
                return; // 面倒なので無編集
            }

            // 選択を維持したまま更新する。
            var oldValue = this.SelectedValue;
            UpdateContents(this.model);
            // Resetting to null first forces a property change, so the old key is applied to the
            // rebuilt items even though its value is unchanged.
            this.SelectedValue = default(UInt32?);
            this.SelectedValue = oldValue;
        }

        private sealed class PenColorComparer : IEqualityComparer<KeyValuePair<UInt32, PenColorItem>>
        {
            public bool Equals(KeyValuePair<UInt32, PenColorItem> x, KeyValuePair<UInt32, PenColorItem> y)
            {
                // Other PenColorItem members are ignored, so a change in them alone does not
                // trigger a rebuild.
                return x.Key == y.Key && x.Value.Color == y.Value.Color;
            }

            public int GetHashCode(KeyValuePair<UInt32, PenColorItem> obj)
            {
                return obj.Key.GetHashCode() ^ obj.Value.Color.GetHashCode();
            }
        }
    }

    /// <summary>
    /// Adds command-manager wiring, with UpdateContents and UpdateState hooks that run only once a
    /// command manager is known.
    /// </summary>
    public class CommandPenColorComboBox : PenColorComboBox, IStateUI
    {
        private CommandManager commandManager;
        private bool isChangingInternally;

        public CommandPenColorComboBox()
        {
            this.Loaded += new RoutedEventHandler(this_Loaded);
        }

        protected CommandManager CommandManager { get { return commandManager; } }
        protected CommandSupport CommandSupport { get { return this.CommandManager.GetSupport<CommandSupport>(); } }
        protected Model Model { get { return this.CommandManager.Model; } }
        /// <summary>
        /// True while the hooks run, so subclasses can tell programmatic selection changes from the
        /// user's.
        /// </summary>
        protected bool IsChangingInternally { get { return isChangingInternally; } set { isChangingInternally = value; } }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Registration waits for Loaded, so the managers only receive controls that are in a
            // loaded tree.
            UIContentsManager.SetUIContents(this, ViewControl.UIContents);
            UIStateManager.SetUIState(this, ViewControl.UIState);
        }

        protected virtual void UpdateContents()
        {
        }

        protected virtual void UpdateState()
        {
        }

        void IStateUI.UpdateContents(ViewControl viewControl)
        {
            this.UpdateContents(viewControl.Model);
            // Set after the items are rebuilt; if it is null, the hook below is skipped.
            this.commandManager = viewControl.CommandManager;

            if (this.CommandManager != null)
            {
                this.IsChangingInternally = true;
                try
                {
                    this.UpdateContents();
                }
                finally
                {
                    this.IsChangingInternally = false;
                }
            }
        }

        bool IStateUI.UpdateState(ViewControl viewControl)
        {
            // Returns true without running the hook until a command manager has arrived through
            // UpdateContents.
            if (this.CommandManager == null) return true;

            this.IsChangingInternally = true;
            try
            {
                this.UpdateState();
            }
            finally
            {
                this.IsChangingInternally = false;
            }
            return true;
        }
    }
}
