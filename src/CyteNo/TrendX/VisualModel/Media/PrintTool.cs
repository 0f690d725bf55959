/*
 * Selects and drives a printing back end for views. Create returns a GDI or XPS subclass depending
 * on the static DeviceType, and each public Print overload follows one path: apply the first sheet
 * to the properties, show the print dialog, then hand over to ExecutePrint. ExecutePrint checks
 * every page's sheet against the imageable area, asks the user to confirm if any check fails, and
 * then calls PrintCore. Each of ApplySheetToProperties, CheckImageableArea, ShowPrintDialog,
 * PrintCore and PrintPage is abstract and supplied by the device-specific subclass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.ResourceContents;


namespace CyteNo.TrendX.VisualModel.Media
{

    /// <summary>
    /// Abstract base for device-specific print settings; it declares no members, so subclasses
    /// define what is stored.
    /// </summary>
    public abstract class PrintProperties
    {



        protected PrintProperties()
        {
        }
    }



    /// <summary>
    /// Subclasses can only live in this assembly, because the constructor is internal.
    /// </summary>
    public abstract class PrintTool
    {
        /// <summary>
        /// 印刷に使用するジョブ名です。
        /// </summary>
        private readonly string jobName;

        /// <summary>
        /// 印刷に使用するプロパティです。
        /// </summary>
        private PrintProperties properties;



        /// <summary>
        /// 印刷実行に当たって用いる、ビュー配列からシートのインスタンスを取得する関数を表します。
        /// </summary>
        /// <param name="pageIndex">印刷するページのインデックスを表す整数を指定します。</param>
        /// <param name="view">シートに変換する、<paramref name="pageIndex" /> 番目に表示されているビューを指定します。</param>
        /// <returns>生成されたシート。</returns>
        public delegate Sheet GetSheetCallback(int pageIndex, View view);

        /// <summary>
        /// 印刷を実行したいページを指定するコールバックメソッドを指定します。
        /// </summary>
        /// <param name="pageIndex">印刷するページのインデックスを表す整数を指定します。</param>
        /// <param name="view">印刷を実行したいビュー。</param>
        /// <param name="sheet">印刷に用いるシートを指定します。</param>
        public delegate void PrintPageCallback(int pageIndex, View view, Sheet sheet);



        /// <summary>
        /// 新しい印刷ドキュメント生成ツールを初期化します。
        /// </summary>
        /// <param name="jobName">印刷ジョブの名称を指定します。</param>
        internal PrintTool(string jobName)
        {
            // The job name is stored once and is readable by subclasses only through JobName.
            this.jobName = jobName;
        }



        /// <summary>
        /// インスタンスを作成します。
        /// </summary>
        /// <param name="jobName">印刷ジョブの名称を指定します。</param>
        /// <param name="properties">印刷プロパティを指定します。</param>
        /// <returns>印刷ツールのインスタンス。</returns>
        public static PrintTool Create(string jobName, PrintProperties properties = null)
        {
            // DeviceType is read when Create is called, so changing it later does not affect tools
            // that already exist.
            switch (DeviceType)
            {
                case PrintDeviceType.Gdi:
                    return new PrintToolGdi(jobName, properties);

                case PrintDeviceType.Xps:
                    return new PrintToolXps(jobName, properties);

                default:
                    // Any value other than Gdi or Xps gives a null tool, so callers of Create must
                    // handle null.
                    return null;
            }
        }



        /// <summary>
        /// 印刷対象領域を確認したうえで印刷ジョブを実行します。
        /// </summary>
        /// <param name="views">印刷するビューのコレクションを指定します。</param>
        /// <param name="getSheet">印刷を実行したいページを指定するコールバックメソッドを指定します。</param>
        /// <param name="printPage">印刷を実行するコールバックメソッドを指定します。</param>
        /// <returns>印刷の成否を示す値を返します。</returns>
        private bool ExecutePrint(IEnumerable<View> views, GetSheetCallback getSheet, PrintPageCallback printPage)
        {
            bool areaChanged = false;
            // The page index counts views in enumeration order starting at zero, so the third view
            // gets index 2.
            int pageIndex = 0;

            foreach (var view in views)
            {
                // The sheet is applied to the properties before it is checked, so
                // CheckImageableArea sees the settings for that page's sheet.
                var sheet = getSheet(pageIndex, view);
                ApplySheetToProperties(sheet);
                if (!CheckImageableArea(sheet))
                {
                    areaChanged = true;
                    // Checking stops at the first sheet whose margins fail, and later pages are
                    // not checked; one warning covers the whole job.
                    break;
                }

                pageIndex++;
            }

            if (areaChanged)
            {
                var window = CommonDialogUtility.GetActiveWindow();
                var result = TrendXApplication.MessageBox(window, Strings.PrintTool_ImageableAreaChanged, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                // Only OK lets printing go ahead. Cancel, or closing the box, makes the method
                // return false without calling PrintCore.
                if (result != MessageBoxResult.OK) return false;
            }

            try
            {
                // The views sequence is enumerated a second time here, so a lazily built sequence
                // is evaluated again.
                PrintCore(views, getSheet, printPage);
            }
            catch (Exception exception)
            {
                // Any exception from PrintCore is shown to the user with its message and turned
                // into a false result instead of being rethrown.
                var window = CommonDialogUtility.GetActiveWindow();
                var message = string.Format(Strings.PrintDialog_Error, exception.Message);
                TrendXApplication.MessageBox(window, message, MessageBoxButton.OK, MessageBoxImage.Stop);

                return false;
            }

            return true;
        }



        /// <summary>
        /// 印刷画面を表示します。
        /// </summary>
        /// <returns>印刷を実行する場合は <c>TRUE</c>、印刷の実行がキャンセルされた場合は <c>FALSE</c>。</returns>
        protected abstract bool ShowPrintDialog();

        /// <summary>
        /// 印刷プロパティにシートを適用します。
        /// </summary>
        /// <param name="sheet">適用するシートを指定します。</param>
        protected abstract void ApplySheetToProperties(Sheet sheet);

        /// <summary>
        /// 印刷対象領域を取得し、シートに対するマージンが適法であるか確認します。
        /// </summary>
        /// <param name="sheet">確認するシートを指定します。</param>
        /// <returns>マージンが正当である場合は <c>TRUE</c>、不正である場合は <c>FALSE</c>。</returns>
        protected abstract bool CheckImageableArea(Sheet sheet);

        /// <summary>
        /// 印刷ジョブを実行します。
        /// </summary>
        /// <param name="views">印刷するビューのコレクションを指定します。</param>
        /// <param name="getSheet">印刷を実行したいページを指定するコールバックメソッドを指定します。</param>
        /// <param name="printPage">印刷を実行するコールバックメソッドを指定します。</param>
        internal abstract void PrintCore(IEnumerable<View> views, GetSheetCallback getSheet, PrintPageCallback printPage);




        /// <summary>
        /// 印刷実行時の出力機器種類を取得または設定します。
        /// </summary>
        public static PrintDeviceType DeviceType;



        /// <summary>
        /// 印刷を実行したいページを指定します。
        /// </summary>
        /// <param name="view">印刷を実行したいビュー。</param>
        /// <param name="sheet">印刷を実行するシート。</param>
        /// <param name="rendersBackground">背景をレンダリングするかどうかを示す値を指定します。<c>true</c>を指定すると背景が描画され、<c>false</c>を指定すると図形のみが描画されます。</param>
        public abstract void PrintPage(View view, Sheet sheet, bool rendersBackground);

        /// <summary>
        /// 印刷に使用するジョブ名を取得します。
        /// </summary>
        protected string JobName
        {
            get { return jobName; }
        }

        /// <summary>
        /// 印刷に使用するプロパティを取得します。
        /// </summary>
        public PrintProperties Properties
        {
            get { return properties; }
            // The setter is protected, so only subclasses can replace the properties object.
            protected set { properties = value; }
        }

        /// <summary>
        /// ビューとシートを用いて印刷ドキュメントを作成し、印刷ダイアログを表示して印刷を実行します。
        /// </summary>
        /// <param name="view">印刷するビュー。</param>
        /// <param name="sheet">印刷に用いるシート。指定を省略した場合はビューから最適なシートが自動で生成されます。</param>
        /// <param name="rendersBackground">背景をレンダリングするかどうか。<c>true</c>を指定すると背景が描画され、<c>false</c>を指定すると図形のみが描画されます。</param>
        /// <returns>印刷の成否を示す値を返します。</returns>
        public bool Print(View view, Sheet sheet, bool rendersBackground)
        {
            // When no sheet is given, one is built from the view and then used for every step
            // below.
            if (sheet == null)
                sheet = view.CreateSuitableSheet();

            // The sheet is applied before the dialog opens, so the properties already match the
            // sheet when ShowPrintDialog runs.
            ApplySheetToProperties(sheet);

            // Cancelling the dialog returns false before any area check or printing.
            if (!ShowPrintDialog()) return false;

            // Every page gets the same sheet, whatever its index or view.
            GetSheetCallback getSheet = (n, v) => sheet;
            // The lambda captures rendersBackground and ignores the page index, passing only the
            // view and sheet to PrintPage.
            PrintPageCallback printPage = (n, v, s) => this.PrintPage(v, s, rendersBackground);
            // The single view is wrapped in a one-element array, so ExecutePrint runs its loop
            // exactly once.
            return ExecutePrint(new[] { view, }, getSheet, printPage);
        }

        /// <summary>
        /// ビューとシートを用いて印刷ドキュメントを作成し、印刷ダイアログを表示して印刷を実行します。
        /// </summary>
        /// <param name="views">印刷するビューのコレクションを指定します。</param>
        /// <param name="sheet">印刷に用いるシートを指定します。</param>
        /// <param name="rendersBackground">背景をレンダリングするかどうかを示す値を指定します。<c>true</c>を指定すると背景が描画され、<c>false</c>を指定すると図形のみが描画されます。</param>
        /// <returns>印刷の成否を示す値を返します。</returns>
        public bool Print(IEnumerable<View> views, Sheet sheet, bool rendersBackground)
        {
            // Unlike the single-view overload, this one uses the given sheet as it is and does not
            // build one when it is null.
            ApplySheetToProperties(sheet);

            if (!ShowPrintDialog()) return false;

            GetSheetCallback getSheet = (n, v) => sheet;
            PrintPageCallback printPage = (n, v, s) => this.PrintPage(v, s, rendersBackground);
            return ExecutePrint(views, getSheet, printPage);
        }

        /// <summary>
        /// ビューとシートを用いて印刷ドキュメントを作成し、印刷ダイアログを表示して印刷を実行します。
        /// </summary>
        /// <param name="views">印刷するビューのコレクションを指定します。</param>
        /// <param name="getSheet">印刷を実行したいページを指定するコールバックメソッドを指定します。</param>
        /// <param name="printPage">印刷を実行するコールバックメソッドを指定します。</param>
        /// <returns>印刷の成否を示す値を返します。</returns>
        public bool Print(IEnumerable<View> views, GetSheetCallback getSheet, PrintPageCallback printPage)
        {
            // An empty collection returns false at once, and no dialog is shown.
            var view = views.FirstOrDefault();
            if (view == null) return false;

            // The first view's sheet is fetched with index 0 only to set up the properties for the
            // dialog. ExecutePrint calls getSheet for index 0 again, so the callback must cope
            // with repeated calls for the same page.
            var sheet = getSheet(0, view);
            ApplySheetToProperties(sheet);

            if (!ShowPrintDialog()) return false;

            return ExecutePrint(views, getSheet, printPage);
        }

        /// <summary>
        /// <paramref name="view" />に基づいて印刷を実行します。
        /// </summary>
        [Obsolete("Print(View,Sheet,bool)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Print(View view, bool rendersBackground, Sheet sheet)
        {
            // Forwards to Print(View, Sheet, bool), moving the sheet and background flag into that
            // overload's order.
            return Print(view, sheet, rendersBackground);
        }
    }
}
