/*
 * Ribbon bar base that gives derived ribbon bars the 2D command support held by their command
 * manager, so they can reach 2D drawing operations.
 */
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// 2次元図形作成機能の拡張機能を提供するリボンバー部品です。
    /// </summary>
    /// <remarks>
    /// <para>このクラスを使用するには<see cref="CommandManager"/>から<see cref="CommandSupport2D"/>が取り出せる必要があります。
    /// </para>
    /// </remarks>
    public class Command2DRibbonBar : UI.CommandRibbonBar
    {
        #region コマンドサポート

        /// <summary>
        /// コマンドサポートを取得します。
        /// </summary>
        protected CommandSupport2D CommandSupport2D
        {
            // Looked up on every access rather than cached, so it always follows the current
            // command manager.
            get { return this.CommandManager.GetSupport<CommandSupport2D>(); }
        }

        #endregion
    }
}
