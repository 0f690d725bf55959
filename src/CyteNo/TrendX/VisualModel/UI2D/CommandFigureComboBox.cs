/*
 * Base figure combo box that connects itself to a view's command system. Once loaded, it registers
 * with the UI contents and state managers. The two IStateUI callbacks then store the view and run
 * the overridable UpdateContents and UpdateState hooks. Each hook runs with IsChangingInternally
 * set, and a finally block clears the flag even if the hook throws.
 */
using CyteNo.TrendX.Controls;
namespace CyteNo.TrendX.VisualModel.UI2D {
    public class CommandFigureComboBox : FigureComboBox, IStateUI {
        private View m_view;
        private bool m_isChangingInternally;
        public CommandFigureComboBox() {
            this.Loaded+=new System.Windows.RoutedEventHandler(this_Loaded);
        }
        protected View View {
            get {
                return this.m_view;
            }
        }
        protected CommandManager CommandManager {
            get {
                return this.View.CommandManager;
            }
        }
        protected CommandSupport CommandSupport {
            get {
                return this.CommandManager.GetSupport<CommandSupport>();
            }
        }
        protected CyteNo.TrendX.VisualModel.Base2D.CommandSupport2D CommandSupport2D {
            get {
                return this.CommandManager.GetSupport<
                    CyteNo.TrendX.VisualModel.Base2D.CommandSupport2D>();
            }
        }
        protected CyteNo.TrendX.VisualModel.Base2D.
            Command2D Command2D {
            get {
                return this.CommandManager.ActiveCommand as
                    CyteNo.TrendX.VisualModel.Base2D.Command2D;
            }
        }
        /// <summary>
        /// True only while a hook runs from an IStateUI callback. Derived classes check it so that
        /// selection changes made by their own hooks are not treated as user input.
        /// </summary>
        protected bool IsChangingInternally {
            get {
                return this.m_isChangingInternally;
            }
            set {
                this.m_isChangingInternally = value;
            }
        }
        /// <summary>
        /// Called on Loaded, so the registration takes place only once the control is in the visual
        /// tree.
        /// </summary>
        private void this_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            UIContentsManager.SetUIContents(this, ViewControl.UIContents);
            UIStateManager.SetUIState(this, ViewControl.UIState);
        }
        protected virtual void UpdateContents() {
            return;
        }
        protected virtual void UpdateState() {
            return;
        }
        /// <summary>
        /// Passes the view's section to the base overload before storing the view. It runs the hook
        /// only when that view has a command manager.
        /// </summary>
        void IStateUI.UpdateContents(ViewControl viewControl) {
            this.UpdateContents(viewControl.View.Section);
            this.m_view = viewControl.View;
            if (this.CommandManager != null) {
                this.IsChangingInternally = true;
                try {
                    this.UpdateContents();
                } finally {
                    this.IsChangingInternally = false;
                }
            }
        }
        /// <summary>
        /// Reaches CommandManager through View, so it depends on IStateUI.UpdateContents having
        /// stored the view first. The result is true whether or not the hook ran.
        /// </summary>
        bool IStateUI.UpdateState(ViewControl viewControl) {
            if (this.CommandManager == null) {
                return true;
            }
            this.IsChangingInternally = true;
            try {
                this.UpdateState();
            } finally {
                this.IsChangingInternally = false;
            }
            return true;
        }
    }
}
