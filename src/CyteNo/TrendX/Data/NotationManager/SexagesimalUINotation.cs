/*
 * Shows a value in packed degrees-minutes-seconds form and reads such packed numbers back as
 * decimal degrees. ToString can regulate the value as an angle, then converts it through the
 * SexagesimalMeasure's MinutesAndSecondsToDecimal when a measure is set, then pads the whole part
 * to six digits. TryParseIndividual does the reverse unpacking itself without consulting the
 * measure. IsCalculatable reports false whatever the measure is.
 */
using CyteNo.TrendX.Math.Geometry;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 表記の機能を六十進法表記として実装し、フィールドと方法を格納します。このクラスは継承できません。
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "変更は非常に強い影響があるので対応しない。")]
    public sealed class SexagesimalUINotation : UINotation
    {
        /// <summary>
        /// 指定された値を使用して、<see cref="CyteNo.TrendX.Data.NotationManager.SexagesimalUINotation"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="measure">表記に変換する対象を表す物理量の値。</param>
        public SexagesimalUINotation(SexagesimalMeasure measure)
            : base(measure)
        {
        }

        /// <summary>
        /// <see cref="CyteNo.TrendX.Data.NotationManager.SexagesimalUINotation"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public SexagesimalUINotation()
        {
        }

        /// <summary>
        /// 表記に変換する対象を表す物理量を取得または設定します。
        /// </summary>
        /// <value>表記に変換する対象を表す物理量。</value>
        public new SexagesimalMeasure Measure
        {
            // Throws InvalidCastException when the base holds a measure of another type; null
            // passes through.
            get { return (SexagesimalMeasure)base.Measure; }
            set { base.Measure = value; }
        }

        /// <summary>
        /// <see cref="CyteNo.TrendX.Data.NotationManager.UINotation.Clone"/> メソッドで使用されるクラスの新しいインスタンスを作成します。
        /// </summary>
        /// <returns>このクラスの新しいインスタンス。</returns>
        protected override UINotation CreateInstance()
        {
            return new SexagesimalUINotation();
        }

        /// <summary>
        /// 現在のオブジェクトを表す文字列に変換します。
        /// </summary>
        /// <param name="value">文字列に変換するオブジェクト。個別表記の値の型である必要があります。</param>
        /// <returns>現在のオブジェクトを表す文字列。</returns>
        public override string ToString(object value)
        {
            // value must be a boxed double, as the later cast to double also requires.
            if (RegulatesAngle) value = AngleType.Regulate((double)value);
            if (this.Measure != null)
            {
                value = this.Measure.MinutesAndSecondsToDecimal(value);
            }
            // The three sections cover positive, negative and zero values. 123015.4 gives
            // "123015.4" and 5 gives "000005". -5 gives "-000005", with the minus sign coming from
            // the literal in the second section. 0 gives "000000".
            var formatString = "{0:000000.#;-000000.#;000000}";
            var resultString = string.Format(CultureInfo.InvariantCulture, formatString, (double)value);
            if (RegulatesAngle) resultString = NotationFormatter.FormatAngle(resultString);
            return NotationFormatter.FormatResult(resultString);
        }

        /// <summary>
        /// 個別表記から、単位付けされた物理量の値に変換します。個別表記の値の型である必要があります。
        /// </summary>
        /// <param name="individualValue">個別表記で表される物理量の値。</param>
        /// <returns><see cref="CyteNo.TrendX.Data.NotationManager.UINotation.Measure"/> プロパティによる物理量を標準単位とした場合の値。</returns>
        public override object ToUniversal(object individualValue)
        {
            if (this.Measure == null) return individualValue;
            return this.Measure.ToUniversal(individualValue);
        }

        /// <summary>
        /// 物理量の値が利用可能であるかどうかを示す値を取得します。
        /// </summary>
        /// <value><c>true</c> は物理量の値が利用可能です。<c>false</c> は物理量の値が利用不可能であることを示します。</value>
        public override bool IsCalculatable
        {
            // Always false, even when a measure is set.
            get { return false; }
        }

        /// <summary>
        /// 度、2 桁の分、2 桁の秒を続けた数を度単位の値として読みます。123015 は 12 度 30 分 15 秒です。分または秒が 60 以上の文字列は受け付けません。
        /// </summary>
        protected override bool TryParseIndividual(string text, out object individualValue)
        {
            individualValue = null;
            double packed;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out packed)) return false;
            // Unpacking works on the magnitude and the sign is restored at the end, so -123015
            // yields about -12.5042.
            var magnitude = System.Math.Abs(packed);
            // For 123015, degrees is floor(12.3015) = 12, minutes is floor(3015 / 100) = 30 and
            // seconds is 15, giving 12 + 30/60 + 15/3600 ≈ 12.5042. A fractional input keeps its
            // fraction in the seconds, so 123015.5 gives 15.5 seconds.
            var degrees = System.Math.Floor(magnitude / 10000d);
            var minutes = System.Math.Floor((magnitude - degrees * 10000d) / 100d);
            var seconds = magnitude - degrees * 10000d - minutes * 100d;
            // 126000 gives 60 minutes and 123075 gives 75 seconds, so both are rejected and
            // individualValue is left null.
            if (minutes >= 60d || seconds >= 60d) return false;
            var value = degrees + minutes / 60d + seconds / 3600d;
            individualValue = packed < 0 ? -value : value;
            return true;
        }
    }
}
