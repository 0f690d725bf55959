/*
 * Adds command support to the pen dash-style combo box. When the control loads it registers itself
 * with the UI contents and state managers. Each contents update first reloads the items from the
 * view's model, then caches the view's command manager and, only if there is one, runs the
 * overridable UpdateContents hook. State updates run the UpdateState hook under the same guard.
 * While either hook runs, IsChangingInternally is true.
 */
using System.Windows;
using CyteNo.TrendX.Controls;
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.UI {
    /// <summary>
    /// CommandPenDashStyleComboBox のコードビハインドです.
    /// </summary>
    public class CommandPenDashStyleComboBox : PenDashStyleComboBox, IStateUI {
        /// <summary>
        /// Null until IStateUI.UpdateContents stores the view's manager, so CommandSupport and
        /// Model throw until then.
        /// </summary>
        private CommandManager commandManager;
        private bool changingInternally;

        //-----------------------------------

        /// <summary>
        /// インスタンスを生成します.
        /// </summary>
        public CommandPenDashStyleComboBox() {
            this.Loaded += this_Loaded;
        }

        //-----------------------------------

        /// <summary>
        /// コマンドマネージャを取得します.
        /// </summary>
        protected CommandManager CommandManager {
            get { return this.commandManager; }
        }

        /// <summary>
        /// コマンド支援オブジェクトを取得します.
        /// </summary>
        protected CommandSupport CommandSupport {
            get { return this.CommandManager.GetSupport<CommandSupport>(); }
        }

        /// <summary>
        /// 書類モデルを取得します.
        /// </summary>
        protected Model Model {
            get { return this.CommandManager.Model; }
        }

        /// <summary>
        /// プロパティ変更の最中かどうかを取得または設定します.
        /// </summary>
        protected bool IsChangingInternally {
            // True only while a hook runs, and reset in a finally block even if the hook throws.
            get { return this.changingInternally; }
            set { this.changingInternally = value; }
        }

        //-----------------------------------

        private void this_Loaded(
            object sender, RoutedEventArgs e)
        {
            // Registration is deferred to Loaded rather than done in the constructor.
            UIContentsManager.SetUIContents(this, ViewControl.UIContents);
            UIStateManager.SetUIState(this, ViewControl.UIState);
        }

        /// <summary>
        /// Overridable hook, run by IStateUI.UpdateContents only when a command manager is present.
        /// </summary>
        protected virtual void UpdateContents() {
        }

        protected virtual void UpdateState() {
        }

        //-----------------------------------

        void IStateUI.UpdateContents(ViewControl viewControl) {
            // The items are reloaded from the model before the manager is cached, so the list
            // stays current even when the manager is null.
            this.UpdateContents(viewControl.Model);

            this.commandManager = viewControl.CommandManager;

            if(this.CommandManager == null)
                return;

            this.IsChangingInternally = true;
            try {
                this.UpdateContents();
            }
            finally {
                this.IsChangingInternally = false;
            }
        }

        /// <summary>
        /// Skips the hook when no manager has been cached yet, and returns true in every case.
        /// </summary>
        bool IStateUI.UpdateState(ViewControl viewControl) {
            if(this.CommandManager == null)
                return true;

            this.IsChangingInternally = true;
            try {
                this.UpdateState();
            }
            finally {
                this.IsChangingInternally = false;
            }

            return true;
        }
    }
}
