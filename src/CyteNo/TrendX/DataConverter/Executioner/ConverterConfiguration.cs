namespace CyteNo.TrendX.DataConverter.Executioner
{
    /// <summary>
    /// 変換に必要な情報
    /// </summary>
    public class ConverterConfiguration
    {
        /// <summary>
        /// レイヤー最小値
        /// </summary>
        public short MinLayer = -1;
        /// <summary>
        /// レイヤー最大値
        /// </summary>
        public short MaxLayer = -1;
        /// <summary>
        /// ペン最小値
        /// </summary>
        public short MinPenNo = -1;
        /// <summary>
        /// ペン最大値
        /// </summary>
        public short MaxPenNo = -1;

        /// <summary>
        /// 入力パス
        /// </summary>
        public string InputFilePath = "";
        /// <summary>
        /// 設定属性の入力元
        /// </summary>
        public string ConvertAttributePath = "";
        /// <summary>
        /// アレナX2Dの出力パス
        /// </summary>
        public string OutputDataPath = "";
        /// <summary>
        /// 画像ファイルの出力パス
        /// </summary>
        public string OutputImageFilePath = "";

        /// <summary>
        /// 端コロの半径
        /// </summary>
        public double LineTermRadius;
        /// <summary>
        /// 端コロの長さ
        /// </summary>
        public double LineTermLength;
        /// <summary>
        /// 端コロの角度
        /// </summary>
        public double LineTermAngle;
        /// <summary>
        /// 端コロの距離
        /// </summary>
        public double LineTermDistance;

        /// <summary>
        /// 画像ファイルのエクスポートの有無
        /// </summary>
        public bool IsImageExport;
        /// <summary>
        /// DWG読込時のプログレスバーの表示・非表示のフラグ
        /// trueで非表示
        /// falseで表示
        /// </summary>
        public bool HideDwgProgress = true;

    }
}
