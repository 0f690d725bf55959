/*
 * Holds one plan entry: a name, a Vector3 origin, yaw and pitch angles and a Vector2 range. Each
 * setter returns early on an equal value; otherwise it wraps the assignment in BeginChange and
 * EndChange. Clone, Restore and Load all pass through that same change path rather than writing
 * fields directly. Backup and Restore hand the undo engine the five fields as a flat list in a
 * fixed order. Save and Load map the fields to XML attributes, with defaults left out, and
 * OutputDocument writes them to a debug section.
 */
namespace CyteNo.TrendX.VisualModel.Base3D
{
    using System;
    using System.Collections.Generic;
    using CyteNo.TrendX.Data.UndoManager;
    using CyteNo.TrendX.Math.Geometry;
    using System.Xml;
    using System.Diagnostics.CodeAnalysis;
    using CyteNo.TrendX.Framework;

    public sealed class PlanItem : MapItemBase<PlanItem>, ISimpleUndoItem, IDebuggee
    {
        /// <summary>
        /// The defaults are null, the zero vectors and zero angles; Load resets to these, and Save
        /// leaves out name, origin, yaw and pitch when they hold them.
        /// </summary>
        private string _name;
        private Vector3 _origin; 
        private double _yaw;
        private double _pitch;
        private Vector2 _range;

        public string Name
        {
            get
            {
                return this._name;
            }

            set
            {
                if (this._name == value) { return; }

                // Name passes false as the second argument, while the four geometric setters pass
                // true.
                this.BeginChange(null, false);

                try
                {
                    this._name = value;
                }
                finally
                {
                    // EndChange runs in finally, so the bracket opened by BeginChange is closed
                    // even if something between them throws.
                    this.EndChange();
                }
            }
        }

        public Vector3 Origin
        {
            get
            {
                return this._origin;
            }

            set
            {
                // Compared one component at a time, so an origin that differs only in Z still
                // counts as a change.
                if (this._origin.X == value.X &&
                    this._origin.Y == value.Y &&
                    this._origin.Z == value.Z) { return; }

                this.BeginChange(null, true);

                try
                {
                    this._origin = value;
                }
                finally
                {
                    this.EndChange();
                }
            }
        }

        public double Yaw
        {
            get
            {
                return this._yaw;
            }

            set
            {
                if (this._yaw == value) { return; }

                this.BeginChange(null, true);

                try
                {
                    this._yaw = value;
                }
                finally
                {
                    this.EndChange();
                }
            }
        }

        public double Pitch
        {
            get
            {
                return this._pitch;
            }

            set
            {
                if (this._pitch == value) { return; }

                this.BeginChange(null, true);

                try
                {
                    this._pitch = value;
                }
                finally
                {
                    this.EndChange();
                }
            }
        }

        public Vector2 Range
        {
            get
            {
                return this._range;
            }

            set
            {
                if (this._range.X == value.X &&
                    this._range.Y == value.Y) { return; }

                this.BeginChange(null, true);

                try
                {
                    this._range = value;
                }
                finally
                {
                    this.EndChange();
                }
            }
        }

        public PlanItem Clone()
        {
            // The copy is built through the public setters, so each non-default value passes
            // through BeginChange and EndChange on the new item; no key is copied, because Save
            // takes the key from its caller.
            var plan = new PlanItem();

            plan.Name = this.Name;
            plan.Origin = this.Origin;
            plan.Yaw = this.Yaw;
            plan.Pitch = this.Pitch;
            plan.Range = this.Range;

            return plan;
        }

        bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
        {
            if (id == null)
            {
                // The five values go in as name, origin, yaw, pitch, range, and Restore must read
                // them in exactly this order and count.
                data.Add(this._name);
                data.Add(this._origin);
                data.Add(this._yaw);
                data.Add(this._pitch);
                data.Add(this._range);

                return true;
            }

            return false;
        }

        bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
        {
            if (id == null)
            {
                // index is passed by reference and moves forward five slots: a start of 3 ends at
                // 8, so the caller can keep reading after this item. Restoring through the setters
                // skips fields that already match.
                this.Name = (string)data[index++];
                this.Origin = (Vector3)data[index++];
                this.Yaw = (double)data[index++];
                this.Pitch = (double)data[index++];
                this.Range = (Vector2)data[index++];

                return true;
            }

            return false;
        }

        void IDebuggee.OutputDocument(DebuggeeDocumentator documentator)
        {
            documentator.BeginSection("Map");
            documentator.AddParagraph("Name:<{0}>", this._name);
            documentator.AddParagraph("Origin:<{0}>", this._origin);
            // Yaw and pitch are printed together under one Angle label.
            documentator.AddParagraph("Angle:<{0},{1}>", this._yaw, this._pitch);
            documentator.AddParagraph("Range:<{0}>", this._range);
            documentator.EndSection();
        }

        internal void Save(DocumentStorer storer, XmlElement node, string name, uint key)
        {
            var document = storer.Document;
            XmlElement map;

            map = document.CreateElement(name);
            node.AppendChild(map);

            // The key is always written, because Load returns it to the caller.
            map.SetAttribute("key", key.ToString());

            // With an empty name, a zero origin and zero angles, only key and range are written;
            // Load's reset brings back the left-out values.
            if (!String.IsNullOrEmpty(this._name))
            {
                map.SetAttribute("name", this._name);
            }

            if (!this._origin.IsZero)
            {
                map.SetAttribute("origin", this._origin.ToString());
            }

            if (this._yaw != 0)
            {
                map.SetAttribute("yaw", DoubleType.ToString(this._yaw));
            }

            if (this._pitch != 0)
            {
                map.SetAttribute("pitch", DoubleType.ToString(this._pitch));
            }

            map.SetAttribute("range", this._range.ToString());
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal UInt32 Load(DocumentLoader loader, XmlElement node)
        {
            var key = default(UInt32);

            // Resetting first makes every absent or unparsable attribute read back as its default,
            // which matches what Save leaves out.
            this.Name = null;
            this.Origin = Vector3.Zero;
            this.Yaw = 0;
            this.Pitch = 0;
            this.Range = Vector2.Zero;

            var attribute_key = loader.GetAtomizedName("key");
            var attribute_name = loader.GetAtomizedName("name");
            var attribute_origin = loader.GetAtomizedName("origin");
            var attribute_yaw = loader.GetAtomizedName("yaw");
            var attribute_pitch = loader.GetAtomizedName("pitch");
            var attribute_range = loader.GetAtomizedName("range");

            foreach (XmlAttribute attribute in node.Attributes)
            {
                var name = attribute.Name;
                var value = attribute.Value;

                if (name == attribute_key)
                {
                    uint number2;

                    // An unparsable key is skipped, so the returned key stays 0.
                    if (!UInt32.TryParse(value, out number2)) { continue; }

                    key = number2;
                }

                if (name == attribute_name)
                {
                    this.Name = value;
                }

                if (name == attribute_origin)
                {
                    Vector3 vector;

                    // A failed parse continues to the next attribute and leaves the field at its
                    // reset value; skipping the later checks is harmless because an attribute
                    // matches only one name.
                    if (!Vector3.TryParse(value, out vector)) { continue; }

                    this.Origin = vector;
                }

                if (name == attribute_yaw)
                {
                    double number2;

                    if (!DoubleType.TryParse(value, null, out number2)) { continue; }

                    this.Yaw = number2;
                }

                if (name == attribute_pitch)
                {
                    double number2;

                    if (!DoubleType.TryParse(value, null, out number2)) { continue; }

                    this.Pitch = number2;
                }

                if (name == attribute_range)
                {
                    Vector2 vector;

                    if (!Vector2.TryParse(value, out vector)) { continue; }

                    this.Range = vector;
                }
            }

            // For an element with key="5" and a range but no yaw, this returns 5 with Yaw left at
            // 0; with no key attribute it returns 0.
            return key;
        }
    }
}
