/*
 * Prepares the bar's layer combo box once the container has applied style and orientation: two
 * option flags are switched on, and a fixed width is set only for vertical layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;


namespace CyteNo.TrendX.VisualModel.UI
{
    #region 式エディタ リボン バー

    /// <summary>式エディタで使用するリボン バーを表します。</summary>
    public sealed partial class EditLayerRibbonBar : LayerRibbonBar
    {
        #region 初期化

        /// <summary>既定値で初期化します。</summary>
        public EditLayerRibbonBar() { InitializeComponent(); }

        #endregion

        #region オーバーライド

        /// <summary>
        /// <see cref="RibbonBar.IsInitialized"/> 属性の値が false から true になる直前の状態で呼び出されます。
        /// この時、属性 Style {x:Static TrendX_G_Views_Ribbons:RibbonBarStyle.EditLayer}、
        /// 属性 Orientation {Binding Ribbon.Orientation} でコンテナに設定されている事が保証される為、
        /// 各コンポーネントの初期化を行います。
        /// </summary>
        protected internal override void OnCreated()
        {
            // The base setup runs first, so this override only adds to it.
            base.OnCreated();

            // Both flags are set for every orientation; only the width below depends on layout.
            this.edtLayerComboBox.UsesRegularPenIsEnabled = true;
            this.edtLayerComboBox.StyleSettingIsEnabled = true;

            switch (this.Orientation)
            {
                // Vertical is the only handled case, so any other orientation leaves the combo box
                // width unchanged.
                case Orientation.Vertical: this.edtLayerComboBox.Width = 200D; break;
            }
        }

        #endregion
    }

    #endregion
}
