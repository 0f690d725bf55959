/*
 * Base for ribbon buttons that open a map dialog. The constructor builds the icon and a tooltip
 * from one image. The host later hands in its ViewControl through IStateUI.UpdateContents, and
 * Model is read from that ViewControl.
 */
#pragma warning disable 1591


using System.Windows;
using System.Windows.Controls;

using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// インスタンス
    /// </summary>
    public abstract partial class ReferenceMapButton :
        RibbonButton, IStateUI
    {
        #region コンストラクタ

        internal ReferenceMapButton(string label, string levelName)
        {
            InitializeComponent();

            // The image is looked up relative to the concrete subclass type; PartMapButton passes
            // "Part", giving bm-Part.png.
            var imgSrc = ResourceAccessHelper.GetResourceImageSource(GetType(), string.Format("bm-{0}.png", levelName));

            var bimg = new System.Windows.Controls.Image();
            bimg.Source = imgSrc;

            var tip = new SuperToolTip();
            tip.Title = string.Format(label);
            tip.Image = imgSrc;
            tip.Content = string.Format(label);

            Description = label;
            Icon = bimg;

            ToolTip = tip;
        }

        #endregion

        #region プロパティ

        internal ViewControl ViewControl
        {
            get;
            private set;
        }

        internal Model Model
        {
            // ViewControl stays null until UpdateContents runs, so reading Model earlier throws.
            get { return this.ViewControl.Model; }
        }

        #endregion

        #region 内部関数

        void IStateUI.UpdateContents(ViewControl viewControl)
        {
            ViewControl = viewControl;
        }

        bool IStateUI.UpdateState(ViewControl viewControl)
        {
            // Returns true whatever view is passed.
            return true;
        }

        #endregion
    }
}
