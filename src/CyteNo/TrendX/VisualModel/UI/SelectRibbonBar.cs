/*
 * A ribbon bar that, each time its contents update, binds its object-type combo box and lock
 * toggle button to the ObjectType and IsLocked properties of the select parameter obtained from
 * the command manager's CommandSupport.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using CyteNo.TrendX.VisualModel.Commands;
using CyteNo.TrendX.VisualModel.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;


namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// SelectRibbonBar.xaml 的交互逻辑
    /// </summary>
    public sealed partial class SelectRibbonBar : CommandRibbonBar
    {
        //
        // Constructors
        //
        public SelectRibbonBar( )
        {
            // Creates the controls declared in XAML, including the combo box and toggle button
            // that UpdateContents binds.
            this.InitializeComponent();
        }


        //
        // Properties
        //
        private SelectCommandParameter SelectCommandParameter
        {
            get
            {
                // Returns null when no command manager or no CommandSupport exists, rather than
                // throwing.
                if (this.CommandManager == null)
                    return null;

                CommandSupport support = this.CommandManager.GetSupport<CommandSupport>();
                if (support == null)
                    return null;

                return ( (CommandSupportBase)support ).GetParameter<SelectCommandParameter>();
            }
        }


        //
        // Methods
        //
        protected override void UpdateContents( )
        {
            // The base update runs before the bindings are set.
            base.UpdateContents();

            SelectCommandParameter parameter = this.SelectCommandParameter;

            Binding binding1 = new Binding("ObjectType");
            Binding binding2 = new Binding("IsLocked");
            
            // The parameter can be null here; the bindings are still set in that case.
            binding1.Source = parameter;
            binding2.Source = parameter;

            // SetBinding replaces any earlier binding, so each update points both controls at the
            // current parameter.
            this.ObjectTypeComboBox.SetBinding(ComboBox.SelectedValueProperty, binding1);
            this.ObjectIslockedToggleBuntton.SetBinding(ToggleButton.IsCheckedProperty, binding2);
        }
    }
}
