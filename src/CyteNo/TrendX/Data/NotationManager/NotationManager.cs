/*
 * NotationManager keeps notation sets keyed by situation, each holding notations keyed by purpose.
 * It switches AllowsSetting flags, copies whole sets between situations and single notations
 * between purposes, and answers output and UI lookups with fallback values when nothing is stored.
 * It also clones itself and saves and loads itself as XML. CloneCore and Load call OnChanged to
 * notify Changed subscribers; the flag and copy methods here do not.
 */
using System;
using System.Collections.Generic;
using CyteNo.TrendX.Framework;
using System.Xml;

namespace CyteNo.TrendX.Data.NotationManager
{
    public class NotationManager
    {
        ///
        /// 変数
        ///
        private readonly NotationSituationCollection situations = new NotationSituationCollection();
        private readonly NotationSetCollection notationSets;
        /// <summary>
        /// Changed subscribers are stored in this collection instead of a delegate field, and
        /// OnChanged walks it.
        /// </summary>
        private WeakReferenceCollection<EventHandler> changedHandlers = new WeakReferenceCollection<EventHandler>();

        ///
        /// 定数
        ///
        public static readonly string SerializeName = "NotationManager";

        ///
        /// コンストラクタ
        ///
        public NotationManager()
        {
            // This is assigned here, not in a field initializer, because it is passed this, which
            // initializers cannot reference.
            this.notationSets = new NotationSetCollection(this);
        }

        ///
        /// プロパティ
        ///
        public NotationSituationCollection Situations
        {
            get
            {
                return this.situations;
            }
        }
        public NotationSetCollection NotationSets
        {
            get
            {
                return this.notationSets;
            }
        }

        ///
        /// メソッド
        ///
        public void SetAllowsSetting(bool value)
        {
            // This overload sets both the set-level flag and the flag of every non-null notation
            // in every set.
            foreach (NotationSet notationSet in this.NotationSets)
            {
                notationSet.AllowsSetting = value;

                foreach (KeyValuePair<NotationPurpose, Notation> item in notationSet.Notations)
                {
                    if (item.Value != null)
                    {
                        item.Value.AllowsSetting = value;
                    }
                }
            }
        }

        /// <summary>
        /// Only the set-level flag changes; notations inside keep their own flags, and an unknown
        /// situation is silently ignored.
        /// </summary>
        public void SetAllowsSetting(NotationSituation situation, bool value)
        {
            NotationSet notationSet = this.NotationSets[situation];

            if (notationSet == null)
            {
                return;
            }

            notationSet.AllowsSetting = value;
        }

        /// <summary>
        /// Only notation-level flags for this one purpose change, across all sets; set flags stay
        /// as they are.
        /// </summary>
        public void SetAllowsSetting(NotationPurpose purpose, bool value)
        {
            foreach (NotationSet notationSet in this.NotationSets)
            {
                Notation notation = notationSet.Notations[purpose];

                if (notation == null)
                {
                    continue;
                }

                notation.AllowsSetting = value;
            }
        }

        public void CopySet(NotationSituation sourceSituation, NotationSituation destinationSituation)
        {
            NotationSet sourceNotationSet = this.NotationSets[sourceSituation];
            NotationSet destinationNotationSet = this.NotationSets[destinationSituation];

            // The destination is removed before the source is checked, so copying from a situation
            // with no set clears the destination.
            if (destinationNotationSet != null)
            {
                this.NotationSets.Remove(destinationNotationSet);
            }

            if (sourceNotationSet == null)
            {
                return;
            }

            destinationNotationSet = sourceNotationSet.Clone();
            // The clone takes the destination situation before it is added, so the situation
            // indexer later finds it under that key.
            destinationNotationSet.Situation = destinationSituation;
            this.notationSets.Add(destinationNotationSet);
        }

        public void CopyNotation(NotationPurpose sourcePurpose, NotationPurpose destinationPurpose)
        {
            foreach (NotationSet notationSet in this.NotationSets)
            {
                Notation sourceNotation = notationSet.Notations[sourcePurpose];
                Notation destinationNotation = notationSet.Notations[destinationPurpose];
                Notation copyNotation = null;
        
                if (sourceNotation != null)
                {
                    copyNotation = sourceNotation.Clone();
        
                    // The destination is tested first, so Direction to Direction ends with
                    // SetRegulatesAngle(true); a copy out of Direction into another purpose gets
                    // false, and any other pair keeps the source's setting.
                    if (destinationPurpose == NotationPurpose.Direction)
                    {
                        copyNotation.SetRegulatesAngle(true);
                    }
                    else if (sourcePurpose == NotationPurpose.Direction)
                    {
                        copyNotation.SetRegulatesAngle(false);
                    }
                }
                else
                {
                    // With no source notation, the destination purpose in that set is cleared to
                    // null rather than left as it was.
                    if (destinationNotation != null)
                    {
                        notationSet.Notations[destinationPurpose] = null;
                    }
                    continue;
                }

                notationSet.Notations[destinationPurpose] = copyNotation;
            }
        }

        public Notation GetNotation(NotationSituation situation, NotationPurpose purpose)
        {
            NotationSet notationSet = this.NotationSets[situation];

            return notationSet == null ? null : notationSet.Notations[purpose];
        }

        public OutputNotation GetOutputNotation(NotationSituation situation, NotationPurpose purpose)
        {
            OutputNotation outputNotation = null;
            Notation notation = this.GetNotation(situation, purpose);

            // A missing set or notation yields OutputNotation.None instead of null.
            outputNotation = notation == null ? OutputNotation.None : notation.OutputNotation;

            return outputNotation;
        }

        public UINotationLoop GetUINotationLoop(NotationSituation situation, NotationPurpose purpose)
        {
            UINotationLoop uiNotationLoop = null;
            Notation notation = this.GetNotation(situation, purpose);

            // When nothing is stored, the fallback is a new loop holding only UINotation.Disable,
            // built fresh on each call.
            uiNotationLoop = notation == null ? new UINotationLoop(new UINotation[] { UINotation.Disable }) : notation.UINotationLoop;

            return uiNotationLoop;
        }

        /// <summary>
        /// Clone calls this, so a subclass that overrides it gets clones of its own type.
        /// </summary>
        public virtual NotationManager CreateInstance()
        {
            return new NotationManager();
        }

        public virtual void CloneCore(NotationManager source)
        {
            // Situations are copied before notation sets, and Changed is raised on the receiving
            // instance, not on source.
            this.Situations.CloneCore(source.Situations);
            this.NotationSets.CloneCore(source.NotationSets);
            this.OnChanged();
        }

        public NotationManager Clone()
        {
            NotationManager cloneObject = this.CreateInstance();
            cloneObject.CloneCore(this);
            return cloneObject;
        }

        public void Save(XmlWriter writer, string name)
        {
            // Output is an element named by the caller that holds the set collection under
            // NotationSetCollection.SerializeName.
            writer.WriteStartElement(name);

            NotationSets.Save(writer, NotationSetCollection.SerializeName);

            writer.WriteEndElement();
        }

        public void Load(XmlReader reader)
        {
            XmlNameTable nt = reader.NameTable;
            // Adding to the reader's name table gives the atomized string, so the loop below can
            // match element names by reference instead of by text.
            Object NOTATIONMANAGER_NAME = nt.Add(NotationSetCollection.SerializeName);

            // An empty element is skipped and nothing is loaded, but Changed is still raised
            // below.
            if (reader.IsEmptyElement)
            {
                reader.Skip();
            }
            else
            {
                reader.ReadStartElement();

                // Unknown child elements are skipped; the loop needs notationSets.Load to move the
                // reader past the element it reads.
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    Object name = reader.Name;
                    if (object.ReferenceEquals(name, NOTATIONMANAGER_NAME))
                    {
                        notationSets.Load(reader);
                    }
                    else
                    {
                        reader.Skip();
                    }
                }

                reader.ReadEndElement();
            }

            this.OnChanged();
        }

        public event EventHandler Changed
        {
            add
            {
                this.changedHandlers.Add(value);
            }
            remove
            {
                this.changedHandlers.Remove(value);
            }
        }
        private void OnChanged()
        {
            foreach (EventHandler eventHandler in this.changedHandlers)
            {
                // Each handler is called in turn with EventArgs.Empty and this manager as sender.
                eventHandler(this, EventArgs.Empty);
            }
        }
    }
}
