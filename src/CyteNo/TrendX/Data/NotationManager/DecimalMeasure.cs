using System;
using System.Globalization;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 十進数で表す単位を表します。このクラスは継承できません。
    /// </summary>
    public sealed class DecimalMeasure : Measure
    {
        private readonly double scale;
        private readonly bool isReciprocal;
        private readonly string format;

        /// <param name="scale">この単位の 1 が表す標準単位の値。</param>
        /// <param name="isReciprocal"><c>true</c> の場合、この単位の値は <paramref name="scale"/> を標準単位の値で割った値です。</param>
        /// <param name="format">単位記号を付ける書式。{0} に数値が入ります。</param>
        internal DecimalMeasure(MeasureType measureType, string name, double scale, bool isReciprocal, string format)
            : base(measureType, name)
        {
            this.scale = scale;
            this.isReciprocal = isReciprocal;
            this.format = format;
        }

        /// <summary>
        /// 逆数で表す単位の値は足し引きできないので、計算には使えません。
        /// </summary>
        public override bool IsCalculatable
        {
            get { return !isReciprocal; }
        }

        /// <summary>
        /// 標準単位の値をこの単位に変換し、小数第 <paramref name="decimalPlaces"/> 位に丸めます。
        /// </summary>
        public object Round(int decimalPlaces, DecimalRounding rounding, object value)
        {
            return System.Math.Round((double)ToIndividualCore(value), decimalPlaces, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 数値の文字列に単位記号を付けます。
        /// </summary>
        public string AddSymbol(string number)
        {
            return string.Format(CultureInfo.InvariantCulture, format, number);
        }

        protected override object ToIndividualCore(object value)
        {
            var universal = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return isReciprocal ? scale / universal : universal / scale;
        }

        protected override object ToUniversalCore(object value)
        {
            var individual = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return isReciprocal ? scale / individual : individual * scale;
        }
    }
}
