/*
 * Binds the directional leader dimension ribbon bar's terminal-type, pitch and line-length
 * controls to the current 2D dimension command parameter. The constructor turns off the inherited
 * IsNullEnabled setting. Each content update then runs the base update, enables four controls
 * including the direction check box, and rebinds three of them two-way to the parameter object
 * read at that moment. The direction check box is enabled here but gets no binding.
 */
using System.Windows;
using System.Windows.Data;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// 方向付き引出線付き寸法線指定リボンバー
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class InputDirectionalDimensionRibbonBar : DirectionalDimensionRibbonBar
    {
        /// <summary>
        /// 方向付き引出線付き寸法線指定リボンバーの新しいインスタンスを初期化します。
        /// </summary>
        public InputDirectionalDimensionRibbonBar()
        {
            // Switched off at construction, before any content update can run.
            this.IsNullEnabled = false;
        }

        /// <summary>
        /// Resolved through the 2D command support on every read rather than cached.
        /// </summary>
        private Dimension2DCommandParameter CommandParameter
        {
            get
            {
                var c = this.CommandManager.GetSupport<CommandSupport2D>();
                return c.GetParameter<Dimension2DCommandParameter>();
            }
        }


        /// <summary>
        ///  現在選択されている図形に依存する値の変更を表示に強制的に反映させます。
        /// </summary>
        protected override void UpdateContents()
        {
            base.UpdateContents();
            // Fetched after the base update and reused as the source of all three bindings.
            var p = this.CommandParameter;
            // These four assignments follow the base call, so they override any enabled state it
            // set.
            this.TerminalStateComboBox.IsEnabled = true;
            this.PitchTextBox.IsEnabled = true;
            this.IncludeDirectionCheckBox.IsEnabled = true;
            this.LineLengthTextBox.IsEnabled = true;
            // This targets TerminalTypeComboBox's SelectedValueProperty. A new selection flows
            // back into the parameter's terminal-type property.
            this.TerminalStateComboBox.SetBinding(TerminalTypeComboBox.SelectedValueProperty, new Binding(Dimension2DCommandParameter.TerminalTypeProperty.Name)
            {
                Source = p,
                Mode = BindingMode.TwoWay,
            });
            // The pitch value is bound two-way to the parameter's library-entry property.
            this.PitchTextBox.SetBinding(NotationValueTextBox.ValueProperty, new Binding(Dimension2DCommandParameter.LibraryEntryProperty.Name)
            {
                Source = p,
                Mode = BindingMode.TwoWay,
            });
            // This targets NullableNotationValueTextBox's ValueProperty but uses the same
            // library-entry path as the pitch box, so both boxes read from one source value.
            this.LineLengthTextBox.SetBinding(NullableNotationValueTextBox.ValueProperty, new Binding(Dimension2DCommandParameter.LibraryEntryProperty.Name)
            {
                Source = p,
                Mode = BindingMode.TwoWay,
            });
        }
    }
}
