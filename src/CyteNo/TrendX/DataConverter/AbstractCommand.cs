namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 変換コマンドの抽象クラスです
    /// </summary>
    public abstract class AbstractCommand
    {
        /// <summary>
        /// パラメータの妥当性チェックと変換を行います
        /// </summary>
        /// <param name="parametervalues">パラメータ</param>
        /// <returns>処理か成功か失敗か</returns>
        public abstract bool ParseParameters(ConverterParameters parametervalues);
        /// <summary>
        /// インポートを実行します
        /// </summary>
        /// <returns>インポートしたデータ</returns>
        public abstract ImportTools GetImportTools();
        /// <summary>
        /// エクスポートを実行します
        /// </summary>
        /// <returns>エクスポートしたデータ</returns>
        public abstract ExportTools GetExportTools();
        /// <summary>
        /// コンストラクタです。AbstractCommandクラスのサブクラスはコンストラクタで引数に進捗バーのインターフェースを取らなければなりません。
        /// </summary>
        /// <param name="progressHelper"></param>
        public AbstractCommand(IProgressHelper progressHelper)
        {
        }
    }
}
