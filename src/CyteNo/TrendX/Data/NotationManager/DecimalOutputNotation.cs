using System;
using System.Globalization;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 小数で出力する表記を表します。このクラスは継承できません。
    /// </summary>
    public sealed class DecimalOutputNotation : OutputNotation
    {
        private int decimalPlaces = 3;
        private bool addsMeasure;

        public new DecimalMeasure Measure
        {
            get { return (DecimalMeasure)base.Measure; }
            set { base.Measure = value; }
        }

        /// <summary>
        /// 小数第n位で丸めるための順位を取得または設定します。
        /// </summary>
        public int DecimalPlaces
        {
            get { return decimalPlaces; }
            set { decimalPlaces = value; }
        }

        /// <summary>
        /// 数値に単位記号を付けるかどうかを取得または設定します。
        /// </summary>
        public bool AddsMeasure
        {
            get { return addsMeasure; }
            set { addsMeasure = value; }
        }

        public override string ToString(object value)
        {
            var number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (RegulatesAngle) number = AngleType.Regulate(number);
            if (this.Measure != null) number = (double)this.Measure.Round(this.DecimalPlaces, DecimalRounding.Round, number);
            var resultString = number.ToString("f" + this.DecimalPlaces, CultureInfo.InvariantCulture);
            if (RegulatesAngle) resultString = NotationFormatter.FormatAngle(resultString);
            resultString = NotationFormatter.FormatResult(resultString);
            if (this.AddsMeasure && this.Measure != null) resultString = this.Measure.AddSymbol(resultString);
            return resultString;
        }

        protected override void SaveCore(XmlWriter writer)
        {
            base.SaveCore(writer);
            writer.WriteAttributeString(ElementNames.DecimalPlaces, XmlConvert.ToString(this.DecimalPlaces));
            if (this.AddsMeasure) writer.WriteAttributeString(ElementNames.AddsMeasure, XmlConvert.ToString(true));
        }

        protected override void LoadAttribute(string name, string value)
        {
            base.LoadAttribute(name, value);
            if (name == ElementNames.DecimalPlaces) this.DecimalPlaces = XmlConvert.ToInt32(value);
            else if (name == ElementNames.AddsMeasure) this.AddsMeasure = XmlConvert.ToBoolean(value);
        }
    }
}
