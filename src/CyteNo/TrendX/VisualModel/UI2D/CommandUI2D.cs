using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// コマンドのユーザインタフェース機能を提供します。
    /// </summary>
    /// <remarks>
    /// <para>このクラスは<see cref="CommandManager"/>の他にも<see cref="CommandSupport2D"/>が必要であるため、
    /// <see cref="CommandUI.Setup"/>でいずれかの<see cref="CommandManager"/>と<see cref="CommandSupport2D"/>を設定してください。
    /// <see cref="CommandUI.CommandManager"/>と<see cref="CommandSupport2D"/>は必ず対になるインスタンスを設定してください。
    /// </para>
    /// </remarks>
    public abstract class CommandUI2D : CommandUI
    {
        #region コマンドサポート

        /// <summary>
        /// コマンドサポートを取得します。
        /// </summary>
        protected CommandSupport2D CommandSupport2D
        {
            get { return this.CommandManager.GetSupport<CommandSupport2D>(); }
        }

        #endregion
    }
}
