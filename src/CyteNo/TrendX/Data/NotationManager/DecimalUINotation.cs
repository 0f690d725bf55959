/*
 * Formats a decimal value as fixed-point text with a chosen number of fraction digits, parses such
 * text back, and stores that digit count alongside the base notation's data. ToString can regulate
 * the value as an angle, then rounds it through the DecimalMeasure when one is set, then formats
 * it with the invariant culture. ToUniversal and IsCalculatable defer to the measure and fall back
 * when it is null. CloneCore, SaveCore and LoadCore each run the base step first and then handle
 * DecimalPlaces.
 */
using CyteNo.TrendX.Math.Geometry;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 表記の機能を小数表記として実装し、フィールドと方法を格納します。このクラスは継承できません。
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "変更は非常に強い影響があるので対応しない。")]
    public sealed class DecimalUINotation : UINotation
    {
        #region Fields
        /// <summary>
        /// Starts at 3 for instances built by the parameterless constructor; LoadCore resets it to
        /// 0 before reading, so a loaded instance does not inherit this default.
        /// </summary>
        private int decimalPlaces = 3;
        #endregion

        #region Constructors
        /// <summary>
        /// 指定された値を使用して、<see cref="CyteNo.TrendX.Data.NotationManager.DecimalUINotation"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="measure">表記に変換する対象を表す物理量の値。</param>
        /// <param name="decimalPlaces">小数第n位で丸めるための順位。</param>
        public DecimalUINotation(DecimalMeasure measure, int decimalPlaces)
            : base(measure)
        {
            // Assigned through the property so the 0 to 10 check also applies here; passing 11
            // throws ArgumentException from the constructor.
            DecimalPlaces = decimalPlaces;
        }

        /// <summary>
        /// <see cref="CyteNo.TrendX.Data.NotationManager.DecimalUINotation"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public DecimalUINotation() { }
        #endregion

        #region Properties
        /// <summary>
        /// 表記に変換する対象を表す物理量を取得または設定します。
        /// </summary>
        /// <value>表記に変換する対象を表す物理量。</value>
        public new DecimalMeasure Measure
        {
            // The cast throws InvalidCastException if the base holds a measure of another type;
            // null passes through.
            get { return (DecimalMeasure)base.Measure; }
            set { base.Measure = value; }
        }

        /// <summary>
        /// 小数第n位で丸めるための順位を取得または設定します。値は 0 以上 10 以下である必要があります。
        /// </summary>
        /// <value>小数第n位で丸めるための順位。</value>
        /// <exception cref="System.ArgumentException">指定した値が - 0 以上 10 以下ではありません。</exception>
        public int DecimalPlaces
        {
            get { return decimalPlaces; }
            set
            {
                // The range is inclusive: 0 and 10 are accepted, while -1 and 11 throw.
                if ((value < 0) || (10 < value)) throw new ArgumentException();
                decimalPlaces = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// <see cref="CyteNo.TrendX.Data.NotationManager.UINotation.Clone"/> メソッドで使用されるクラスの新しいインスタンスを作成します。
        /// </summary>
        /// <returns>このクラスの新しいインスタンス。</returns>
        protected override UINotation CreateInstance()
        {
            // Returns an instance with DecimalPlaces 3; CloneCore then overwrites that with the
            // source's value.
            return new DecimalUINotation();
        }

        /// <summary>
        /// <see cref="CyteNo.TrendX.Data.NotationManager.UINotation.Clone"/> メソッドによるプロパティ情報の複製を指定された元に基づいて行います。
        /// </summary>
        /// <param name="source">複製元のインスタンス。</param>
        protected override void CloneCore(UINotation source)
        {
            base.CloneCore(source);

            // Throws InvalidCastException when source is not a DecimalUINotation.
            var src = (DecimalUINotation)source;
            this.DecimalPlaces = src.DecimalPlaces;
        }

        /// <summary>
        /// 現在のオブジェクトを表す文字列に変換します。
        /// </summary>
        /// <param name="value">文字列に変換するオブジェクト。個別表記の値の型である必要があります。</param>
        /// <returns>現在のオブジェクトを表す文字列。</returns>
        public override string ToString(object value)
        {
            // Unboxing requires value to be a boxed double; a boxed int or decimal throws
            // InvalidCastException here and also at the format step below.
            if (RegulatesAngle) value = AngleType.Regulate((double)value);
            if (this.Measure != null)
            {
                // Rounding happens on the value before formatting, and the result must still unbox
                // as a double for the steps that follow.
                value = this.Measure.Round(this.DecimalPlaces, DecimalRounding.Round, value);
            }
            // With DecimalPlaces 2 this builds "f2", so 1.5 becomes "1.50" and 0 becomes "0.00";
            // the invariant culture keeps the decimal separator a period.
            var formatString = string.Format("f{0}", this.DecimalPlaces);
            var resultString = ((double)value).ToString(formatString, CultureInfo.InvariantCulture);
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
            // Without a measure the value is taken as already universal and is returned unchanged.
            if (this.Measure == null) return individualValue;
            return this.Measure.ToUniversal(individualValue);
        }

        /// <summary>
        /// 物理量の値が利用可能であるかどうかを示す値を取得します。
        /// </summary>
        /// <value><c>true</c> は物理量の値が利用可能です。<c>false</c> は物理量の値が利用不可能であることを示します。</value>
        public override bool IsCalculatable
        {
            get
            {
                // A notation with no measure is treated as calculatable.
                if (this.Measure == null) return true;
                return this.Measure.IsCalculatable;
            }
        }

        /// <summary>
        /// 十進数の文字列を読みます。
        /// </summary>
        protected override bool TryParseIndividual(string text, out object individualValue)
        {
            individualValue = null;
            double value;
            // NumberStyles.Float accepts surrounding whitespace, a leading sign, a decimal point
            // and an exponent, but no thousands separators. An infinite result is rejected, which
            // leaves individualValue null.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) || double.IsInfinity(value)) return false;
            individualValue = value;
            return true;
        }
        #endregion

        #region Implemented methods
        /// <summary>
        /// この <see cref="CyteNo.TrendX.Data.NotationManager.DecimalUINotation"/> クラスのインスタンスの情報を XML Schema (XSD) 次世代の要素として書き出します。
        /// </summary>
        /// <param name="writer"><see cref="CyteNo.TrendX.Data.NotationManager.DecimalUINotation"/> クラスの内容を書き出す対象となる <see cref="System.Xml.XmlWriter"/> クラスのインスタンス。</param>
        protected override void SaveCore(XmlWriter writer)
        {
            base.SaveCore(writer);

            // Zero is omitted rather than written; LoadCore resets to 0 before reading attributes,
            // so a missing attribute restores exactly this value.
            if (this.DecimalPlaces != 0)
            {
                writer.WriteAttributeString(ElementNames.DecimalPlaces, this.DecimalPlaces.ToString());
            }
        }

        /// <summary>
        /// <see cref="CyteNo.TrendX.Data.NotationManager.DecimalUINotation"/> クラスを XML Schema (XSD) 次世代の要素から読み込みます。
        /// </summary>
        /// <param name="reader"><see cref="CyteNo.TrendX.Data.NotationManager.DecimalUINotation"/> クラスの内容を含む <see cref="System.Xml.XmlReader"/> クラスのインスタンス。</param>
        protected override void LoadCore(XmlReader reader)
        {
            base.LoadCore(reader);

            // Reset first so that an element without the attribute yields 0 instead of whatever
            // value the instance held before.
            this.DecimalPlaces = 0;

            var nameTable = reader.NameTable;
            // Add returns the atomized instance from the reader's name table, which is why
            // reader.Name can be compared by reference below.
            var attributeNameName = nameTable.Add(ElementNames.DecimalPlaces);
            while (true)
            {
                // 属性がなくなったら終了
                if (!reader.MoveToNextAttribute()) break;

                // プロパティの確認
                if ((object)reader.Name == (object)attributeNameName)
                {
                    int tempDecimalPlaces;
                    // Text that is not an integer is ignored and the value stays 0. An integer
                    // outside 0 to 10 reaches the setter and throws ArgumentException.
                    if (int.TryParse(reader.Value, out tempDecimalPlaces))
                    {
                        this.DecimalPlaces = tempDecimalPlaces;
                    }
                }
            }
            // Moves the reader from the last attribute back to the element so the caller can
            // continue with its content.
            reader.MoveToElement();
        }
        #endregion
    }
}
