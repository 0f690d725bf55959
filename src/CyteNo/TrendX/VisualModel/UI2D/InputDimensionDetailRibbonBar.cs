/*
 * Supplies a dimension ribbon bar for input that turns off null values and, each time its contents
 * update, re-enables the terminal controls and binds them two-way to the current 2D dimension
 * command parameter. The base update runs first, so the enabling and binding done here come after
 * whatever the base sets.
 */
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    public sealed class InputDimensionDetailRibbonBar : DimensionDetailRibbonBar
    {
        public InputDimensionDetailRibbonBar()
        {
            IsNullEnabled = false;
        }

        /// <summary>
        /// Not cached: each read asks the command manager for its CommandSupport2D and that
        /// support's parameter, giving whichever parameter is current at the moment of the call.
        /// </summary>
        Dimension2DCommandParameter CommandParameter
        {
            get
            {
                CommandSupport2D support = CommandManager.GetSupport<CommandSupport2D>();

                return support.GetParameter<Dimension2DCommandParameter>();
            }
        }

        protected override void UpdateContents()
        {
            base.UpdateContents();

            UpdateTerminalBinding();
        }

        void UpdateTerminalBinding()
        {
            // Read once so all six bindings share one source object.
            Dimension2DCommandParameter param = CommandParameter;

            _cbTerminalType1.IsEnabled = true;
            _cbTerminalType2.IsEnabled = true;
            _tbTerminalValue11.IsEnabled = true;
            _tbTerminalValue12.IsEnabled = true;
            _ntbTerminalValue21.IsEnabled = true;
            _ntbTerminalValue22.IsEnabled = true;
            _terminalGroup.IsEnabled = true;

            _cbTerminalType1.SetBinding(TerminalTypeComboBox.SelectedValueProperty, new System.Windows.Data.Binding("TerminalType1") { Source = param, Mode = System.Windows.Data.BindingMode.TwoWay });
            _tbTerminalValue11.SetBinding(NotationValueTextBox.ValueProperty, new System.Windows.Data.Binding("TerminalValue1") { Source = param, Mode = System.Windows.Data.BindingMode.TwoWay });
            // The plain and nullable boxes for terminal 1 both bind TerminalValue1 two-way, so an
            // edit in either writes the same property and refreshes the other.
            _ntbTerminalValue21.SetBinding(NullableNotationValueTextBox.ValueProperty, new System.Windows.Data.Binding("TerminalValue1") { Source = param, Mode = System.Windows.Data.BindingMode.TwoWay });

            _cbTerminalType2.SetBinding(TerminalTypeComboBox.SelectedValueProperty, new System.Windows.Data.Binding("TerminalType2") { Source = param, Mode = System.Windows.Data.BindingMode.TwoWay });
            _tbTerminalValue12.SetBinding(NotationValueTextBox.ValueProperty, new System.Windows.Data.Binding("TerminalValue2") { Source = param, Mode = System.Windows.Data.BindingMode.TwoWay });
            _ntbTerminalValue22.SetBinding(NullableNotationValueTextBox.ValueProperty, new System.Windows.Data.Binding("TerminalValue2") { Source = param, Mode = System.Windows.Data.BindingMode.TwoWay });
        }
    }
}
