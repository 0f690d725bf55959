/*
 * Reads a DWG file into a model through a command class loaded by assembly and class name.
 * ReadData fixes those names and calls ReadCore. ReadCore builds the import parameters and creates
 * the command package, then streams the imported elements into a DerivedStorage and commits them
 * to the model. For the DWG import command it also sets the effective area and scale and inserts
 * images. ReadCore sets its return code before each step, so a thrown exception reports the step
 * that was running.
 */
using System;
using CyteNo.TrendX.DataConverter.Derived.Data;
using System.IO;
using System.Reflection;
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.DataConverter.Executioner
{
    /// <summary>
    /// DWGファイルをマネジメントソフトの描画形式に変換する
    /// </summary>
    internal class DWGConverter : ForignCadDataHolder, iCadDataConverter
    {
        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        /// <param name="model">dcModelが格納されたVisualModelのModel</param>
        /// <param name="inputPath">入力パス</param>
        /// <param name="commandAssemblyWithoutDll">コマンドクラスがあるAssembly名</param>
        /// <param name="commandClassName">コマンドクラスの名前空間を含む</param>
        /// <param name="config">変換情報</param>
        /// <param name="errorStr">エラー文字列</param>
        /// <returns>変換状態コード</returns>
        [System.Reflection.Obfuscation]
        private int ReadCore(Model model, string inputPath, string commandAssemblyWithoutDll, string commandClassName, ConverterConfiguration config, ref string errorStr)
        {
            // ret always names the step about to run, and the catch block returns it, so each
            // assignment below has to come before the step it labels.
            int ret = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.Initialize);
            errorStr = "";
            try
            {
                // 変換作業領域（データを蓄積したり相互リンクを解決する）
                DerivedStorage storage = new DerivedStorage(model);
                {
                    //ここは開いたときにだけ使われる
                    NavigateConvertingSituation func = null;

                    //変換の指示
                    ConverterParameters conv = ConverterParamtersUtility.PrepareParameters(func, inputPath, storage, config);
                    // The null func above makes PrepareParameters choose AppendAll layer
                    // conversion.
                    conv.IsReadAsTemplate = false;
                    
                    ret = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.BuildPackageFail);
                    ConverterPackage pkg = new ConverterPackage();

                    ret = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.CreateCommandFail);
                    // ".dll" is appended here, so callers pass the assembly name without the
                    // extension.
                    pkg.CreateCommand(commandAssemblyWithoutDll + ".dll", commandClassName, null);

                    ret = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.CreateImporterFail);
                    // The using block disposes the importer on every exit, including the early
                    // returns and a throw during element registration.
                    using (ImportTools importer = pkg.ExecuteImport(conv))
                    {
                        // A null importer returns CreateImporterFail (-104); a failed Open returns
                        // -105 directly instead of through ret.
                        if (importer == null) return ret;
                        if (!importer.Open())
                        {
                            return ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.OpenImporterFail);
                        }

                        //レイヤー備考までを読み込むにはここの前に入れておく
                        ret = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.ImportLayerFail);

                        // The ImportLayerFail value set just above is replaced at once, so an
                        // exception while registering elements reports RegisterElementFail (-106).
                        ret = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.RegisterElementFail);
                        foreach (dcElement element in importer.Elements())
                        {
                            storage.Register(element);
                        }
                        importer.Close();
                    }

                    ret = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.CommitStorageFail);
                    // The argument is this same storage, set as conv.Model by PrepareParameters;
                    // the commit runs only after every element is registered and the importer is
                    // closed.
                    storage.Commit(conv.Model);
                    ret = ConverterExecuteErrorInfo.SetReadErrorValue(ConverterExecuteErrorInfo.ReadSteps.TreatmentFail);
                    // ReadData passes exactly this class name, so reads through it always run the
                    // area, scale and image steps after the commit.
                    if (commandClassName.Equals("CyteNo.TrendX.DataConverter.Command.DwgImportCommand"))
                    {
                        VisualModelUtility.SetEffectiveAreaAndScale(model, conv);
                        //画像を挿入
                        ImageUtility.InsertImageElement(model, conv);
                    }

                }
            }
            catch (Exception ex)
            {
                // Only the message and stack trace are kept; the return value is the step code
                // held in ret, e.g. -103 if CreateCommand threw.
                errorStr = ex.Message + "\r\n" + ex.StackTrace;
                return ret;
            }
            return ConverterExecuteErrorInfo.NOERROR;
        }

        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        /// <param name="path">読込ファイルのパス</param>
        /// <param name="model">dcModelが格納されたVisualModelのModel</param>
        /// <param name="config">変換情報</param>
        /// <param name="errorStr">エラー文字列</param>
        /// <returns>変換状態コード</returns>
        public int ReadData(string path, Model model, ConverterConfiguration config, ref string errorStr)
        {
            string caller = Path.GetExtension(path).ToLower();
            string inClass = "CyteNo.TrendX.DataConverter.Command.DwgImportCommand";
            // The assembly resolves to CyteNo.TrendX.DataConverter.Command.Dwg.dll, and path is
            // passed on unchanged as the input path.
            int ret = this.ReadCore(model, path, "CyteNo.TrendX.DataConverter.Command.Dwg", inClass,config,ref errorStr);
            return ret;
        }



        /// <summary>
        /// あらかじめ与えられたデフォルトのレイヤセットからレイヤーの挿入を行う。
        /// 層切りコマンドにおいて実行される
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool AppliedPredefinedLayerSetting(ConverterParameters col)
        {
            // Returns true in every case, because the try body only sets the flag.
            bool loadsucceed = false;
            try
            {
                loadsucceed = true;
            }
            catch (Exception)
            {
                loadsucceed = false;
            }

            return loadsucceed;
        }


    }
}
