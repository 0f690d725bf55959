/*
 * Provides a ribbon bar for input images that edits the shared parameter object returned by
 * CommandSupport2D.ImageParameter. The first value box holds the scale and the second holds the
 * angle. UpdateState copies the parameter into the boxes, and each box's ValueChanged handler
 * writes the user's value back. The button does not open a dialog itself; it sends
 * SelectImageCommandMessage through the command manager.
 */
using System.Windows;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 入力画像のプロパティを編集するリボンバーを表します。
    /// </summary>
    public sealed class InputImage2DRibbonBar : Image2DRibbonBar
    {
        /// <summary>
        /// 画像の選択を行う要求メッセージです。
        /// </summary>
        public static readonly CommandMessage SelectImageCommandMessage = CommandMessage.IsDefaultFlag;

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public InputImage2DRibbonBar()
        {
            RibbonButton.Click += imageButton_Click;
            ValueTextBox.ValueChanged += scaleTextBox_ValueChanged;
            SecondValueTextBox.ValueChanged += angleTextBox_ValueChanged;
        }

        /// <summary>
        /// 派生クラスで、状態を更新します。
        /// </summary>
        protected override void UpdateState()
        {
            base.UpdateState();
            Image2DCommandParameter value = CommandSupport2D.ImageParameter;
            // Both value boxes are enabled on every state update.
            ValueTextBox.IsEnabled = SecondValueTextBox.IsEnabled = true;

            // A box that has keyboard focus is not refreshed, so an update does not overwrite a
            // value the user is still typing.
            if (!ValueTextBox.IsKeyboardFocusWithin)
            {
                ValueTextBox.Value = value.Scale;
            }

            if (!SecondValueTextBox.IsKeyboardFocusWithin)
            {
                SecondValueTextBox.Value = value.Angle;
            }
        }

        /// <summary>
        /// [ボタンがクリックされたとき] のイベント ハンドラです。
        /// </summary>
        private void imageButton_Click(object sender, RoutedEventArgs e)
        {
            CommandManager.InvokeMessage(SelectImageCommandMessage);
        }

        /// <summary>
        /// [拡大率が変更されたとき] のイベント ハンドラです。
        /// </summary>
        private void scaleTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {
            // Changes flagged as internal are ignored, so values set by code are not written back
            // into the parameter.
            if (IsChangingInternally)
            {
                return;
            }
            Image2DCommandParameter value = CommandSupport2D.ImageParameter;
            // A cleared box gives null, which resets the scale to 1; for example, an empty box
            // sets Scale to 1, and 2.5 sets it to 2.5.
            value.Scale = ValueTextBox.Value ?? 1;
        }

        /// <summary>
        /// [角度が変更されたとき] のイベント ハンドラです。
        /// </summary>
        private void angleTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {
            if (IsChangingInternally)
            {
                return;
            }
            Image2DCommandParameter value = CommandSupport2D.ImageParameter;
            // A cleared box resets the angle to 0 rather than leaving the previous angle.
            value.Angle = SecondValueTextBox.Value ?? 0;
        }
    }
}
