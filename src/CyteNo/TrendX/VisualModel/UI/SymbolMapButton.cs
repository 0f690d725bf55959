/*
 * Button that opens a modal symbol map dialog over its model, owned by the window that contains
 * its view control. It refreshes the model's commands only when the dialog returns true.
 */
namespace CyteNo.TrendX.VisualModel.UI {
    using CyteNo.TrendX.Framework;
    using CyteNo.TrendX.VisualModel;
    using System.Windows;
    
    
    public sealed class SymbolMapButton : ReferenceMapButton {
        
        public SymbolMapButton() : 
                base("記号", "Symbol") {
            // Hooked in the constructor, so every instance opens the dialog when clicked.
            this.Click += this.this_Click;
        }
        
        private void this_Click(object sender, RoutedEventArgs e) {
            SymbolMapDialog symbolMapDialog = new SymbolMapDialog(this.Model, false);
            symbolMapDialog.Owner = WindowUtility.GetWindowFromVisual(this.ViewControl);
            bool? result = symbolMapDialog.ShowDialog();
            // A false or null result skips RefreshCommand.
            if ((result.HasValue && result.GetValueOrDefault())) {
                this.Model.RefreshCommand();
            }
        }
    }
}
