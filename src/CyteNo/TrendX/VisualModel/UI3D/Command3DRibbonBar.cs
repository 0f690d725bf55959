/*
 * Ribbon bar base for the 3D user interface that gives subclasses the 3D command support looked up
 * from the base command manager.
 */
using  CyteNo.TrendX.VisualModel.Base3D ;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI3D
{
    /// <summary>
    /// ３次元ユーザーインタフェース用リボンバーの基底クラスです。
    /// </summary>
    public class Command3DRibbonBar : CommandRibbonBar
    {
        #region プロパティ

        /// <summary>
        /// ３次元コマンドに対応する機能を公開します。
        /// </summary>
        protected CommandSupport3D CommandSupport3D
        {
            // Looked up again on every access rather than cached.
            get { return base.CommandManager.GetSupport<CommandSupport3D>(); }
        }
        #endregion
    }
}
