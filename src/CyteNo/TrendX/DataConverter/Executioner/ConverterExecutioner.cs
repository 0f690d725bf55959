/*
 * Runs a whole conversion from a CAD file to an ArenaX2D file, plus an optional bitmap. Execute
 * picks a reader through factoryConverter by source file type. It reads an optional attribute XML
 * twice: once into the configuration before loading, and once into the loaded model after it. It
 * then exports the image and the ArenaX2D file, in that order. Each stage's negative result is
 * offset into its own band from ConverterExecuteErrorInfo, so the caller can tell both the failing
 * stage and its sub-code; PrepareParameters builds the shared import settings used by the readers.
 */
using CyteNo.TrendX.DataConverter.Derived.Data;
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.DataConverter.Executioner
{
    internal class ConverterArgument
    {
        internal Model Model = null;
        internal string InputPath = "";
    }

    internal class ConverterParamtersUtility
    {
        /// <summary>
        /// Builds import parameters bound to storage. A non-null func selects Choice layer
        /// conversion and a null one selects AppendAll; line types and pen colours always use
        /// AppendIfFewer. The layer and pen-number ranges come straight from config, including its
        /// -1 defaults.
        /// </summary>
        internal static ConverterParameters PrepareParameters(NavigateConvertingSituation func, string inputPath,
                                   DerivedStorage storage, ConverterConfiguration config)
        {
            bool exportAsDialog = (func != null);

            var conv = new ConverterParameters(func);
            if (exportAsDialog)
            {
                //開いたときにのみファイルとして取り込む
                conv.LayerConversion = ConverterParameters.ConversionType.Choice;
            }
            else if (func != null)
                conv.LayerConversion = ConverterParameters.ConversionType.Choice;
            else
            {
                conv.LayerConversion = ConverterParameters.ConversionType.AppendAll;
            }

            conv.LinetypeConversion = ConverterParameters.ConversionType.AppendIfFewer;
            conv.PenColorConversion = ConverterParameters.ConversionType.AppendIfFewer;
            conv.DimensionConvert = ConverterParameters.DimensionConversionType.AsPossible;

            conv.TargetPath = inputPath;
            // This changes the caller's storage, not only the returned parameters; conv.Model then
            // points back at that same storage, which DWGConverter.ReadCore later commits.
            storage.IsRegisterReferedToLevel = true;

            conv.Model = storage;
            conv.IsTransportMode = true;

            conv.ExporterConversion.Layer.Min = config.MinLayer;
            conv.ExporterConversion.Layer.Max = config.MaxLayer;
            conv.ExporterConversion.PenNo.Min = config.MinPenNo;
            conv.ExporterConversion.PenNo.Max = config.MaxPenNo;
            conv.HideDwgProgress = config.HideDwgProgress;

            return conv;
        }

        /// <summary>
        /// Returns true whatever it is given; the argument is not read.
        /// </summary>
        internal bool ReplaceLayerSetting(ConverterParameters col)
        {
            return true;
        }
    }

    /// <summary>
    /// 変換時のエラーの情報
    /// エラーコードを生成する
    /// </summary>
    public class ConverterExecuteErrorInfo
    {
        /// <summary>
        /// 正常終了
        /// </summary>
        public static readonly int NOERROR = 0;
        /// <summary>
        /// データ読込得の時のエラーコード
        /// </summary>
        public static readonly int ERROR_READ_CADDATA  = ConverterExecuteErrorInfo.NOERROR - 1000000;
        /// <summary>
        /// 編集情報読込得の時のエラーコード
        /// </summary>
        public static readonly int ERROR_READ_METADATA = ConverterExecuteErrorInfo.NOERROR - 2000000;
        /// <summary>
        /// 画像びファイル変換時のエラーコード
        /// </summary>
        public static readonly int ERROR_EXPORT_IMAGE  = ConverterExecuteErrorInfo.NOERROR - 3000000;
        /// <summary>
        /// アレana2ファイル変換時のエラーコード
        /// </summary>
        public static readonly int ERROR_EXPORT_ARENA2D= ConverterExecuteErrorInfo.NOERROR - 4000000;
        /// <summary>
        /// 読込処理の段階毎のエラー種類
        /// </summary>
        public enum ReadSteps
        {
            /// <summary>
            /// Step codes run from -1 to -9 in processing order, and SetReadErrorValue maps them to
            /// -101 through -109.
            /// </summary>
            Initialize       = -1,
            BuildPackageFail = -2,
            CreateCommandFail= -3,
            CreateImporterFail=-4,
            OpenImporterFail = -5,
            RegisterElementFail = -6,
            ImportLayerFail  = -7,
            CommitStorageFail= -8,
            TreatmentFail    = -9,
        }
        /// <summary>
        /// 読込処理の段階に応じたエラーコードを生成する
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public static int SetReadErrorValue(ReadSteps step)
        {
            // Example: OpenImporterFail (-5) gives -100 + -5 = -105, which Execute then turns into
            // -1000105 by adding ERROR_READ_CADDATA.
            int ret = -100 + (int)step;
            return ret;
        }

    }
    /// <summary>
    /// Cadデータを様々な形式でファイルを変換する。
    /// </summary>
    public class ConverterExecutioner
    {
        /// <summary>
        /// ファイルの型に応じた変換者を生成する。
        /// </summary>
        /// <param name="fType">ファイルの型</param>
        /// <returns>変換者</returns>
        private static iCadDataConverter factoryConverter(SourceFileType fType)
        {
            // Every type other than jww and dwg, ecd included, falls to ECDConverter, so the
            // result is never null.
            iCadDataConverter conv = null;
            switch (fType)
            {
                case SourceFileType.jww:
                    conv = new JWWConverter();
                    break;
                case SourceFileType.dwg:
                    conv = new DWGConverter();
                    break;
                case SourceFileType.ecd:
                default:
                    conv = new ECDConverter();
                    break;
            }
            return conv;
        }

        /// <summary>
        /// 各ファイルの変換を実行する
        /// </summary>
        /// <param name="configure">変換に必要な情報</param>
        /// <returns></returns>
        public static int Execute(ConverterConfiguration configure)
        {
            string errorStr1 = "";
            string errorStr2 = "";
            string errorStr3 = "";
            // Discards all three error texts and returns only the status code.
            return Execute(configure, ref errorStr1, ref errorStr2, ref errorStr3);
        }

        /// <summary>
        /// 各ファイルの変換を実行する
        /// </summary>
        /// <param name="configure">変換に必要な情報</param>
        /// <param name="errorStr1"></param>
        /// <param name="errorStr2"></param>
        /// <param name="errorStr3"></param>
        /// <returns></returns>
        public static int Execute(ConverterConfiguration configure,
                                        ref string errorStr1,
                                        ref string errorStr2,
                                        ref string errorStr3)
        {
            // An empty input path returns -1 as it is, outside every error band; a null configure
            // or InputFilePath throws on the Length access.
            int ret = -1;
            if (configure.InputFilePath.Length < 1) return ret;
            // Cadデータの変換元のクエリ
            SourceFileType ftype = PathUtility.QuerySourceFile(configure.InputFilePath);
            DrawerMetaDataParser mdp = null;
            if (configure.ConvertAttributePath.Length > 0)
            {
                // This first pass reads with a null model, so ParseDocument sends elements to the
                // configuration overload and only the LineTerm values are filled before the reader
                // receives configure.
                mdp = new DrawerMetaDataParser(ftype == SourceFileType.ecd);
                mdp.ReadMetaData(null, configure, configure.ConvertAttributePath);
            }
            MyModel visModel = new MyModel();

            iCadDataConverter loader=factoryConverter(ftype);

            if(loader!=null)
            {
                ret= loader.ReadData(configure.InputFilePath, visModel, configure,ref errorStr1);
            }
            // A negative read result keeps its own value inside the CAD-read band, e.g. -105
            // becomes -1000105; errorStr1 carries the reader's message.
            if (ret < 0)
            {
                ret = ret + ConverterExecuteErrorInfo.ERROR_READ_CADDATA;
                return ret;
            }

            if (mdp != null)
            {
                // The second pass has a null configuration. It clears and rebuilds the model's pen
                // colour, thickness and dash-style maps after loading, which replaces any entries
                // the reader put there. Parse and file errors leave Execute as exceptions, not as
                // a code.
                if (mdp.ReadMetaData(visModel, null, configure.ConvertAttributePath) == false)
                {
                    ret = ConverterExecuteErrorInfo.ERROR_READ_METADATA;
                    return ret;
                }
            }
            if (configure.IsImageExport)
            {
                // Runs only when IsImageExport is set; errorStr2 receives the message, and a
                // negative result is shifted into the -3000000 band.
                ret = VisualModelUtility.ExportBitmap(visModel, configure.OutputImageFilePath, ref errorStr2, 1024);
                if (ret < 0)
                {
                    ret = ret + ConverterExecuteErrorInfo.ERROR_EXPORT_IMAGE;
                    return ret;
                }
            }

            // The ArenaX2D file is written last, and only after every earlier stage succeeded; a
            // -202 or -203 from ExportArea2D becomes -4000202 or -4000203.
            ret = Arena2DProducer.ExportArea2D(configure.OutputDataPath, visModel, ref errorStr3);
            if (ret < 0)
            {
                ret = ret + ConverterExecuteErrorInfo.ERROR_EXPORT_ARENA2D;
                return ret;
            }

            return ConverterExecuteErrorInfo.NOERROR;
        }
    }
}
