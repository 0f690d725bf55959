/*
 * Reads a JW_ drawing into a VisualModel using the JwwImportCommand loaded from the Jww command
 * assembly. ReadCore gets its base parameters from ConverterParamtersUtility.PrepareParameters and
 * sets a few JW_-specific options. It then streams the imported elements into a DerivedStorage and
 * commits them. Afterwards VisualModelUtility sets the home area and root scale, and ImageUtility
 * inserts raster images. Each failure returns the ConverterExecuteErrorInfo code for the stage
 * reached, with the exception text in errorStr.
 */
using System;
using System.IO;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D;
using CyteNo.TrendX.DataConverter.Derived.Data;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using CyteNo.TrendX.VisualModel.Base2D;


namespace CyteNo.TrendX.DataConverter.Executioner
{
    class JWWConverter : ForignCadDataHolder, iCadDataConverter
    {

        #region プライベートメソッド
        /// <summary>
        /// 	test入力用データ読込
        /// </summary>
        /// <param name="model">VisualModel</param>
        /// <param name="errorStr">エラー時に返されるエラー文字列</param>
        /// <param name="inputPath">JW_ ファイル名(フルパス)</param>
        /// <returns>正常ならば NOERROR</returns>
        [System.Reflection.Obfuscation(Feature = "virtualization", Exclude = false)]
        private int ReadCore(VisualModel.Model model, string inputPath,
                                    string commandAssemblyWithoutDll,
                                    string commandClassName, ConverterConfiguration config,
                                    ref string errorStr)
        {
            // step always holds the code for the current stage, and the catch returns it. An
            // exception from Commit therefore yields the CommitStorageFail value.
            int step = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.Initialize);

            errorStr = "";
            try
            {
                DerivedStorage stg = new DerivedStorage(model);

                // No converting situation is supplied, so PrepareParameters receives null for it.
                NavigateConvertingSituation situation = null;

                // JW_ファイル読込設定
                ConverterParameters parameters = ConverterParamtersUtility.PrepareParameters
                    (situation,inputPath, stg,config);

                // The file is read as a normal drawing rather than a template, invisible JW_
                // layers are included, and layer numbers are adjusted.
                parameters.IsReadAsTemplate = false;
                parameters.LayerGroupImportConversion = ImportItemType.Append;
                parameters.IsJwwReadInvisibleLayer = true;
                parameters.IsAdjustLayer = true;

                // JW_ファイル読込を実行
                step = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.BuildPackageFail);
                ConverterPackage import = new ConverterPackage();
                step = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.CreateCommandFail);
                import.CreateCommand(
                        commandAssemblyWithoutDll + ".dll",
                        commandClassName,
                        null);
                step = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.CreateImporterFail);
                // A null importer returns the CreateImporterFail code set just above, and a failed
                // Open returns OpenImporterFail. Both returns leave the using block, so the import
                // tools are still disposed.
                using (ImportTools import_tools = import.ExecuteImport(parameters))
                {
                    if (import_tools == null)
                    {
                        return step;
                    }

                    // 読み出しの実行
                    if (!import_tools.Open())
                    {
                        return ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.OpenImporterFail);
                    }

                    foreach (dcElement el in import_tools.Elements())
                    {
                        stg.Register(el);
                    }

                    import_tools.Close();
                }


                // データの入れ替えを実行
                step = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.CommitStorageFail);
                // Registered elements reach the model only at this point, and a throw here returns
                // CommitStorageFail.
                stg.Commit(parameters.Model);

               
                step = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.TreatmentFail);
                // 有効エリアを設定
                if (commandClassName.Equals("CyteNo.TrendX.DataConverter.Command.JwwImportCommand"))
                {
                    VisualModelUtility.SetEffectiveAreaAndScale(model, parameters);
                    ImageUtility.InsertImageElement(model, parameters);
                }
            }
            catch (Exception excp)
            {
                errorStr = excp.Message + "\r\n" + excp.StackTrace;
                return step;
            }

            return ConverterExecuteErrorInfo.NOERROR;

        }
        #endregion

        #region iCADDataConverterの実装
        /// <summary>
        /// Every path is sent to the JW_ command, because the extension is not checked before
        /// ReadCore is called.
        /// </summary>
        public int ReadData(string path, VisualModel.Model model,
                            ConverterConfiguration config, ref string errorStr)
        {
            string ext = Path.GetExtension(path).ToLower();
            string commandClass = "CyteNo.TrendX.DataConverter.Command.JwwImportCommand";

            int ret = ReadCore(model, path, "CyteNo.TrendX.DataConverter.Command.Jww",
                                              commandClass,
                                              config,
                                              ref errorStr);
            return ret;

        }

        /// <summary>
        /// Always returns true, because nothing inside the try can throw.
        /// </summary>
        public bool AppliedPredefinedLayerSetting(ConverterParameters col)
        {
            bool blnRet = false;
            try
            {
                blnRet = true;
            }
            catch (Exception)
            {
                blnRet = false;
            }
            return blnRet;
        }
        #endregion
    }
}
