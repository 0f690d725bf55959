/*
 * Abstract ribbon bar for font operations. The constructor loads the XAML layout and gives the
 * size box the notation situation supplied by the subclass. Each contents update attaches the
 * model's notation manager to this bar and reloads the pen color list from the model.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// フォント関係の操作を実行するリボンバーです。
    /// </summary>
    public abstract partial class FontRibbonBar : Command2DRibbonBar
    {
        #region コンストラクタ

        /// <summary>
        /// フォント関係の操作を実行するリボンバーの新しいインスタンスを作成します。
        /// </summary>
        protected FontRibbonBar(Data.NotationManager.NotationSituation situation)
        {
            InitializeComponent();
            // InitializeComponent has to run first, because sizeTextBox is created by the XAML.
            this.sizeTextBox.NotationSituation = situation;
        }

        #endregion

        #region オーバーライド　リボンバー部品

        private void RefreshPenColor()
        {
            this.colorComboBox.UpdateContents(this.Model);
        }

        protected override void UpdateContents()
        {
            NotationUIService.SetNotationManager(this, this.Model.NotationManager);
            this.RefreshPenColor();
        }

        #endregion
    }
}
