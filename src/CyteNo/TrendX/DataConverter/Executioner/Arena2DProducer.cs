/*
 * Writes a loaded drawing model to an ArenaX2D file. ExportArea2D points an ArenaX2DModelExporter
 * at the model's root section with back-to-front render order, then exports to the given path.
 * Failures come back as small negative codes, which ConverterExecutioner.Execute shifts into its
 * ERROR_EXPORT_ARENA2D band.
 */
using System;

using CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D;
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.DataConverter.Executioner
{
    /// <summary>
    /// dcModelからArenaX2Dファイルを作成する。
    /// </summary>
    public class Arena2DProducer
    {
        /// <summary>
        /// dcModelからアレナx2dのエクスポーター
        /// </summary>
        /// <param name="path">書き出しのパス</param>
        /// <param name="model">データ</param>
        /// <param name="errorStr">エラー文字列</param>
        /// <returns></returns>
        public static int ExportArea2D(string path, Model model, ref string errorStr)
        {

            errorStr = "";
            string workFolderName = "ToolForMobile";
            string licenceFolderName = "CyteNo Architerct";

            var x2dEx = new ArenaX2DModelExporter(workFolderName, licenceFolderName);

            x2dEx.Section = model.RootSection;
            x2dEx.ElementRenderOrder = ElementRenderOrder.BackgroundToFore;

            string x2dExt = ArenaX2DModelExporter.FileExtension;

            // A null path returns -202 without exporting, and Execute turns that into -4000202.
            if (path == null) return -202;

            try
            {
                x2dEx.Export(path);
            }
            catch (Exception e)
            {
                string ss = "ファイルのエクスポートに失敗しました。\n" + e.Message;
                // errorStr was reset to empty on entry, so it holds only this exception's message
                // and stack trace; the -203 returned here becomes -4000203 in Execute.
                errorStr = errorStr + e.Message + "\r\n" + e.StackTrace;
                return -203;
            }
            return ConverterExecuteErrorInfo.NOERROR;
        }
    }
}
