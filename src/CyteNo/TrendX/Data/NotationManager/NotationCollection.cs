using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 目的ごとの表記の一覧です。最初は状況に応じた既定の表記を持ちます。
    /// </summary>
    public sealed class NotationCollection : IEnumerable<KeyValuePair<NotationPurpose, Notation>>
    {
        private readonly Dictionary<NotationPurpose, Notation> items = new Dictionary<NotationPurpose, Notation>();

        public NotationCollection(NotationSituation situation)
        {
            foreach (NotationPurpose purpose in Enum.GetValues(typeof(NotationPurpose)))
            {
                this[purpose] = Notation.CreateDefaultNotation(situation, purpose);
            }
        }

        /// <summary>
        /// 目的の表記を取得または設定します。表記がなければ <c>null</c> です。
        /// </summary>
        public Notation this[NotationPurpose purpose]
        {
            get
            {
                Notation notation;
                items.TryGetValue(purpose, out notation);
                return notation;
            }
            set
            {
                if (value == null) items.Remove(purpose);
                else items[purpose] = value;
            }
        }

        public void CloneFrom(NotationCollection source)
        {
            items.Clear();
            foreach (var item in source.items)
            {
                items.Add(item.Key, item.Value.Clone());
            }
        }

        internal void Save(XmlWriter writer, string name)
        {
            writer.WriteStartElement(name);
            foreach (var item in items)
            {
                item.Value.WriteXml(writer, ElementNames.Notation, item.Key);
            }
            writer.WriteEndElement();
        }

        internal void Load(XmlReader reader)
        {
            items.Clear();
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return;
            }
            reader.ReadStartElement();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.Name != ElementNames.Notation)
                {
                    reader.Skip();
                    continue;
                }
                var notation = new Notation();
                NotationPurpose purpose;
                notation.ReadXml(reader, out purpose);
                this[purpose] = notation;
            }
            reader.ReadEndElement();
        }

        public IEnumerator<KeyValuePair<NotationPurpose, Notation>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
