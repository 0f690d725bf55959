/*
 * Creates a conversion command by assembly and class name and runs it as an import or an export
 * while reporting to an optional progress helper. CreateCommand must be called first, because it
 * fills the two fields that both Execute methods read. ExecuteImport checks for abort before and
 * after parameter parsing, and it returns null when the run is aborted or when parsing fails.
 * ExecuteExport sets progress messages but never checks for abort.
 */
namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// コンバータのエントリポイント。
    /// </summary>
    public class ConverterPackage
    {
        /// <summary>
        ///実行をするモジュールを作ります
        /// </summary>
        /// <param name="assemblyName">アセンブリ名</param>
        /// <param name="className">クラス名</param>
        /// <param name="progHelper">進捗バーのインターフェース</param>
        public void CreateCommand(string assemblyName, string className, IProgressHelper progHelper)
        {
            // The helper is kept so that the Execute methods report to and poll the same progress
            // object the command was built with; it may be null, and every use below checks for
            // that.
            m_Progress = progHelper;
            // The progress helper goes in as the only element of the argument array. The `as` cast
            // yields null when the created object is not an AbstractCommand, and both Execute
            // methods call m_Command without a null check.
            m_Command = dcAssemblyManager.CreateInstance(assemblyName, className, new object[] { m_Progress }) as AbstractCommand;
        }
        /// <summary>
        /// モジュールの実行を行います
        /// </summary>
        /// <param name="param">パラメータ</param>
        /// <returns>インポートの実行結果</returns>
        public ImportTools ExecuteImport(ConverterParameters param)
        {
            try
            {
                // The first abort check runs before parsing, so a cancel that was already
                // requested stops the run before the parameters are touched.
                if (null != m_Progress)
                {
                    m_Progress.SetMessage(ConverterParameters.t(""));
                    if (m_Progress.CheckAbort())
                    {
                        m_Progress.SetMessage(ConverterParameters.t(""));
                        return null;
                    }
                }
                // A false result from parsing ends the import with null, the same value an abort
                // returns, so callers cannot tell the two cases apart from the return value.
                if (m_Command.ParseParameters(param))
                {
                    if (null != m_Progress)
                    {
                        m_Progress.SetMessage(ConverterParameters.t(""));
                        // The second abort check sits between parsing and import, so a cancel
                        // requested during parsing skips GetImportTools.
                        if (m_Progress.CheckAbort())
                        {
                            m_Progress.SetMessage(ConverterParameters.t(""));
                            return null;
                        }
                    }
                    return m_Command.GetImportTools();
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// モジュールの実行を行います
        /// </summary>
        /// <param name="param">パラメータ</param>
        /// <returns>エクスポートした結果</returns>
        public ExportTools ExecuteExport(ConverterParameters param)
        {
            try
            {
                if (null != m_Progress)
                {
                    // Export only posts messages here and never polls CheckAbort, so it cannot be
                    // cancelled from this method.
                    m_Progress.SetMessage(ConverterParameters.t(""));
                }
                m_Command.ParseParameters(param);
                if (null != m_Progress)
                {
                    m_Progress.SetMessage(ConverterParameters.t(""));
                }
                return m_Command.GetExportTools();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// コマンド
        /// </summary>
        private AbstractCommand m_Command;
        /// <summary>
        /// 進捗バーのインターフェース
        /// </summary>
        private IProgressHelper m_Progress;
    }
}
