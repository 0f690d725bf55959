/*
 * A grid item that carries a bindable detail flag and looks up its own tagged images. GetImage
 * scans only the grid's direct children, in order, and returns the first Image whose Tag, read as
 * a string, equals the requested tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// FigureBox用のアイテム
    /// </summary>
    public partial class FigureBoxItem : System.Windows.Controls.Grid
    {
        static FigureBoxItem()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FigureBoxItem()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Image を取得します。
        /// </summary>
        /// <remarks>
        /// Image が見つからない場合は InvalidOperationException がスローされます。
        /// </remarks>
        public Image GetImage(string tag)
        {
            foreach (var chield in Children)
            {
                var y = chield as Image;
                // Non-Image children are skipped. A null tag matches the first Image whose Tag is
                // unset, because both sides compare as null.
                if (y != null && (string)y.Tag == tag)
                    return y;
            }

            throw new InvalidOperationException();
        }

        #region 依存プロパティ

        /// <summary>
        /// Registered without metadata, so IsDetailed reads false until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty IsDetailedProperty =
            DependencyProperty.Register(nameof(IsDetailed), typeof(bool), typeof(FigureBoxItem));

        /// <summary>
        /// 詳細表示かを取得/設定します。
        /// </summary>
        public bool IsDetailed
        {
            get { return (bool)GetValue(IsDetailedProperty); }
            set { SetValue(IsDetailedProperty, value); }
        }

        #endregion
    }
}
