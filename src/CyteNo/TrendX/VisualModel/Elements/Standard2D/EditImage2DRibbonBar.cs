/*
 * Provides a ribbon bar with a single large button that lets the user pick an image file and
 * writes its bytes into the image elements among the current selections as one edit. A click runs
 * SelectImageFile, which returns the file's bytes only if the dialog was confirmed, the file could
 * be read and the bytes decode as a bitmap. Otherwise it returns null, and nothing else happens.
 * SetImageData then applies the bytes through Model.OperateSelections between BeginEdit and
 * EndEdit.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 画像編集用リボンバーを表します。
    /// </summary>
    public sealed class EditImage2DRibbonBar : Image2DRibbonBar
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public EditImage2DRibbonBar()
        {
            RibbonButton.IsUseLargeSize = true;
            // The label, value, unit and second value controls from the base bar are collapsed
            // because this bar uses only the button.
            LabelTextBlock.Visibility = ValueTextBox.Visibility = UnitTextBlock.Visibility = SecondValueTextBox.Visibility = Visibility.Collapsed;

            RibbonButton.Click += imageButton_Click;
        }

        /// <summary>
        /// 画像ファイルを指定します。
        /// </summary>
        /// <returns>選択された画像ファイルのデータ。キャンセルされたか開けなかった場合は null。</returns>
        private byte[] SelectImageFile()
        {
            var window = WindowUtility.GetWindowFromVisual(View.Control);
            string path;
            byte[] array;

            OpenFileDialog dialog = ImageFileDialogFactory.CreateOpenDialog();

            // ShowDialog returns a nullable bool, so only an explicit true continues; false or
            // null returns null without any message.
            if (dialog.ShowDialog(window) == true)
            {
                ImageFileDialogFactory.SetCurrentDirectory(dialog);

                path = dialog.FileName;
            }
            else
            {
                return null;
            }

            try
            {
                using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    long length = file.Length;
                    // A file longer than Int32.MaxValue bytes cannot fit in one array; the
                    // exception is caught below and reported like any other unreadable file.
                    if (length > Int32.MaxValue)
                    {
                        throw new NotSupportedException();
                    }
                    int size = (int)length;
                    array = new byte[size];
                    file.Read(array, 0, size);
                }
                using (var stream = new MemoryStream(array))
                {
                    // The decoder that is created is not kept; the call only makes bytes that do
                    // not decode as an image throw into the catch block, so they are never
                    // returned.
                    BitmapUtility.CreateDecoder(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                return array;
            }
            catch
            {
                // Any failure, whether opening, size or decoding, shows an error naming the path
                // and returns null, so the click handler stops.
                TrendXApplication.MessageBox(window,
                    "画像ファイル \"" + path + "\" を開くことができません。ファイルが破損している可能性があります。", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// 指定されたビットマップデータを現在の選択にセットします。
        /// </summary>
        private void SetImageData(byte[] bitmapBits)
        {
            // If any selection cannot be edited, no element is changed and a standard error
            // message is set on the command manager instead.
            if (!Model.HasUneditableSelections())
            {
                Model.BeginEdit(EditRes.EditImageAction);
                // On an exception the edit is discarded and the exception is rethrown, and the
                // finally block still calls EndEdit, so every BeginEdit is paired with one
                // EndEdit.
                try
                {
                    bool affectsVisual = false;
                    bool affectsSize = true;
                    bool isActionForAllClones = true;
                    // The operation is flagged as affecting size but not the visual and as
                    // applying to all clones; the lambda skips non-image elements by returning
                    // false and returns true after replacing Bits.
                    Model.OperateSelections(true, new ActionElementOperation(
                        affectsVisual, affectsSize, isActionForAllClones,
                        (element, operation, modifier) =>
                        {
                            Image2DElement imageElement = element as Image2DElement;
                            if (imageElement == null)
                            {
                                return false;
                            }
                            imageElement.Bits = bitmapBits;
                            return true;
                        }));
                    CommandManager.RefreshCommand();
                }
                catch
                {
                    Model.DiscardEdit();
                    throw;
                }
                finally
                {
                    Model.EndEdit();
                }
            }
            else
            {
                CommandManager.StandardErrorMessage = StandardCommandErrorMessage.CannotChangeDesignAttributeProperty;
            }
        }

        /// <summary>
        /// [ボタンがクリックされたとき] のイベント ハンドラです。
        /// </summary>
        private void imageButton_Click(object sender, RoutedEventArgs e)
        {
            // Null here means the dialog was cancelled or an error was already shown.
            byte[] bitmapBits = SelectImageFile();
            if (bitmapBits == null)
            {
                return;
            }
            SetImageData(bitmapBits);
        }
    }
}
