/*
 * Finishes setup of the layer combo box for figure input once style and orientation are in place:
 * it enables the same two options on the combo box and gives it a fixed width only when the bar is
 * laid out vertically.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;


namespace CyteNo.TrendX.VisualModel.UI
{
    #region 図形入力 リボン バー

    /// <summary>図形入力で使用するリボン バーを表します。</summary>
    public sealed partial class InputLayerRibbonBar : LayerRibbonBar
    {
        #region 初期化

        /// <summary>既定値で初期化します。</summary>
        public InputLayerRibbonBar() { InitializeComponent(); }

        #endregion

        #region オーバーライド

        /// <summary>
        /// <see cref="RibbonBar.IsInitialized"/> 属性の値が false から true になる直前の状態で呼び出されます。
        /// この時、属性 Style {x:Static TrendX_G_Views_Ribbons:RibbonBarStyle.InputLayer}、
        /// 属性 Orientation {Binding Orientation, RelativeSource={RelativeSource AncestorType=TrendX_G_Components_Presenters_Ribbons:RibbonsPresenterBase}}
        /// でコンテナに設定されている事が保証される為、
        /// 各コンポーネントの初期化を行います。
        /// </summary>
        protected internal override void OnCreated()
        {
            // Base initialization runs before the combo box is adjusted.
            base.OnCreated();

            this.inpLayerComboBox.UsesRegularPenIsEnabled = true;
            // These flags do not depend on orientation and are set on each call.
            this.inpLayerComboBox.StyleSettingIsEnabled = true;

            switch (this.Orientation)
            {
                // In vertical layout the width is pinned at 200; for any other orientation the
                // existing width stays in effect.
                case Orientation.Vertical: this.inpLayerComboBox.Width = 200D; break;
            }
        }

        #endregion
    }

    #endregion
}
