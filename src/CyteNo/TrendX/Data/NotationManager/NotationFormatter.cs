using System.Globalization;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 表記が数値から作った文字列を整えます。
    /// </summary>
    internal static class NotationFormatter
    {
        /// <summary>
        /// 0 に丸められた負の値から符号を取ります。"-0.00" は "0.00" になります。
        /// </summary>
        public static string FormatResult(string result)
        {
            double value;
            if (result.StartsWith("-") && double.TryParse(result, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value == 0d)
                return result.Substring(1);
            return result;
        }

        /// <summary>
        /// 一周の中に収めた角度が丸めで 360 度になった場合に、0 度にします。"360.0" は "0.0" になります。
        /// </summary>
        public static string FormatAngle(string result)
        {
            double value;
            if (double.TryParse(result, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value == 360d)
                return "0" + result.Substring(3);
            return result;
        }
    }
}
