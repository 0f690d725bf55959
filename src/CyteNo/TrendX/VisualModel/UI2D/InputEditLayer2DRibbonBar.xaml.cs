/*
 * Rebuilds the ribbon bar's two combo boxes on each state update, using the input variants when
 * there is no model or no selection and the edit variants otherwise. The current mode is read from
 * the runtime type of the first item, so the items are replaced only when that type differs from
 * the one now needed. New boxes are created by reflection, configured, and added with the layer
 * box first and the figure box second.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// 入力編集レイヤリボンバーです。
    /// </summary>
    public sealed partial class InputEditLayer2DRibbonBar : Layer2DRibbonBar
    {
        /// <summary>
        /// <see cref="InputEditLayer2DRibbonBar"/>を初期化します。
        /// </summary>
        public InputEditLayer2DRibbonBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コントロールの状態を更新とします。
        /// </summary>
        protected override void UpdateState()
        {
            base.UpdateState();

            // 入力レイヤのときは入力繰り返し類を除いたコンボボックスに。
            object oldValue;
            // Only index 0 is inspected because it holds the layer box. An empty list gives a null
            // type, which never matches, so a rebuild follows.
            if (0 != this.Items.Count)
                oldValue = this.Items[0];
            else
                oldValue = null;

            Type oldValueType;
            if (oldValue != null)
                oldValueType = oldValue.GetType();
            else
                oldValueType = null;

            Type newValueType;
            Type figureType;
            bool getFromElementButtonIsVisible;
            if (base.Model == null
                || !base.Model.HasSelections(false))
            {
                newValueType = typeof(InputLayerComboBox);
                figureType = typeof(InputFigureComboBox);
                getFromElementButtonIsVisible = true;
            }
            else
            {
                // 編集レイヤのときは繰り返し類も含めたコンボボックスに。
                newValueType = typeof(EditLayerComboBox);
                figureType = typeof(EditFigureComboBox);
                getFromElementButtonIsVisible = false;
            }

            // コンボボックス切替の必要ないかのチェック。
            if (oldValueType == newValueType)
                return;

            // コンボボックスの切替。
            this.Items.Clear();

            // Each chosen type must have a public parameterless constructor, and its instance must
            // be castable to LayerComboBox or FigureComboBox.
            var lct = newValueType.GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null);
            var fct = figureType.GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null);
            var layerComboBox = (LayerComboBox)lct.Invoke(null);
            var figureComboBox = (FigureComboBox)fct.Invoke(null);

            // 入力作業時に中心線の描画は出力レイヤに表示されていない限り行われない。
            // 入力操作では必ずアクティブな作業レイヤに描画が行われ、
            // 作業中は対象形状のステータスが作業中なので、通常の線または中心線で表示が行われる。
            layerComboBox.UsesRegularPenIsEnabled = true;

            layerComboBox.StyleSettingIsEnabled = figureComboBox.StyleSettingIsEnabled = true;

            // True only in input mode, so the get-from-element button appears only there.
            layerComboBox.GetFromElementButtonIsVisible = figureComboBox.GetFromElementButtonIsVisible = getFromElementButtonIsVisible;

            // Width is applied only at rebuild time, so a later orientation change alone does not
            // resize the boxes.
            if (this.Orientation == Orientation.Vertical)
            {
                layerComboBox.Width = 200;
                figureComboBox.Width = 200;
            }
            // The layer box must stay first, because the mode check reads Items[0].
            this.Items.Add(layerComboBox);
            this.Items.Add(figureComboBox);
        }
    }
}
