/*
 * Sets up an edit-layer ribbon bar once it has been created. After the base creation step, it
 * turns on the layer pen's regular-pen and style options and the figure pen's style option, and
 * widens the layer pen for vertical bars.
 */
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// 2D用編集レイヤーツールバー
    /// </summary>
    public sealed partial class EditLayer2DRibbonBar : Layer2DRibbonBar
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EditLayer2DRibbonBar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 作成時に呼び出されます。
        /// </summary>
        protected internal override void OnCreated()
        {
            // The base creation step runs first, so the pen settings below are applied on top of
            // it.
            base.OnCreated();
            
            this.LayerPen.UsesRegularPenIsEnabled = true;
            this.LayerPen.StyleSettingIsEnabled = true;
            this.FigurePen.StyleSettingIsEnabled = true;

            // Only Vertical sets a width of 200; any other orientation keeps the layer pen's
            // current width.
            switch (this.Orientation)
            {
                case Orientation.Vertical:
                    this.LayerPen.Width = 200;
                    break;
                default:
                    break;
            }
        }
    }
}
