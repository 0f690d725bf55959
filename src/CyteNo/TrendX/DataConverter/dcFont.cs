using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// フォント情報を記録する構造体
    /// </summary>
    [Serializable]
    public struct dcFont
    {
        /// <summary>
        /// フォント名の初期設定
        /// </summary>
        public const string DefaultFamilyName = "ＭＳ Ｐゴシック";

        /// <summary>
        /// フォント名
        /// </summary>
        public string FamilyName;

        /// <summary>
        /// 文字の大きさ[m]
        /// </summary>
        public double Size;

        /// <summary>
        /// 文字のスタイル
        /// </summary>
        public dcFontStyle Style;

        /// <summary>
        /// 文字の鉛直軸に対する相対的な伸び
        /// </summary>
        public double Stretch;

        /// <summary>
        /// 文字間の空きの大きさ[m]
        /// </summary>
        public double Spacing;

        /// <summary>
        /// 行間の大きさ[m]
        /// </summary>
        public double LineSpacing;

        /// <summary>
        /// 文字列の配置方向[rad]
        /// </summary>
        public double Orientation;

        /// <summary>
        /// 文字の色(0xAARRGGBB)
        /// </summary>
        public uint PenColor;

        public static string GetActualFamilyName(string familyName)
        {
            return !string.IsNullOrEmpty(familyName) ? familyName : ConverterParameters.b("", 12);
        }

        /// <summary>
        /// 実際に用いられるフォント名
        /// FamilyNameが省略されていれば既定のフォント名が返る
        /// </summary>
        public string ActualFamilyName
        {
            get { return GetActualFamilyName(FamilyName); }
        }

        public static double GetActualStretch(double stretch)
        {
            return stretch != 0.0 ? stretch : 1.0;
        }

        /// <summary>
        /// 実際に用いられる平体化率
        /// Stretchが省略されていれば1.0が返る
        /// </summary>
        public double ActualStretch
        {
            get { return GetActualStretch(Stretch); }
        }
    }
}
