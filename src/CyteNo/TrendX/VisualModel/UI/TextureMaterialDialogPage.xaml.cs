/*
 * Edits a texture material from a dialog page. Update copies the material's values into the
 * controls, and where the operation content reports a property as not singular it blanks the
 * control or disables it. The click and value-changed handlers then write each user change
 * straight into the material and refresh the preview. CreateSetElementOperationContent reads the
 * controls back into a SetTextureMaterialElementOperationContent. The isUpdating flag stops
 * handlers from reacting to Update's own writes, and the set flags for size units, size base and
 * origin units decide when the size and origin inputs are enabled.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Collections.Extended;

using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Controls;

using CyteNo.TrendX.VisualModel.Elements.Materials;
using Image = CyteNo.TrendX.VisualModel.Elements.Materials.Image;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// テクスチャマテリアルの設定を取得するダイヤログページクラス
    /// </summary>
    public sealed partial class TextureMaterialDialogPage : MaterialDialogPage
    {
        // フィールド /////////
        TextureMaterial material;
        /// <summary>
        /// Image key reported by CreateSetElementOperationContent. It stays null after the image
        /// dialog returns no selection, while material.ImageKey then holds uint.MaxValue.
        /// </summary>
        uint? imageKey;
        /// <summary>
        /// True when the origin units hold a single value, either from Update or after any origin
        /// unit click. While it is false, originUnits_Click never returns early.
        /// </summary>
        bool originUnitsAreSet;
        /// <summary>
        /// True when the size units hold a single value. Together with sizeBaseIsSet it decides
        /// whether the size boxes are enabled.
        /// </summary>
        bool sizeUnitsAreSet;
        /// <summary>
        /// Passed unchanged into the built content. Update sets it from its argument, and both feel
        /// handlers force it to true.
        /// </summary>
        bool updatesAll;
        /// <summary>
        /// True when the size base holds a single value. While it is false, sizeUnits_Click stores
        /// the unit but leaves the size boxes disabled.
        /// </summary>
        bool sizeBaseIsSet;
        /// <summary>
        /// True only while Update runs. The text and value-changed handlers return at once while it
        /// is set, so Update's own writes to the boxes never flow back into the material or trigger
        /// a preview.
        /// </summary>
        bool isUpdating = false;

        public TextureMaterialDialogPage()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 寸法入力テキストボックスのノーテーションの状態を決定する
        /// </summary>
        private void DetermineSizeTextBoxNotationSituation()
        {
            // The array only serves the chained assignment below, which gives all five inputs one
            // notation situation.
            NotationValueTextBoxBase[] notationValueTextBox = new NotationValueTextBoxBase[] {
                this.sizeXTextBox,
                this.sizeYTextBox,
                this.directionTextBox,
                this.originXTextBox,
                this.originYTextBox };

            // World scale selects the Normal notation and sheet scale selects Sheet. The angle and
            // origin inputs follow the same choice as the size inputs.
            NotationSituation normalOrSheet = (this.material.IsWorldScale == true) ?
                NotationSituations.Normal : NotationSituations.Sheet;

            NotationSituation situation = normalOrSheet;

            notationValueTextBox[0].NotationSituation
                = notationValueTextBox[1].NotationSituation
                = notationValueTextBox[2].NotationSituation
                = notationValueTextBox[3].NotationSituation
                = notationValueTextBox[4].NotationSituation = situation;
        }

        /// <summary>
        /// 画像名テキストボックスの表示内容を更新する
        /// </summary>
        private void UpdatesImageButtonContent()
        {
            BitmapSource source = null;
            Image image;

            string content = null;

            // 画像カタログからテクスチャのImageKeyに対応する画像情報を取得
            this.Model.ImageMap.TryGetValue(this.material.ImageKey, out image);

            // 取得できたら
            if(image != null)
            {
                // 表示する文字列を作成
                content = image.Name;

                // 画像のソースを取得
                source = image.Source;
            }

            // 画像の大きさを文字列に追加
            if (source != null)
                content += string.Format("  {0}×{1}",
                    source.Width, source.Height);

            // 画像名テキストボックスに表示
            this.imageNameTextBox.Text = content;
        }

        /// <summary>
        /// 寸法入力テキストボックスの名称の表示内容を更新する
        /// </summary>
        private void UpdatesSizeTextBoxNames()
        {
            // World units make both boxes lengths, and any other unit makes both scales. The side
            // that is not the base is then forced to a ratio. For example, World units with a
            // Width base give X Length and Y Scale, a Height base gives X Scale and Y Length, and
            // any other base keeps both as Length.
            MaterialUnits unit = this.material.SizeUnits;
            TextureMaterialSizeBase sizeBase = this.material.SizeBase;

            // 単位に応じた名称を設定
            NotationPurpose sizeXTextBoxPurpose
                = (unit == MaterialUnits.World) ?
                NotationPurpose.Length
                : NotationPurpose.Scale;

            NotationPurpose sizeYTextBoxPurpose = sizeXTextBoxPurpose;

            // 基底でない側は比率で入力する
            if (sizeBase == TextureMaterialSizeBase.Width)
                sizeYTextBoxPurpose = NotationPurpose.Scale;
            else if (sizeBase == TextureMaterialSizeBase.Height)
                sizeXTextBoxPurpose = NotationPurpose.Scale;

            this.sizeXTextBox.NotationPurpose = sizeXTextBoxPurpose;
            this.sizeYTextBox.NotationPurpose = sizeYTextBoxPurpose;
        }

        /// <summary>
        /// 原点入力テキストボックスの名称の表示内容を更新する
        /// </summary>
        private void UpdatesOriginTextBoxNames()
        {
            // 原点入力の名称を設定
            NotationPurpose extentLengthNotationPurpose
                = (this.material.OriginUnits == MaterialUnits.World) ?
                NotationPurpose.Length : NotationPurpose.Scale;

            // Both origin boxes always share one purpose, chosen only from the origin units.
            this.originYTextBox.NotationPurpose
                = this.originXTextBox.NotationPurpose
                = extentLengthNotationPurpose;
        }

        protected internal sealed override Type MaterialType
        {
            // Lets the dialog pick this page for TextureMaterial instances.
            get { return typeof(TextureMaterial); }
        }

        protected internal sealed override Material Material
        {
            get { return this.material; }
            // The cast throws InvalidCastException for any other material type, while a null value
            // passes through and is stored.
            set { this.material = (TextureMaterial)value; }
        }

        protected internal sealed override void Update(
            GetMaterialElementOperation operation, bool updatesAll)
        {
            // Must be set before any text box is written below, and it is cleared only as the last
            // step.
            this.isUpdating = true;
            // Captured before the content's feel is written into the material further down.
            // Re-checking the feel box later therefore restores the feel the material had when
            // Update began.
            this.InitialMaterialFeel = this.material.Feel;

            // Only the Light and Computer UI types change the panels; any other type leaves both
            // panels as they were.
            if (this.UIType == MaterialUIType.Light)
            {
                this.lightTypePanel.Visibility = Visibility.Visible;
                this.computerTypePanel.Visibility = Visibility.Collapsed;
            }
            else if (this.UIType == MaterialUIType.Computer)
            {
                this.lightTypePanel.Visibility = Visibility.Collapsed;
                this.computerTypePanel.Visibility = Visibility.Visible;
            }

            // 入力テキストボックスの表記の状態を決定
            this.DetermineSizeTextBoxNotationSituation();

            // content is null when there is no operation or its content is not texture-specific. A
            // null content means every value is taken from the material.
            GetTextureMaterialElementOperationContent content = (operation != null) ?
                operation.Content as GetTextureMaterialElementOperationContent : null;

            // スケールか
            if (content == null || content.IsWorldScale.IsSingular)
            {
                // When IsWorldScale is not singular, neither scale button is touched here.
                if (this.material.IsWorldScale)
                    this.scaleRadioButton.IsChecked = true;
                else
                    this.sheetRadioButton.IsChecked = true;
            }

            // 画像
            if (content == null || content.ImageKey.IsSingular)
                this.imageKey = this.material.ImageKey;

            // 透明度
            if (content == null || content.Alpha.IsSingular)
                this.lengthAlphaTextBox.Length = this.material.Alpha;
            else
                this.lengthAlphaTextBox.Length = null;

            // 寸法の単位
            if (content == null || content.SizeUnits.IsSingular)
            {
                // Marking the units as single makes a repeat click on the same unit button a no-op
                // in sizeUnits_Click.
                this.sizeUnitsAreSet = true;

                // Each child must be a RadioButton whose Tag holds a MaterialUnits value, or the
                // foreach cast throws. If no tag matches, no button is checked.
                foreach (RadioButton button in this.sizeUnitsPanel.Children)
                {
                    MaterialUnits unit = (MaterialUnits)button.Tag;

                    if (unit == this.material.SizeUnits)
                    {
                        button.IsChecked = true;
                        break;
                    }
                }
            }
            else
                this.sizeUnitsAreSet = false;

            // 寸法の基底
            if (content == null || content.SizeBase.IsSingular)
            {
                // Marking the base as single makes a repeat click on the same base button a no-op
                // in sizeBase_Click.
                this.sizeBaseIsSet = true;

                foreach (RadioButton button in this.sizeBasePanel.Children)
                {
                    TextureMaterialSizeBase sizeBase = (TextureMaterialSizeBase)button.Tag;

                    if (sizeBase == this.material.SizeBase)
                    {
                        button.IsChecked = true;
                        break;
                    }
                }
            }
            else
                this.sizeBaseIsSet = false;

            // 寸法
            if (content == null
                || (content.SizeUnits.IsSingular && content.SizeBase.IsSingular))
            {
                // Sizes are shown only when both units and base are single, because the base
                // decides which side is a ratio and the units decide whether it is a length.
                this.sizeXTextBox.IsEnabled
                    = this.sizeYTextBox.IsEnabled = true;

                // 寸法テキストボックスの名称を設定
                this.UpdatesSizeTextBoxNames();

                // 寸法X
                if (content == null || content.SizeX.IsSingular)
                    this.sizeXTextBox.Value
                        = this.material.Size.X;
                else
                    this.sizeXTextBox.Value = null;

                // 寸法Y
                if (content == null || content.SizeY.IsSingular)
                    this.sizeYTextBox.Value
                        = this.material.Size.Y;
                else
                    this.sizeYTextBox.Value = null;
            }
            else
            {
                // 単位か基底が定まらない場合は
                // 寸法の入力を無効にする
                this.sizeXTextBox.IsEnabled
                    = this.sizeYTextBox.IsEnabled = false;

                // Both boxes are emptied, so CreateSetElementOperationContent reports null sizes
                // until the user settles units and base.
                this.sizeXTextBox.Value
                    = this.sizeYTextBox.Value = null;
            }

            // タイルタイプ
            if (content == null || content.TileType.IsSingular)
            {
                // タイルタイプのラジオボタンを走査
                foreach (RadioButton button in this.tileTypePanel.Children)
                {
                    TextureTileType tileType
                        = (TextureTileType)button.Tag;

                    if (tileType == this.material.TileType)
                    {
                        button.IsChecked = true;
                        break;
                    }
                }
            }

            // 角度
            if (content == null || content.Direction.IsSingular)
                this.directionTextBox.Value = this.material.Direction;
            else
                this.directionTextBox.Value = null;

            // 原点の単位
            if (content == null || content.OriginUnits.IsSingular)
            {
                // Marking the origin units as single makes a repeat click on the same origin unit
                // button a no-op.
                this.originUnitsAreSet = true;

                // 原点単位のラジオボタンを走査
                foreach (RadioButton button in this.originUnitsPanel.Children)
                {
                    // 単位の種類を抽出
                    MaterialUnits unit = (MaterialUnits)button.Tag;

                    // マテリアルの単位と同じなら
                    if (unit == this.material.OriginUnits)
                    {
                        // チェックを入れるだけにする
                        button.IsChecked = true;
                        break;
                    }
                }
            }
            else
                this.originUnitsAreSet = false;

            // 原点
            if (content == null || content.OriginUnits.IsSingular)
            {
                // Unlike the sizes, the origin inputs depend only on the origin units being
                // single.
                this.originYTextBox.IsEnabled
                    = this.originXTextBox.IsEnabled = true;

                // 原点入力テキストボックスの名称を設定
                this.UpdatesOriginTextBoxNames();

                // 原点X
                if (content == null || content.OriginX.IsSingular)
                    this.originXTextBox.Value
                      = this.material.Origin.X;
                else
                    this.originXTextBox.Value = null;

                // 原点Y
                if (content == null || content.OriginY.IsSingular)
                    this.originYTextBox.Value
                      = this.material.Origin.Y;
                else
                    this.originYTextBox.Value = null;
            }
            else
            {
                this.originYTextBox.IsEnabled
                    = this.originXTextBox.IsEnabled = false;

                this.originYTextBox.Value
                    = this.originXTextBox.Value = null;
            }

            // フレームを表示するか
            if (content != null)
            {
                // With content present, both the frame flag and the feel in the material are
                // overwritten from the content. Later edits and previews then start from the
                // content's values, not from the material's own.
                this.frameIsVisibleCheckBox.IsChecked
                        = content.FrameIsVisible.Value;

                this.material.FrameIsVisible
                        = content.FrameIsVisible.SingularValue;
            }
            else
                this.frameIsVisibleCheckBox.IsChecked
                        = this.material.FrameIsVisible;

            // 質感があるか
            if (content != null)
            {
                this.feelCheckBox.IsChecked
                            = content.HasFeel.Value;

                this.material.Feel = content.Feel.SingularValue;
            }
            else
                this.feelCheckBox.IsChecked = this.material.Feel != null;

            // 質感の状態を反映する
            this.feelCheckBox_Click(this, new RoutedEventArgs());

            // Must stay after the feelCheckBox_Click call above, which forces updatesAll to true.
            // This assignment restores the caller's value.
            this.updatesAll = updatesAll;
            // Refreshes the image text from material.ImageKey, not from the imageKey field.
            this.UpdatesImageButtonContent();

            // From here on, value changes in the boxes are treated as user edits.
            this.isUpdating = false;
        }

        /// <summary>
        /// Reads every control back. A radio group with no checked button, or a box with no value,
        /// becomes null, so only settled values are reported.
        /// </summary>
        protected internal sealed override SetMaterialElementOperationContent
            CreateSetElementOperationContent()
        {
            // 背景フレーム
            Nullable<bool> setsFrameIsVisible = this.frameIsVisibleCheckBox.IsChecked;

            // Feel is taken from the material rather than the check box, because
            // feelCheckBox_Click keeps material.Feel null whenever the box is unchecked.
            MaterialFeel setsFeel = this.material.Feel;

            // スケールか
            Nullable<bool> setsScale = (this.scaleRadioButton.IsChecked == true) ? true
                : (this.sheetRadioButton.IsChecked == true) ? false : (bool?)null;

            // Uses the field so that a cleared selection is reported as null, not as the
            // uint.MaxValue held in the material.
            Nullable<uint> setsImageKey = this.imageKey;

            // 透明度
            Nullable<byte> alpha = null;

            // The cast to byte drops any fraction; for example, 127.8 becomes 127.
            if (this.lengthAlphaTextBox.Length.HasValue)
                alpha = (byte)this.lengthAlphaTextBox.Length.Value;

            // 寸法の単位
            Nullable<MaterialUnits> setsSizeUnits = null;

            // 寸法単位のラジオボタンを走査
            foreach (RadioButton button in this.sizeUnitsPanel.Children)
            {
                // 単位の種類を抽出
                if (button.IsChecked == true)
                {
                    // Only the first checked button counts; the same first-match rule is used for
                    // every group below.
                    setsSizeUnits = (MaterialUnits)button.Tag;
                    break;
                }
            }

            Nullable<TextureMaterialSizeBase> sizeBase = null;

            // 寸法の基底のラジオボタンを走査
            foreach (RadioButton button in this.sizeBasePanel.Children)
            {
                // 基底の種類を格納
                if (button.IsChecked == true)
                {
                    sizeBase
                        = (TextureMaterialSizeBase)button.Tag;
                    break;
                }
            }

            // 寸法X
            Nullable<double> extentX = this.sizeXTextBox.Value;

            // 寸法Y
            Nullable<double> extentY = this.sizeYTextBox.Value;

            // テクスチャタイル
            Nullable<TextureTileType> tileType = null;

            // タイルタイプのラジオボタンを走査
            foreach (RadioButton button in this.tileTypePanel.Children)
            {
                // タイルタイプの種類を抽出
                if (button.IsChecked == true)
                {
                    tileType = ((TextureTileType)button.Tag);
                    break;
                }
            }

            // 角度
            Nullable<double> setsDirection = this.directionTextBox.Value;

            // 原点の単位
            Nullable<MaterialUnits> originUnits = null;

            // 原点単位のラジオボタンを走査
            foreach (RadioButton button in this.originUnitsPanel.Children)
            {
                // 単位の種類を抽出
                if (button.IsChecked == true)
                {
                    originUnits = (MaterialUnits)button.Tag;
                    break;
                }
            }

            // 原点X
            Nullable<double> setsOriginX = this.originXTextBox.Value;

            // 原点Y
            Nullable<double> setsOriginY = this.originYTextBox.Value;

            // Content を実体化
            var x
                = new SetTextureMaterialElementOperationContent(
                    setsFrameIsVisible,
                    this.updatesAll,
                    setsFeel,
                    setsScale,
                    setsImageKey,
                    alpha,
                    setsSizeUnits,
                    sizeBase,
                    extentX,
                    extentY,
                    tileType,
                    setsDirection,
                    originUnits,
                    setsOriginX,
                    setsOriginY);
            // The returned content carries the current updatesAll, which the feel handlers may
            // have forced to true.
            return x;
        }
        /// <summary>
        /// Setting IsChecked in code does not raise Click in WPF, so this handler and the other
        /// click handlers need no isUpdating guard.
        /// </summary>
        private void scaleRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag ends up true only when the scale button is checked, since HasValue is then
            // true; a sheet click gives false.
            bool setsWorldScale;

            // 実寸ボタンのチェック状態を取得
            if (this.scaleRadioButton.IsChecked == true)
                setsWorldScale = this.scaleRadioButton.IsChecked.HasValue;
            else
                setsWorldScale = false;

            // 値がチェックしている値と同じなら終了
            if (setsWorldScale == this.material.IsWorldScale)
                return;

            // データの値を変更する
            this.material.IsWorldScale = setsWorldScale;

            // 入力テキストボックスの表記を変更
            DetermineSizeTextBoxNotationSituation();
        }


        private void imageBrowseButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            // The second argument is passed as true, and the dialog starts on the material's
            // current key.
            ImageMapDialog dialog = new ImageMapDialog(this.Model, true);

            dialog.SelectedKey = this.material.ImageKey;
            dialog.Owner = WindowUtility.GetWindowFromVisual(this);

            bool? dialogResult = dialog.ShowDialog();

            // A cancelled or closed dialog leaves both the key and the material untouched.
            if (dialogResult != true)
                return;

            imageKey = dialog.SelectedKey;

            // A null selection is stored in the material as uint.MaxValue, while the imageKey
            // field keeps null.
            this.material.ImageKey
                = imageKey ?? uint.MaxValue;

            this.UpdatesImageButtonContent();
            // The image text is refreshed before the preview so both reflect the new key.
            this.UpdatePreview();
        }

        private void alphaTextBox_TextChanged(
            object sender, TextChangedEventArgs e)
        {
            // Ignores the writes Update makes to the alpha box.
            if (this.isUpdating)
                return;

            Nullable<double> alpha = this.lengthAlphaTextBox.Length;

            // A null value leaves the material's alpha unchanged, so clearing the box does not
            // reset the alpha.
            if (alpha == null)
                return;

            // The value is truncated to a byte in the same way as in
            // CreateSetElementOperationContent.
            this.material.Alpha = (byte)this.lengthAlphaTextBox.Length.Value;

            UpdatePreview();
        }

        /// <summary>
        /// 寸法の単位チェックボックスが
        /// チェックされる場合に発生するイベントハンドラ
        /// </summary>
        private void sizeUnits_Click(
             object sender,
             RoutedEventArgs e)
        {
            // The sender must be a RadioButton whose Tag holds a MaterialUnits value.
            RadioButton button = (RadioButton)sender;

            MaterialUnits unit = (MaterialUnits)button.Tag;

            // A repeat click is skipped only when the units were already single. After an Update
            // with mixed units, even the material's current unit is applied.
            if (this.sizeUnitsAreSet && unit == this.material.SizeUnits)
                return;

            this.material.SizeUnits = unit;

            this.sizeUnitsAreSet = true;
            // While the base is still mixed, the unit is stored but the size boxes stay disabled
            // and no preview is drawn.
            if (this.sizeBaseIsSet == false)
                return;

            // 寸法の入力を有効にする
            this.sizeXTextBox.IsEnabled
                = this.sizeYTextBox.IsEnabled = true;

            // The units may change which box is a length and which is a scale, so the purposes are
            // refreshed before the preview.
            this.UpdatesSizeTextBoxNames();
            this.UpdatePreview();
        }

        /// <summary>
        /// 寸法の基底チェックボックスがチェックされる場合
        /// に発生するイベントハンドラ
        /// </summary>
        private void sizeBase_Click(
             object sender,
             RoutedEventArgs e)
        {
            RadioButton button = (RadioButton)sender;

            TextureMaterialSizeBase sizeBase
                = (TextureMaterialSizeBase)button.Tag;

            // After an Update with a mixed base, clicking the material's current base still runs
            // the conversion below.
            if (this.sizeBaseIsSet && sizeBase == this.material.SizeBase)
                return;

            // The old base is kept so the stored ratio can be turned back into an absolute size
            // before the new ratio is taken.
            TextureMaterialSizeBase beforeSizeBase
                = this.material.SizeBase;

            // 基底に設定する
            this.material.SizeBase = sizeBase;

            this.sizeBaseIsSet = true;
            // While the units are mixed, the base is stored but the size values are not converted.
            if (this.sizeUnitsAreSet == false)
                return;

            // 寸法の入力を有効にする
            this.sizeXTextBox.IsEnabled
                = this.sizeYTextBox.IsEnabled = true;

            this.UpdatesSizeTextBoxNames();

            // Example: an old Width base with Size (2, 0.5) first becomes the absolute size (2,
            // 1). A new Height base then gives X = 2 / 1 = 2, stored as (2, 1). A new base that is
            // neither Width nor Height keeps the absolute size.
            Vector2 extent = this.material.Size;

            // 以前の基底で比率だった値を寸法に戻す
            if (beforeSizeBase == TextureMaterialSizeBase.Width)
                extent.Y = extent.Y * extent.X;
            else if (beforeSizeBase == TextureMaterialSizeBase.Height)
                extent.X = extent.X * extent.Y;

            // 新しい基底に対する比率にする
            if (sizeBase == TextureMaterialSizeBase.Width)
            {
                // A near-zero width would make the ratio blow up, so the ratio is set to 0
                // instead.
                if (RealType.IsTiny(extent.X))
                    // 幅が0のため0にする
                    extent.Y = 0;
                else
                    extent.Y = extent.Y / extent.X;
            }
            else if (sizeBase == TextureMaterialSizeBase.Height)
            {
                // The same near-zero guard applies to the height when it becomes the base.
                if (RealType.IsTiny(extent.Y))
                    // 高さが0のため0にする
                    extent.X = 0;
                else
                    extent.X = extent.X / extent.Y;
            }

            this.material.Size = extent;

            // These writes raise sizeTextBox_ValueChanged with isUpdating false; that handler
            // writes the same values back, so the result is unchanged.
            this.sizeXTextBox.Value = this.material.Size.X;
            this.sizeYTextBox.Value = this.material.Size.Y;

            this.UpdatePreview();
        }

        /// <summary>
        /// 寸法テキストボックスを変更した場合に発生するイベントハンドラ
        /// </summary>
        private void sizeTextBox_ValueChanged(
            object sender, ValueChangedEventArgs<double?> e)
        {
            // Ignores the writes Update makes to the size boxes.
            if (this.isUpdating)
                return;

            Nullable<double> x = e.NewValue;

            // A null value leaves Size unchanged, so clearing a box keeps the old dimension in the
            // material.
            if (x == null)
                return;

            // Size is read whole, one component is replaced, and the whole value is written back.
            Vector2 extent = this.material.Size;
            double newX = x.Value;

            // One handler serves both size boxes, and the sender decides which component changes.
            if (sender == this.sizeXTextBox)
                extent.X = newX;
            else if (sender == this.sizeYTextBox)
                extent.Y = newX;

            this.material.Size = extent;

            this.UpdatePreview();
        }

        /// <summary>
        /// テクスチャのタイルタイプが変更された場合に発生するイベントハンドラ
        /// </summary>
        private void tileType_Click(
            object sender, RoutedEventArgs e)
        {
            RadioButton button = (RadioButton)sender;

            // The sender's Tag must hold a TextureTileType. Every click is applied, even one that
            // repeats the current type.
            this.material.TileType = (TextureTileType)button.Tag;

            this.UpdatePreview();
        }


        /// <summary>
        /// 角度のテキストボックスが変更された場合に発生するイベントハンドラ
        /// </summary>
        private void directionTextBox_ValueChanged(
            object sender, ValueChangedEventArgs<double?> e)
        {
            // Ignores the writes Update makes to the angle box.
            if (this.isUpdating)
                return;

            Nullable<double> setsDirection = this.directionTextBox.Value;

            // A null angle leaves the material's direction unchanged.
            if (setsDirection == null)
                return;

            this.material.Direction = setsDirection.Value;

            this.UpdatePreview();
        }

        /// <summary>
        /// 原点の単位チェックボックスが変更された場合に発生するイベントハンドラ
        /// </summary>
        private void originUnits_Click(
            object sender, RoutedEventArgs e)
        {
            RadioButton button = (RadioButton)sender;

            MaterialUnits unit = (MaterialUnits)button.Tag;

            // A repeat click is skipped only when the origin units were already single.
            if (this.originUnitsAreSet && unit == this.material.OriginUnits)
                return;

            this.material.OriginUnits = unit;

            // Unlike the size units, no other setting gates the origin inputs, so they are enabled
            // at once.
            this.originUnitsAreSet = true;

            // 原点入力テキストボックスを有効にして名称を設定
            this.originYTextBox.IsEnabled
                = this.originXTextBox.IsEnabled = true;
            this.UpdatesOriginTextBoxNames();

            this.UpdatePreview();
        }
        /// <summary>
        /// 原点の座標が変更された場合に発生するイベントハンドラ
        /// </summary>
        private void originTextBox_ValueChanged(
            object sender, ValueChangedEventArgs<double?> e)
        {
            // Ignores the writes Update makes to the origin boxes.
            if (this.isUpdating)
                return;

            Nullable<double> newValue = e.NewValue;

            if (newValue == null)
                return;

            // The origin is read whole, the component chosen by the sender is replaced, and the
            // whole value is written back.
            Vector2 origin = this.material.Origin;
            double newX = newValue.Value;

            if (sender == this.originXTextBox)
                origin.X = newX;
            else if (sender == this.originYTextBox)
                origin.Y = newX;

            this.material.Origin = origin;

            this.UpdatePreview();
        }

        /// <summary>
        /// フレームを表示するかのチェックボックスが変更
        /// された場合に発生するイベントハンドラ
        /// </summary>
        private void frameIsVisibleCheckBox_Click(
            object sender, RoutedEventArgs e)
        {
            // 値を設定
            this.material.FrameIsVisible
                = this.frameIsVisibleCheckBox.IsChecked == true
                ? this.frameIsVisibleCheckBox.IsChecked.HasValue
                : false;

            // The frame flag in the material becomes true only for a checked box, and false for an
            // unchecked or indeterminate one.
            UpdatePreview();
        }

        /// <summary>
        /// Keeps material.Feel in step with the check box. Checking it restores the feel captured
        /// at the start of Update only when the material has none, and unchecking it clears the
        /// feel.
        /// </summary>
        private void feelCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // チェックされている
            if (this.feelCheckBox.IsChecked == true)
            {
                // 質感がない場合に
                if (this.material.Feel == null)
                    // 初期の質感を設定
                    this.material.Feel = this.InitialMaterialFeel;

                // The feel button is usable only while a feel is present.
                this.feelButton.IsEnabled = true;
            }
            else
            {
                this.material.Feel = null;
                feelButton.IsEnabled = false;
            }

            // Any feel toggle forces updatesAll to true, including the call made from Update,
            // which is why Update assigns updatesAll after that call.
            this.updatesAll = true;
        }

        private void feelButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the material's current Feel and the page never reassigns it, so
            // updatesAll is marked only when the dialog is accepted.
            if(new MaterialFeelDialog(this.Model, this.material.Feel)
                { Owner = WindowUtility.GetWindowFromVisual(this) }.ShowDialog() != true)
                return;

            this.updatesAll = true;
        }
    }
}
