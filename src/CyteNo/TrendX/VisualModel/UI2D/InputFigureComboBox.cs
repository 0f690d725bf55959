/*
 * Figure selector combo box for 2D insert commands. It binds its selected value and an
 * "independent" flag to the command's insert parameter. The independent toggle is enabled only
 * when the running command supports both figure-dependent and figure-independent input and a
 * figure key is set. UpdateContents rebuilds the bindings and button availability, while
 * UpdateState only refreshes the toggle's enabled state. Changing the figure, or toggling
 * independence, restarts the running command through the command manager. The get-from-element
 * button runs a command from the manager's factory when one exists.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Data.NotationManager;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    public sealed class InputFigureComboBox : CommandFigureComboBox
    {
        #region コンストラクタ

        public InputFigureComboBox()
        {
            this.Loaded += new RoutedEventHandler(this_Loaded);
            this.SelectionChanged += new SelectionChangedEventHandler(this_SelectionChanged);
            this.IsIndependentButtonClick += new RoutedEventHandler(
                this_IsIndependentButtonClick);
            this.GetFromElementButtonClick += new RoutedEventHandler(
                this_GetFromElementButtonClick);
        }

        #endregion コンストラクタ

        #region メソッド

        /// <summary>
        /// Derives enablement from the current Command2D. With no command the independent toggle is
        /// disabled. With dependent support true and independent support false it is also disabled,
        /// so it is enabled only when both are true. The figure selector is always reported as
        /// enabled.
        /// </summary>
        private void UpdateSubInformation(out bool figureIsEnabled, out bool isIndependentIsEnabled)
        {
            Command2D command = this.Command2D;
            if (command != null)
            {
                bool isIndependentSupported = false;
                if (command.ActuallySupportsFigureDependent)
                {
                    isIndependentSupported = command.ActuallySupportsFigureIndependent;
                }
                isIndependentIsEnabled = isIndependentSupported;
            }
            else
            {
                isIndependentIsEnabled = false;
            }
            figureIsEnabled = true;
        }

        /// <summary>
        /// Runs after the base refresh. The selected value is bound to the parameter property named
        /// by PropName06. The independent flag is bound to PropName04 only when allowed. The
        /// from-element button is offered only when a factory is registered.
        /// </summary>
        protected override void UpdateContents()
        {
            base.UpdateContents();
            Insert2DCommandParameter parameter = this.CommandSupport2D.InsertParameter;
            bool figureIsEnabled, isIndependentIsEnabled;
            this.UpdateSubInformation(out figureIsEnabled, out isIndependentIsEnabled);
            FigureIsEnabled = figureIsEnabled;
            if (figureIsEnabled)
            {
                SetSelectedValueBinding(parameter, NotationExpressions.Command2DExpressions.PropName06);
            }
            if (isIndependentIsEnabled)
            {
                SetIsIndependentBinding(parameter, NotationExpressions.Command2DExpressions.PropName04);
            }
            GetFromElementButtonIsAvailable = (CommandManager.GetFigureFromElementCommandFactory != null);
        }

        /// <summary>
        /// Unlike UpdateContents, this recomputes only IsIndependentIsEnabled and adds one rule.
        /// When the parameter has no figure key, the toggle is disabled even if the command
        /// supports independent input.
        /// </summary>
        protected override void UpdateState()
        {
            base.UpdateState();
            Insert2DCommandParameter parameter = this.CommandSupport2D.InsertParameter;
            bool figureIsEnabled, isIndependentIsEnabled;
            this.UpdateSubInformation(out figureIsEnabled, out isIndependentIsEnabled);
            {
                uint? @value = parameter.FigureKey;
                if (@value == null)
                {
                    isIndependentIsEnabled = false;
                }
            }
            IsIndependentIsEnabled = isIndependentIsEnabled;
        }

        #endregion メソッド

        #region イベント捕捉メソッド

        /// <summary>
        /// Each of the three tooltips shares the PropName01 title and loads its image from a
        /// resource named by that title plus the tooltip's own content key.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            this.IsIndependentButtonIsVisible = true;
            {
                string name = NotationExpressions.InputFigureComboBoxExpressions.PropName01;
                System.Type type = this.GetType();
                this.FigureToolTip = new SuperToolTip()
                {
                    Title = name,
                    Image = ResourceAccessHelper.GetResourceImageSource(type,
                        name + NotationExpressions.InputFigureComboBoxExpressions.PropName02),
                    Content =
                        NotationExpressions.InputFigureComboBoxExpressions.PropName02
                };
                this.IsIndependentToolTip = new SuperToolTip()
                {
                    Title = name,
                    Image = ResourceAccessHelper.GetResourceImageSource(type,
                        name + NotationExpressions.InputFigureComboBoxExpressions.PropName07),
                    Content =
                        NotationExpressions.InputFigureComboBoxExpressions.PropName07
                };
                this.GetFromElementToolTip = new SuperToolTip()
                {
                    Title = name,
                    Image = ResourceAccessHelper.GetResourceImageSource(type,
                        name + NotationExpressions.InputFigureComboBoxExpressions.PropName08),
                    Content =
                        NotationExpressions.InputFigureComboBoxExpressions.PropName08
                };
            }
        }

        private void this_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes made while keyboard focus is outside the control, such as selection updates
            // coming from bindings, are ignored.
            if (!IsKeyboardFocusWithin) return;

            Command2D command = this.Command2D;
            // すでに描写のコマンドが動作中
            if (command != null)
            {
                // Commands without figure-dependent support are left running. A dependent command
                // is left alone only when it also supports independent input and the parameter is
                // in independent mode. In every other dependent case it is cancelled on resume and
                // restarted.
                if (command.ActuallySupportsFigureDependent)
                {
                    if (command.ActuallySupportsFigureIndependent)
                    {
                        var parameter = this.CommandSupport2D.InsertParameter;
                        if (parameter.FigureIndependent)
                        {
                            return;
                        }
                    }
                    // 形状指定の変更に2D描写コマンドが対応できないので
                    // 動作を中断する。
                    this.CommandManager.SetCancelsOnResume();
                    this.CommandManager.InvokeMessage(CommandMessage.Restart);
                }
            }
        }

        private void this_IsIndependentButtonClick(
            object sender, RoutedEventArgs e)
        {
            // Always restarts with cancel-on-resume, whatever the command supports.
            // Cancel-on-resume is set before the restart message is sent.
            this.CommandManager.SetCancelsOnResume();
            this.CommandManager.InvokeMessage(CommandMessage.Restart);
        }

        private void this_GetFromElementButtonClick(
            object sender, RoutedEventArgs e)
        {
            var factory = this.CommandManager.GetFigureFromElementCommandFactory;
            if (factory != null)
            {
                // Executes with no argument against the hosting view's control. If no factory is
                // registered, the click does nothing.
                factory.Execute(null, this.View.Control, CommandBehavior.Default);
            }
        }

        #endregion イベント捕捉メソッド
    }
}
