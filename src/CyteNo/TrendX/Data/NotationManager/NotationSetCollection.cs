using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 状況ごとの表記集合の一覧です。最初は表記管理の各状況に既定の表記集合を持ちます。
    /// </summary>
    public sealed class NotationSetCollection : IEnumerable<NotationSet>
    {
        public static readonly string SerializeName = "NotationSets";

        private readonly NotationManager manager;
        private readonly List<NotationSet> items = new List<NotationSet>();

        public NotationSetCollection(NotationManager manager)
        {
            this.manager = manager;
            foreach (var situation in manager.Situations)
            {
                items.Add(new NotationSet(situation));
            }
        }

        /// <summary>
        /// 状況の表記集合を取得します。なければ <c>null</c> です。
        /// </summary>
        public NotationSet this[NotationSituation situation]
        {
            get { return items.FirstOrDefault(item => item.Situation == situation); }
        }

        public void Add(NotationSet notationSet)
        {
            items.Add(notationSet);
        }

        public bool Remove(NotationSet notationSet)
        {
            return items.Remove(notationSet);
        }

        public void CloneCore(NotationSetCollection source)
        {
            items.Clear();
            items.AddRange(source.items.Select(item => item.Clone()));
        }

        internal void Save(XmlWriter writer, string name)
        {
            writer.WriteStartElement(name);
            foreach (var item in items)
            {
                item.Save(writer, ElementNames.NotationSet);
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
                if (reader.Name != ElementNames.NotationSet)
                {
                    reader.Skip();
                    continue;
                }
                var notationSet = new NotationSet();
                notationSet.Load(reader, manager);
                items.Add(notationSet);
            }
            reader.ReadEndElement();
        }

        public IEnumerator<NotationSet> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
