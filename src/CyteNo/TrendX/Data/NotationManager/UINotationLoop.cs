/*
 * Holds an ordered array of notations that are stepped through in a cycle, plus an optional
 * default measure that decides where the cycle starts. GetNextNotation returns the notation after
 * the current one and wraps to the first. With no current notation, it returns the first notation
 * whose Measure equals DefaultMeasure. Save writes the default measure's label as an attribute and
 * each notation as a child element. Load reverses this through Measures.GetInstance and
 * UINotation.Create.
 */
using System.Linq;
using System.Xml;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 表記のループを実装し、各要素と反復処理に関する情報を格納します。このクラスは継承できません。
    /// </summary>
    public sealed class UINotationLoop
    {
        #region Fields
        /// <summary>
        /// Stored as given without copying, so changes the caller makes to the array are seen here.
        /// Null and empty arrays both make GetNextNotation return null.
        /// </summary>
        private UINotation[] items;
        private Measure defaultMeasure;
        #endregion

        #region Constructors
        /// <summary>
        /// 指定された値を使用して、<see cref="CyteNo.TrendX.Data.NotationManager.UINotationLoop"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="items">反復処理される表記の値。</param>
        /// <param name="defaultMeasure">反復処理の先頭にある自動設定用物理量を表す値。</param>
        public UINotationLoop(UINotation[] items, Measure defaultMeasure)
        {
            Items = items;
            DefaultMeasure = defaultMeasure;
        }

        /// <summary>
        /// 指定された値を使用して、<see cref="CyteNo.TrendX.Data.NotationManager.UINotationLoop"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="items">反復処理される表記の値。</param>
        public UINotationLoop(params UINotation[] items)
        {
            // Calling this with no arguments stores an empty array, not null; DefaultMeasure stays
            // null.
            Items = items;
        }

        /// <summary>
        /// <see cref="CyteNo.TrendX.Data.NotationManager.UINotationLoop"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public UINotationLoop() { }
        #endregion

        #region Properties
        /// <summary>
        /// 反復処理される表記を取得または設定します。
        /// </summary>
        /// <value>反復処理される表記。</value>
        public UINotation[] Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// 反復処理の最初にある自動設定を表す物理量を取得または設定します。
        /// </summary>
        /// <value>反復処理の最初にある自動設定を表す物理量。</value>
        public Measure DefaultMeasure
        {
            get { return defaultMeasure; }
            set { defaultMeasure = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// この <see cref="CyteNo.TrendX.Data.NotationManager.UINotationLoop"/> クラスのインスタンスの完全に独立した複製を作成します。
        /// </summary>
        /// <returns>元のインスタンスの複製を含む、新しいオブジェクト。</returns>
        public UINotationLoop Clone()
        {
            // Each notation is cloned through UINotation.Clone, so a null element throws
            // NullReferenceException; DefaultMeasure is shared by reference.
            return new UINotationLoop()
            {
                Items = this.Items == null ? null : this.Items.Select(item => item.Clone()).ToArray(),
                DefaultMeasure = this.DefaultMeasure,
            };
        }

        /// <summary>
        /// 指定された表記の次の表記を取得します。
        /// </summary>
        /// <param name="currentNotation">判定に使用する表記の値。</param>
        /// <returns>指定された表記の次の表記。表記がない場合は <c>null</c>。</returns>
        public UINotation GetNextNotation(UINotation currentNotation)
        {
            if (this.Items == null || this.Items.Length == 0) return null;

            UINotation result;
            if (currentNotation != null)
            {
                // With items [A, B, C] and current B, this yields B, C, and Skip(1) then gives C.
                // A current notation that is not in the array yields nothing.
                var reading = this.Items.SkipWhile(item => item != currentNotation);

                // result = reading.nextOrNull() ?: notations.first()
                result = reading.Skip(1).FirstOrDefault();
                if (result != null) return result;
                // Reached when the current notation is last or absent: for current C in [A, B, C]
                // the result wraps to A.
                return this.Items[0];
            }

            // result = notations.find{ it.measure == this.defaultMeasure } ?: notations.first()
            if (this.DefaultMeasure != null)
            {
                // The first item whose Measure equals DefaultMeasure under the == operator is
                // chosen; later matches are ignored.
                result = this.Items.FirstOrDefault(item =>
                {
                    return item.Measure == this.DefaultMeasure;
                });
                if (result != null) return result;
            }
            // Also reached when DefaultMeasure is null or when no item matches it.
            return this.Items[0];
        }
        #endregion

        #region Implemented methods
        internal void Save(XmlWriter writer, string name)
        {
            writer.WriteStartElement(name);

            // DefaultMeasure
            var defaultMeasureLabel = Measures.GetLabel(DefaultMeasure);
            // The attribute is written only when GetLabel yields a label; without it, Load leaves
            // DefaultMeasure null.
            if (defaultMeasureLabel != null)
            {
                writer.WriteAttributeString(ElementNames.DefaultMeasure, defaultMeasureLabel);
            }

            // UINotation
            if (Items != null)
            {
                for (int i = 0; i < Items.Length; i++)
                {
                    var item = Items[i];
                    // Each notation becomes a child element named with
                    // ElementNames.DefaultMeasure, the same string used for the attribute; Load
                    // recognizes the children by that name.
                    item.Save(writer, ElementNames.DefaultMeasure);
                }
            }

            writer.WriteEndElement();
        }

        internal void Load(XmlReader reader)
        {
            // Both are reset so that a missing attribute, or an element with no accepted children,
            // leaves them null.
            this.DefaultMeasure = null;
            this.Items = null;

            var items = default(System.Collections.Generic.List<UINotation>);
            var nameTable = reader.NameTable;
            var attributeNameName = nameTable.Add(ElementNames.DefaultMeasure);
            // Both hold the same atomized string, so either can be compared by reference with
            // reader.Name.
            var attributeValueName = nameTable.Add(ElementNames.DefaultMeasure);

            // 属性を走査
            while (true)
            {
                // 属性がなくなったら終了
                if (!reader.MoveToNextAttribute()) break;

                // プロパティの確認
                if ((object)reader.Name == (object)attributeNameName)
                {
                    // value
                    var enumStringValue = reader.Value;
                    // Whatever GetInstance returns for the label, null included, becomes
                    // DefaultMeasure.
                    var dm = Measures.GetInstance(enumStringValue);

                    this.DefaultMeasure = dm;
                }
            }
            reader.MoveToElement();

            if (reader.IsEmptyElement) reader.Skip();
            else
            {
                reader.ReadStartElement();
                while (true)
                {
                    // UINotation.Create and Skip must each move the reader forward, or this loop
                    // would stay on the same node.
                    if ((reader.NodeType == XmlNodeType.EndElement)) break;

                    if ((object)reader.Name == (object)attributeValueName)
                    {
                        var newChild = UINotation.Create(reader);

                        if (newChild != null)
                        {
                            // The list is created on the first accepted child; null results from
                            // Create are dropped.
                            if (items == null) items = new System.Collections.Generic.List<UINotation>();
                            items.Add(newChild);
                        }
                    }
                    else reader.Skip();
                }
                reader.ReadEndElement();
            }

            // With no accepted children, Items stays null rather than becoming an empty array.
            if (items != null) this.Items = items.ToArray();
        }
        #endregion
    }
}
