/*
 * Ribbon bar for placing new symbols. It edits no existing elements; instead it reads and writes
 * the shared CommandSupport2D.SymbolParameter. UpdateState copies that parameter into the
 * controls, and each control handler writes its value straight back. The symbol button only sends
 * a command message through the CommandManager.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>記号(2D規格エレメント入力用)リボンバー。</summary>
    public sealed class InputSymbol2DRibbonBar : Symbol2DRibbonBar {
        #region Public Event

        /// <summary>記号を選択するコマンドのメッセージ。</summary>
        public static readonly CommandMessage SelectSymbolCommandMessage;

        static InputSymbol2DRibbonBar() {
            // The symbol-selection request uses the generic User0 message slot.
            SelectSymbolCommandMessage = CommandMessage.User0;
        }

        #endregion

        #region constructer

        /// <summary>コンストラクタ。</summary>
        public InputSymbol2DRibbonBar() {
            this.ActionButton.Click += this.symbolButton_Click;
            this.ToggleSwitch.Click += this.penColorIsEnabledButton_Click;
            // Unlike the edit ribbon, these boxes react to every ValueChanged, so the parameter
            // follows each value change rather than waiting for input to complete.
            this.PrimaryValueBox.ValueChanged += this.scaleTextBox_ValueChanged;
            this.SecondaryValueBox.ValueChanged += this.angleTextBox_ValueChanged;
        }

        #endregion

        #region UpdateState
        /// <summary>状態を更新する。</summary>
        protected override void UpdateState() {
            base.UpdateState();
            var symbolParameter = this.CommandSupport2D.SymbolParameter;
            if (this.ToggleSwitch.IsKeyboardFocusWithin == false) this.ToggleSwitch.IsChecked = symbolParameter.PenColorIsEnabled;
            if (this.PrimaryValueBox.IsKeyboardFocusWithin == false) this.PrimaryValueBox.Value = symbolParameter.Scale;
            if (this.SecondaryValueBox.IsKeyboardFocusWithin == false) this.SecondaryValueBox.Value = symbolParameter.Angle;
        }
        #endregion

        #region イベントハンドラ
        private void symbolButton_Click(object sender, RoutedEventArgs e) {
            // Opens no dialog here; it only invokes SelectSymbolCommandMessage through the
            // CommandManager.
            this.CommandManager.InvokeMessage(SelectSymbolCommandMessage);

        }

        private void penColorIsEnabledButton_Click(object sender, RoutedEventArgs e) {
            Symbol2DCommandParameter parameter;
            if (this.IsChangingInternally) return;
            parameter = this.CommandSupport2D.SymbolParameter;
            // Comparing with true maps an indeterminate (null) toggle to false.
            parameter.PenColorIsEnabled = this.ToggleSwitch.IsChecked == true;
        }

        private void scaleTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e) {
            Symbol2DCommandParameter parameter;
            if (this.IsChangingInternally) return;
            parameter = this.CommandSupport2D.SymbolParameter;
            // An empty scale box falls back to 1, for example clearing the box stores 1.0 rather
            // than leaving the old scale.
            parameter.Scale = this.PrimaryValueBox.Value ?? 1;
        }

        private void angleTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e) {
            Symbol2DCommandParameter parameter;
            if (this.IsChangingInternally) return;
            parameter = this.CommandSupport2D.SymbolParameter;
            // An empty angle box falls back to 0.
            parameter.Angle = this.SecondaryValueBox.Value ?? 0;
        }
        #endregion
    }
}
