/*
 * Provides a layer item element whose child Images are found by their string Tag, plus static
 * helpers that work on a Selector (a ListBox or ComboBox) holding these items. UpdateImage finds
 * an item's container, searches it for the LayerBoxItem and forces the tagged Image's Opacity
 * binding to re-read its source. For a ComboBox it also refreshes the copy shown for the
 * selection. HitTestCheckBox and HitTestStyle map a point to the data item under it. HitTestStyle
 * also returns the hit Image's tag and an isSelection flag, which can be passed back to
 * UpdateImage to refresh that same image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.UI
{
  partial class LayerBoxItem
  {
    //
    // 概要:
    //     IsDetailed 依存関係プロパティを識別します。
    //
    // 戻り値:
    //     IsDetailed プロパティを識別する System.Windows.DependencyProperty。
    public static readonly DependencyProperty IsDetailedProperty =
      DependencyProperty.Register("IsDetailed", typeof(bool), typeof(LayerBoxItem));

    public LayerBoxItem()
    {
      InitializeComponent();
    }

    //
    // 概要:
    //     項目が詳細表示かどうかを示す値を取得または設定します。
    //
    // 戻り値:
    //     詳細表示の場合は true。それ以外の場合は false。
    public bool IsDetailed
    {
      get { return (bool)GetValue(IsDetailedProperty); }
      set { SetValue(IsDetailedProperty, value); }
    }

    /// <summary>表示レイヤーの表示と非表示を切り替えるイメージを取得する。</summary>
    /// <param name="tag">イメージの <see cref="FrameworkElement.Tag"/> に設定した文字列。</param>
    /// <returns>表示レイヤーのイメージ。</returns>
    public Image GetImage(string tag)
    {
      // Returns the first direct child Image whose Tag equals tag; the cast means any Image with a
      // non-string Tag throws.
      foreach (var child in this.Children)
      {
        var image = child as Image;
        if (image != null && (string)image.Tag == tag)
        {
          var result = image;
          return result;
        }
      }
      // A missing tag throws instead of returning null, so callers must pass a tag that one of the
      // images carries.
      throw new InvalidOperationException();
    }

    /// <summary> ビジュアルツリーから項目を取得する。 </summary>
    /// <param name="parent">検索を開始する親要素。</param>
    /// <returns>項目。見つからない場合は null。</returns>
    private static LayerBoxItem GetItem(DependencyObject parent) 
    {
      // Depth-first, pre-order search that returns the first LayerBoxItem found and does not look
      // inside it.
      int childCount = VisualTreeHelper.GetChildrenCount(parent);
      for (int index = 0; index < childCount; index++) 
      {
        var child = VisualTreeHelper.GetChild(parent, index);
        if (child is LayerBoxItem)
        {
          return (LayerBoxItem)child;
        }
        var result = GetItem(child);
        if (result != null)
        {
          return result;
        }
      }
      return null;
    }

    /// <summary>表示レイヤーのイメージを更新する。</summary>
    /// <param name="layerBoxItem">表示レイヤーの項目。</param>
    /// <param name="tag">イメージの <see cref="FrameworkElement.Tag"/> に設定した文字列。</param>
    private static void UpdateImageCore(LayerBoxItem layerBoxItem, string tag)
    {
      var image = layerBoxItem.GetImage(tag);
      // The image must carry a binding on Opacity; UpdateTarget then re-reads the bound source
      // value.
      var expression = image.GetBindingExpression(Image.OpacityProperty);
      expression.UpdateTarget();
    }

    /// <summary>表示レイヤーのイメージを更新する。</summary>
    /// <param name="control">表示レイヤーのリストボックス。</param>
    /// <param name="item">表示レイヤーの項目。</param>
    /// <param name="tag">イメージの <see cref="FrameworkElement.Tag"/> に設定した文字列。</param>
    public static void UpdateImage(Selector control, object item, string tag, bool isSelection)
    {
      var generator = control.ItemContainerGenerator;
      // ContainerFromItem gives null when no container has been generated, for example while
      // virtualized, and that case is skipped; ComboBoxItem derives from ListBoxItem, so the cast
      // also holds for combo boxes.
      var listBoxItem = (ListBoxItem)generator.ContainerFromItem(item);
      if (listBoxItem != null)
      {
        var layerBoxItem = GetItem(listBoxItem);
        if (layerBoxItem != null)
        {
          UpdateImageCore(layerBoxItem, tag);
        }
      }
      // A ComboBox shows its selected item outside the dropdown containers, so that copy is found
      // by searching the combo box's own visual tree.
      if (control is ComboBox)
      {
        // isSelection forces this refresh even when item is not the current SelectedItem, matching
        // a hit that HitTestStyle reported on the selection display.
        if (isSelection || item == control.SelectedItem)
        {
          var layerBoxItem = GetItem(control);
          if (layerBoxItem != null)
          {
            UpdateImageCore(layerBoxItem, tag);
          }
        }
      }
    }

    /// <summary>表示レイヤーのイメージを更新する。</summary>
    /// <param name="control">表示レイヤーのリストボックス。</param>
    /// <param name="item">表示レイヤーの項目。</param>
    /// <param name="tag">イメージの <see cref="FrameworkElement.Tag"/> に設定した文字列。</param>
    public static void UpdateImage(Selector control, object item, string tag)
    {
      UpdateImage(control, item, tag, false);
    }

    //
    // 概要:
    //     指定した座標上のチェックマーク項目を取得する。
    //
    // 戻り値:
    //     The item associated with this hit test, if one exists.
    /// <summary> 指定した座標上のチェックマーク項目を取得する。 </summary>
    /// <typeparam name="T"> チェック操作をサポートする項目の型。</typeparam>
    /// <param name="position"> 座標。</param>
    /// <returns>座標上に項目がある場合はその項目。</returns>
    public static T HitTestCheckBox<T>(Selector control, Point position) 
      where T : class
    {
      var itemGenerator = control.ItemContainerGenerator;
      // Containers are checked in index order, and unrealized ones (null) are skipped, so the
      // first realized match wins.
      for (int index = 0; index < control.Items.Count; index++)
      {
        var listBoxItem = (ListBoxItem)itemGenerator.ContainerFromIndex(index);
        if (listBoxItem != null)
        {
          // position is in the control's coordinates and is converted into the container's before
          // hit testing.
          var position2 = control.TranslatePoint(position, listBoxItem);
          var hitTestResult = VisualTreeHelper.HitTest(listBoxItem, position2);
          if (hitTestResult != null)
          {
            var dependencyObject = (DependencyObject)hitTestResult.VisualHit;
            // Walks up the parent chain from the hit visual, so a hit on any part inside a
            // CheckBox counts.
            while (dependencyObject != null)
            {
              if (dependencyObject is CheckBox)
              {
                // The container's Content is cast to T, so it must be a T.
                return (T)listBoxItem.Content;
              }
              dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
          }
        }
      }
      // T is a reference type, so the result on a miss is null.
      return default(T);
    }

    /// <summary> 指定した座標上にあるスタイル項目を取得する。 </summary>
    /// <typeparam name="T">表示レイヤー項目の型。</typeparam>
    /// <param name="control">表示レイヤーのリストボックス。</param>
    /// <param name="position"> 座標。</param>
    /// <param name="item">座標上に項目（表示レイヤー）がある場合にその項目。</param>
    /// <param name="tag">座標上に項目（表示レイヤーのイメージ）がある場合にその項目の <see cref="FrameworkElement.Tag"/>。</param>
    /// <param name="isSelection">座標上に項目（表示レイヤーのイメージ）がある場合にそれが現在の選択項目であれば true。</param>
    /// <returns>座標上に項目がある場合は true、そうでなければ false。</returns>
    public static bool HitTestStyle<T>(Selector control, Point position, out T item, out string tag, out bool isSelection) 
      where T : class
    {
      // For a ComboBox, the selection display is tested first; only a direct hit on an Image
      // counts here and below, with no walk up to ancestors.
      if (control is ComboBox)
      {
        var hitTestResult = VisualTreeHelper.HitTest(control, position);
        if (hitTestResult != null)
        {
          var image = hitTestResult.VisualHit as Image;
          if (image != null)
          {
            // The reported item is the SelectedItem, and isSelection tells callers the hit came
            // from the selection display rather than from a dropdown container.
            item = (T)control.SelectedItem;
            tag = (string)image.Tag;
            isSelection = true;
            return true;
          }
        }
      }
      var itemGenerator = control.ItemContainerGenerator;
      for (int index = 0; index < control.Items.Count; index++)
      {
        var listBoxItem = (ListBoxItem)itemGenerator.ContainerFromIndex(index);
        if (listBoxItem == null)
        {
          continue;
        }
        // Same per-container conversion as in HitTestCheckBox: control coordinates are translated
        // into the container's before hit testing.
        var position2 = control.TranslatePoint(position, listBoxItem);
        var hitTestResult = VisualTreeHelper.HitTest(listBoxItem, position2);
        if (hitTestResult != null)
        {
          var image = hitTestResult.VisualHit as Image;
          if (image != null)
          {
            item = (T)listBoxItem.Content;
            tag = (string)image.Tag;
            isSelection = false;
            return true;
          }
        }
      }
      // On a miss every out value is cleared, so callers can test the return value alone.
      item = null;
      tag = null;
      isSelection = false;
      return false;
    }

    /// <summary> 指定した座標上にあるスタイル項目を取得する。 </summary>
    /// <typeparam name="T">表示レイヤー項目の型。</typeparam>
    /// <param name="control">表示レイヤーのリストボックス。</param>
    /// <param name="position"> 座標。</param>
    /// <param name="item">座標上に項目（表示レイヤー）がある場合にその項目。</param>
    /// <param name="tag">座標上に項目（表示レイヤーのイメージ）がある場合にその項目の <see cref="FrameworkElement.Tag"/>。</param>
    /// <returns>座標上に項目がある場合は true、そうでなければ false。</returns>
    public static bool HitTestStyle<T>(Selector control, Point position, out T item, out string tag) 
      where T : class
    {
      // Discards isSelection for callers that do not need to know whether the hit came from a
      // ComboBox's selection display.
      bool isSelection;
      return HitTestStyle<T>(control, position, out item, out tag, out isSelection);
    }
  }
}
