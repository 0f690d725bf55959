using System;
using System.Xml;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 値を出力する時の表記を表します。標準単位の値を文字列にします。
    /// </summary>
    public abstract class OutputNotation
    {
        private Measure measure;
        private bool regulatesAngle;

        /// <summary>
        /// 表記が決められていない目的に使われる、単位を変換しない表記です。
        /// </summary>
        public static readonly OutputNotation None = new DecimalOutputNotation();

        public Measure Measure
        {
            get { return measure; }
            set { measure = value; }
        }

        /// <summary>
        /// 角度を一周の中に収めて表記するかどうかを取得または設定します。
        /// </summary>
        public bool RegulatesAngle
        {
            get { return regulatesAngle; }
            set { regulatesAngle = value; }
        }

        public OutputNotation Clone()
        {
            var result = (OutputNotation)this.MemberwiseClone();
            return result;
        }

        /// <summary>
        /// 標準単位の値を表す文字列に変換します。
        /// </summary>
        public abstract string ToString(object value);

        protected virtual void SaveCore(XmlWriter writer)
        {
            var measureLabel = Measures.GetLabel(this.Measure);
            if (measureLabel != null) writer.WriteAttributeString(ElementNames.Measure, measureLabel);
            if (this.RegulatesAngle) writer.WriteAttributeString(ElementNames.RegulatesAngle, XmlConvert.ToString(true));
        }

        protected virtual void LoadAttribute(string name, string value)
        {
            if (name == ElementNames.Measure) this.Measure = Measures.GetInstance(value);
            else if (name == ElementNames.RegulatesAngle) this.RegulatesAngle = XmlConvert.ToBoolean(value);
        }

        internal void WriteXml(XmlWriter writer, string name)
        {
            writer.WriteStartElement(name);
            this.SaveCore(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// 要素から表記を作成し、要素を読み終えます。
        /// </summary>
        internal static OutputNotation ReadXml(XmlReader reader)
        {
            var result = new DecimalOutputNotation();
            while (reader.MoveToNextAttribute())
            {
                result.LoadAttribute(reader.Name, reader.Value);
            }
            reader.MoveToElement();
            reader.Skip();
            return result;
        }
    }
}
