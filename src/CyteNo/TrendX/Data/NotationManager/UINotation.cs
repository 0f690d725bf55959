using System;
using System.Xml;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 値を入力する欄の表記を表します。標準単位の値を文字列にし、入力された文字列を標準単位の値に戻します。
    /// </summary>
    public abstract class UINotation
    {
        #region Fields
        private Measure measure;
        private bool regulatesAngle;
        #endregion

        /// <summary>
        /// 入力できないことを表す表記です。
        /// </summary>
        public static readonly UINotation Disable = new DecimalUINotation();

        #region Constructors
        protected UINotation()
        {
        }

        protected UINotation(Measure measure)
        {
            this.measure = measure;
        }
        #endregion

        #region Properties
        /// <summary>
        /// 表記に変換する対象を表す物理量を取得または設定します。
        /// </summary>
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

        /// <summary>
        /// 物理量の値が利用可能であるかどうかを示す値を取得します。
        /// </summary>
        public abstract bool IsCalculatable { get; }
        #endregion

        #region Methods
        public UINotation Clone()
        {
            var result = this.CreateInstance();
            result.CloneCore(this);
            return result;
        }

        protected abstract UINotation CreateInstance();

        protected virtual void CloneCore(UINotation source)
        {
            this.Measure = source.Measure;
            this.RegulatesAngle = source.RegulatesAngle;
        }

        /// <summary>
        /// 標準単位の値を表す文字列に変換します。
        /// </summary>
        public abstract string ToString(object value);

        /// <summary>
        /// 個別表記の値を標準単位の値に変換します。
        /// </summary>
        public abstract object ToUniversal(object individualValue);

        /// <summary>
        /// 入力された文字列を読み、標準単位の値を返します。値を表さない文字列は受け付けません。
        /// </summary>
        /// <returns>値を読めた場合は <c>true</c>。</returns>
        public bool TryParse(string text, out object value)
        {
            object individualValue;
            if (text == null || !this.TryParseIndividual(text.Trim(), out individualValue))
            {
                value = null;
                return false;
            }
            value = this.ToUniversal(individualValue);
            return true;
        }

        /// <summary>
        /// 文字列を個別表記の値として読みます。
        /// </summary>
        protected abstract bool TryParseIndividual(string text, out object individualValue);
        #endregion

        #region Implemented methods
        protected virtual void SaveCore(XmlWriter writer)
        {
            var measureLabel = Measures.GetLabel(this.Measure);
            if (measureLabel != null) writer.WriteAttributeString(ElementNames.Measure, measureLabel);
            if (this.RegulatesAngle) writer.WriteAttributeString(ElementNames.RegulatesAngle, XmlConvert.ToString(true));
        }

        /// <summary>
        /// 属性を読みます。読み終えると要素に戻ります。
        /// </summary>
        protected virtual void LoadCore(XmlReader reader)
        {
            this.Measure = null;
            this.RegulatesAngle = false;
            while (reader.MoveToNextAttribute())
            {
                if (reader.Name == ElementNames.Measure) this.Measure = Measures.GetInstance(reader.Value);
                else if (reader.Name == ElementNames.RegulatesAngle) this.RegulatesAngle = XmlConvert.ToBoolean(reader.Value);
            }
            reader.MoveToElement();
        }

        internal void Save(XmlWriter writer, string name)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString(ElementNames.Kind, this.GetType().Name);
            this.SaveCore(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// 要素から表記を作成し、要素を読み終えます。種類が分からなければ <c>null</c> を返します。
        /// </summary>
        internal static UINotation Create(XmlReader reader)
        {
            UINotation result = null;
            var kind = reader.GetAttribute(ElementNames.Kind);
            if (kind == typeof(DecimalUINotation).Name) result = new DecimalUINotation();
            else if (kind == typeof(SexagesimalUINotation).Name) result = new SexagesimalUINotation();
            if (result != null) result.LoadCore(reader);
            reader.Skip();
            return result;
        }
        #endregion
    }
}
