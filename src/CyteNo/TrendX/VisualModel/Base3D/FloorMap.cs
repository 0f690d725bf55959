/*
 * Keeps a keyed set of FloorItem entries plus one undoable InitialKey value, and moves both to and
 * from XML. InitialKey changes are recorded with the undo engine taken from the owning
 * ModelExtension3D. That engine then uses Backup and Restore to capture and reapply the single
 * value. Export writes an optional initial attribute and one Floor child per entry. Inport
 * reverses this, after emptying the map.
 */
namespace CyteNo.TrendX.VisualModel.Base3D
{
    using System;
    using System.Collections.Generic;
    using CyteNo.TrendX.Data.UndoManager;
    using System.Xml;
    using System.Diagnostics.CodeAnalysis;

    public sealed class FloorMap : MapBase<FloorItem>, ISimpleUndoItem
    {
        /// <summary>
        /// Zero is the default: Export leaves out the initial attribute when the key is zero, and
        /// Inport resets to zero, so a missing attribute reads back as zero.
        /// </summary>
        private UInt32 _initial_key = 0;

        internal FloorMap(ModelExtension3D extension) : base(extension.UndoEngine) { }

        public UInt32 InitialKey
        {
            get
            {
                return this._initial_key;
            }

            set
            {
                if (this._initial_key == value) { return; }

                // Recorded before the field changes, with a null hint, which is the same null id
                // that Backup and Restore act on.
                this.RecordItem(null);

                try
                {
                    this._initial_key = value;
                }
                finally
                {
                    this.RaiseChanged();
                }
            }
        }

        private void RecordItem(object hint)
        {
            this.UndoEngine.RecordItem(this, hint);
        }

        bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
        {
            if (id == null)
            {
                data.Add(this._initial_key);

                return true;
            }

            return false;
        }

        bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
        {
            if (id == null)
            {
                // Goes through the setter, so restoring records the current value again and raises
                // Changed; index moves forward one slot, matching the single value Backup added.
                this.InitialKey = (uint)data[index++];

                return true;
            }

            return false;
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal void Export(DocumentStorer storer, XmlElement node, string name)
        {
            var document = storer.Document;
            XmlElement map;

            map = document.CreateElement(name);
            node.AppendChild(map);

            if (this._initial_key != 0)
            {
                map.SetAttribute("initial", this._initial_key.ToString());
            }

            if (this.Count == 0) { return; }

            foreach (var key_value in this)
            {
                key_value.Value.Export(storer, map, "Floor", key_value.Key);
            }
        }

        internal void Inport(DocumentLoader loader, XmlElement node)
        {
            // Resetting first means an element with no initial attribute and no Floor children
            // leaves an empty map with key zero, instead of keeping earlier state.
            this.InitialKey = 0;
            this.Clear();
            var initial = loader.GetAtomizedName("initial");
            var item = loader.GetAtomizedName("Floor");

            foreach (XmlAttribute attribute in node.Attributes)
            {
                var name = attribute.Name;
                var value = attribute.Value;

                if (name == initial)
                {
                    uint number;

                    // An unparsable value is skipped, leaving InitialKey at the zero set above.
                    if (!UInt32.TryParse(value, out number)) { continue; }

                    this.InitialKey = number;
                }
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element) { continue; }

                var element = (XmlElement)child;
                var name = element.Name;

                if (name == item)
                {
                    var id = new FloorItem();
                    // The key comes from the element itself through Import, not from the child's
                    // position.
                    var key = id.Import(loader, element);

                    this.Add(key, id);
                }
            }
        }
    }
}
