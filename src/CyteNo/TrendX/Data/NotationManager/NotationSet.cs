/*
 * Pairs a NotationSituation with a NotationCollection created for it, together with an
 * AllowsSetting flag, and reads and writes them as one XML element. Save writes the situation's
 * label as an attribute and writes the collection as a child element named with the same string.
 * Load resolves that label through the NotationManager's Situations and hands matching children to
 * the collection. AllowsSetting is copied by Clone but is neither written nor read.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// ユーザー インターフェイス表記の機能を実装し、組にしたインスタンスを保持します。このクラスは継承できません。
    /// </summary>
    public sealed class NotationSet
    {
        #region Fields
        /// <summary>
        /// Created once in each constructor and never replaced; Clone fills the existing collection
        /// through CloneFrom.
        /// </summary>
        private readonly NotationCollection notations;

        private NotationSituation situation;
        private bool allowsSetting = true;
        #endregion

        #region Constructors
        /// <summary>
        /// 状況を指定して、<see cref="CyteNo.TrendX.Data.NotationManager.NotationSet"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="situation">表記を呼び出す時に父要素から指定される ABC の型。</param>
        public NotationSet(NotationSituation situation)
        {
            Situation = situation;
            // Situation is assigned before this line so the collection is built with the given
            // situation.
            notations = new NotationCollection(Situation);
        }

        // 内部で使用されるコンストラクタ。
        internal NotationSet()
        {
            // Situation is still null at this point; Clone and Load assign it afterward.
            notations = new NotationCollection(Situation);
        }
        #endregion

        #region Properties
        /// <summary>
        /// 表記を呼び出す時に父要素から指定される ABC の型を取得または設定します。
        /// </summary>
        /// <value>表記を呼び出す時に父要素から指定される ABC の型。</value>
        public NotationSituation Situation
        {
            get { return situation; }
            set { situation = value; }
        }

        /// <summary>
        /// この編集モードの表記一覧を取得します。
        /// </summary>
        /// <value>この編集モードの表記一覧。</value>
        public NotationCollection Notations
        {
            get { return notations; }
        }

        /// <summary>
        /// 物理量クラス固有の設定を有効化するかどうかを示す値を取得または設定します。
        /// </summary>
        /// <value>物理量クラス固有の設定を有効化するかどうかを示す値。</value>
        public bool AllowsSetting
        {
            get { return allowsSetting; }
            set { allowsSetting = value;}
        }
        #endregion

        #region Methods
        /// <summary>
        /// この <see cref="CyteNo.TrendX.Data.NotationManager.NotationSet"/> クラスのインスタンスの完全に独立した複製を作成します。
        /// </summary>
        /// <returns>元のインスタンスの複製を含む、新しいオブジェクト。</returns>
        public NotationSet Clone()
        {
            var result = new NotationSet();
            // The situation reference is shared with the source rather than copied.
            result.Situation = this.Situation;
            result.Notations.CloneFrom(this.Notations);
            result.AllowsSetting = this.AllowsSetting;
            return result;
        }
        #endregion

        #region Implemented methods
        internal void Save(XmlWriter writer, string name)
        {
            // A null Situation makes the label read that follows throw NullReferenceException,
            // after this start element has already been written.
            writer.WriteStartElement(name);

            // Situation
            writer.WriteAttributeString(ElementNames.Situation, this.Situation.Label);

            // The child element reuses ElementNames.Situation as its name, the same string used
            // for the attribute; Load finds the collection's child by that name.
            this.Notations.Save(writer, ElementNames.Situation);

            writer.WriteEndElement();
        }

        internal void Load(XmlReader reader, NotationManager notationManager)
        {
            // Reset so that a missing attribute leaves it null, which triggers the
            // FileFormatException at the end.
            this.Situation = null;
            var nameTable = reader.NameTable;
            var attributeNameName = nameTable.Add(ElementNames.Situation);
            // Both variables hold the same atomized string, so one name marks the label attribute
            // and also the child element that holds the collection.
            var attributeValueName = nameTable.Add(ElementNames.Situation);

            // 属性を走査
            while (true)
            {
                // 属性がなくなったら終了
                if (!reader.MoveToNextAttribute()) break;

                // プロパティの確認
                if ((object)reader.Name == (object)attributeNameName)
                {
                    var situationLabel = reader.Value;
                    // If the manager's lookup yields null for this label, Situation stays null and
                    // the check at the end throws.
                    this.Situation = notationManager.Situations[situationLabel];
                }
            }
            reader.MoveToElement();

            // An empty element has no children, so Skip moves past it and the collection is left
            // as it was.
            if (reader.IsEmptyElement) reader.Skip();
            else
            {
                reader.ReadStartElement();
                while (true)
                {
                    // Each pass must move the reader forward, through Notations.Load or Skip, or
                    // the loop would not end.
                    if ((reader.NodeType == XmlNodeType.EndElement)) break;

                    if ((object)reader.Name == (object)attributeValueName) this.Notations.Load(reader);
                    else reader.Skip();
                }
                reader.ReadEndElement();
            }

            // Checked only after the whole element is consumed, so the reader is already past it
            // when the exception is thrown.
            if (this.Situation == null) throw new FileFormatException();
        }
        #endregion
    }
}
