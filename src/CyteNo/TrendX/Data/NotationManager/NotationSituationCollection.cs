using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 表記管理が扱う状況の一覧です。最初は標準の状況を持ちます。
    /// </summary>
    public sealed class NotationSituationCollection : IEnumerable<NotationSituation>
    {
        private readonly List<NotationSituation> items = new List<NotationSituation>
        {
            NotationSituations.Normal, NotationSituations.Sheet, NotationSituations.Dimension,
        };

        /// <summary>
        /// ラベルが示す状況を取得します。見つからなければ <c>null</c> です。
        /// </summary>
        public NotationSituation this[string label]
        {
            get { return items.FirstOrDefault(item => item.Label == label); }
        }

        public void CloneCore(NotationSituationCollection source)
        {
            items.Clear();
            items.AddRange(source.items);
        }

        public IEnumerator<NotationSituation> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
