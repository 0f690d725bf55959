/*
 * Holds one shared GeneralElementUI for each standard 2D element dialog. Each one is built from a
 * component path that points to a XAML file in the _CommandUI folder of the UI2D assembly. The
 * static constructor creates all seven, so every field is set before any caller can read it, and
 * all callers share the same instances.
 */
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// 標準で定義される<see cref="GeneralElementUI"/>オブジェクトの静的プロパティを定義します。
    /// </summary>
    public static class Standard2DGeneralUIs
    {
        /// <summary>
        /// <see cref="Material"/>オブジェクトに対応する画面生成ボタンを取得します。
        /// </summary>
        public static readonly GeneralElementUI Material;
        /// <summary>
        /// <see cref="Marker"/>オブジェクトに対応する画面生成ボタンを取得します。
        /// </summary>
        public static readonly GeneralElementUI Marker;
        /// <summary>
        /// <see cref="MarkerType"/>オブジェクトに対応する画面生成ボタンを取得します。
        /// </summary>
        public static readonly GeneralElementUI MarkerType;
        /// <summary>
        /// <see cref="FontElement"/>のフォント設定オブジェクトに対応する画面生成ボタンを取得します。
        /// </summary>
        public static readonly GeneralElementUI Font;
        /// <summary>
        /// <see cref="TextElement"/>オブジェクトに対応する画面生成ボタンを取得します。
        /// </summary>
        public static readonly GeneralElementUI Text;
        /// <summary>
        /// <see cref="FittableTextElement"/>オブジェクトに対応する画面生成ボタンを取得します。
        /// </summary>
        public static readonly GeneralElementUI FittableText;
        /// <summary>
        /// <see cref="MultilineTextElement"/>オブジェクトに対応する画面生成ボタンを取得します。
        /// </summary>
        public static readonly GeneralElementUI MultilineText;

        /// <summary>
        /// The runtime runs a type initializer once, before the first use of the type, so these
        /// readonly fields are assigned a single time even under concurrent access.
        /// </summary>
        static Standard2DGeneralUIs()
        {
            // Each string is the assembly name, then ";component/", then the XAML path inside that
            // assembly. These strings must match the assembly name and where the XAML files
            // actually sit, because the compiler does not check them.
            Material = new GeneralElementUI("CyteNo.TrendX.VisualModel.UI2D;component/_CommandUI/MaterialDialog.xaml");
            Marker = new GeneralElementUI("CyteNo.TrendX.VisualModel.UI2D;component/_CommandUI/MarkerDialog.xaml");
            MarkerType = new GeneralElementUI("CyteNo.TrendX.VisualModel.UI2D;component/_CommandUI/MarkerTypeDialog.xaml");
            Font = new GeneralElementUI("CyteNo.TrendX.VisualModel.UI2D;component/_CommandUI/FontDialog.xaml");
            Text = new GeneralElementUI("CyteNo.TrendX.VisualModel.UI2D;component/_CommandUI/TextDialog.xaml");
            FittableText = new GeneralElementUI("CyteNo.TrendX.VisualModel.UI2D;component/_CommandUI/FittableTextDialog.xaml");
            MultilineText = new GeneralElementUI("CyteNo.TrendX.VisualModel.UI2D;component/_CommandUI/MultilineTextDialog.xaml");
        }
    }
}
