/*
 * Defines command parameters for 2D parts and 2D images whose properties raise a change
 * notification only when the value really changes, and which persist those values as XML
 * attributes. SaveCore writes an attribute only when its value differs from the default. LoadCore
 * first resets every value to that default and then reads the recognized attributes, so an
 * attribute that is missing or unparsable leaves the default in place. OutputDebugDocument lists
 * the values, and for a part it appends the part's name when the model's part map holds the key.
 */
using System;
using System.Xml;
using CyteNo.TrendX.Data;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Windows.Serialization;
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>2Dパーツに対し操作を保持するコマンドパラメータを表します。</summary>
    public sealed class Part2DCommandParameter : CommandParameter
    {
		public Part2DCommandParameter(CommandManager manager) : base(manager) { }
		/// <summary>
		/// The parameterless constructor passes a null manager to the base.
		/// </summary>
		public Part2DCommandParameter() : this(null) { }


		private UInt32 _partKey;
		private Boolean _layerIsEnabled;
		/// <summary>
		/// (1.0, 1.0) is the default scale, and SaveCore treats it as nothing to write.
		/// </summary>
		private Vector2 _scale = new Vector2(1.0, 1.0);
		private Double _angle;


        /// <summary>キー識別子を取得または設定します。</summary>
        public UInt32 PartKey
        {
            get { return this._partKey; }
            set
            {
                // Returning early on an equal value means setting the same key twice raises
                // Changed only once.
                if (this._partKey == value) { return; }
                this._partKey = value;

                this.RaiseChanged("PartKey");
            }
        }

		/// <summary>
		/// レイヤ有効化のフラグを取得または設定します。
		/// </summary>
		public Boolean LayerIsEnabled
		{
			get { return this._layerIsEnabled; }
			set
			{
				if (this._layerIsEnabled == value) { return; }
				this._layerIsEnabled = value;

				this.RaiseChanged("LayerIsEnabled");
			}
		}


		/// <summary>スケールを取得または設定します。</summary>
		public Vector2 Scale
		{
			get { return this._scale; }
			set
			{
				// The components are compared one by one, so only a change in X or Y counts.
				if (this._scale.X == value.X && this._scale.Y == value.Y) { return; }
				this._scale = value;

				this.RaiseChanged("Scale");
			}
		}

		/// <summary>角度を取得または設定します。</summary>
		public Double Angle
		{
			get { return this._angle; }
			set
			{
				if (this._angle == value) { return; }
				this._angle = value;

				this.RaiseChanged("Angle");
			}
		}


        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            base.SaveCore(storer, element);

            // Key 0 is the default and is omitted, and LoadCore restores it when the attribute is
            // absent.
            if (this.PartKey != 0)
            {
                element.SetAttribute("partkey", this.PartKey.ToString());
            }

			if (this.LayerIsEnabled)
			{
				// Only true is written, because false is what LoadCore resets to.
				element.SetAttribute("layerisenabled", this.LayerIsEnabled.ToString());
			}

			// Scale is written if either component differs from 1.0. For example, with (1.0, 2.0)
			// the X test fails and the Y branch writes the attribute.
			if (this.Scale.X != 1.0)
			{
				element.SetAttribute("scale", this.Scale.ToString());
			}
			else if (this.Scale.Y != 1.0)
			{
				element.SetAttribute("scale", this.Scale.ToString());
			}

			// The angle is formatted with AngleType so that AngleType.TryParse in LoadCore can
			// read it back.
			if (this.Angle != 0.0) { element.SetAttribute("angle", AngleType.ToString(this.Angle)); }
        }

        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            base.LoadCore(loader, element);
 
            // Resetting first makes each omitted attribute mean its default, mirroring what
            // SaveCore leaves out. Each reset that changes a value raises Changed.
            this.PartKey = 0;
			this.LayerIsEnabled = false;
			this.Scale = new Vector2(1.0, 1.0);
			this.Angle = 0;


			// These names are later compared with attribute.Name as Object, that is by reference,
			// so a match needs the loader to return the same string instance the document's names
			// use.
			Object partname = loader.GetAtomizedName("partkey");
			Object layername = loader.GetAtomizedName("layerisenabled");
			Object scalename = loader.GetAtomizedName("scale");
			Object anglename = loader.GetAtomizedName("angle");

            foreach (XmlAttribute attribute in element.Attributes)
            {
                Object attrname = attribute.Name;
                String attrvalue = attribute.Value;

                if (attrname == partname) {
                    UInt32 key;
                    // An unparsable value is skipped, leaving the default set above.
                    if (!UInt32.TryParse(attrvalue, out key)) { continue; }
                    this.PartKey = key;
                }
                else if (attrname == layername) {
                    Boolean isenabled;
                    if (!Boolean.TryParse(attrvalue, out isenabled)) { continue; }
					this.LayerIsEnabled = isenabled;
                }
				else if (attrname == scalename) {
					Vector2 scale;
					if (!Vector2.TryParse(attrvalue, out scale)) { continue; }
					this.Scale = scale;
				}
                else if (attrname == anglename)
                {
                    Double angle;
                    if (!AngleType.TryParse(attrvalue, out angle)) { continue; }
                    this.Angle = angle;
                }
            }
        }


		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);

			PartItem part = null;

			if (documentator.Model != null)
			{
				// With no model, or a key missing from the part map, part stays null and only the
				// key is shown.
				documentator.Model.PartMap.TryGetValue(this.PartKey, out part);
			}

			String keydisplay = this.PartKey.ToString();
			if (part != null)
			{
				// For example, key 12 for a part named A shows as "12 (A)".
				keydisplay += String.Format(" ({0})", part.Name);
			}

			documentator.AddParagraph("パーツ 識別子", keydisplay);
			documentator.AddParagraph("レイヤ有効化", this.LayerIsEnabled);
			documentator.AddParagraph("スケール", this.Scale);
			documentator.AddParagraph("角度", this.Angle);
		}
    }


	/// <summary>2D画像に対し操作を保持するコマンドパラメータを表します。</summary>
	public sealed class Image2DCommandParameter : CommandParameter
	{
		public Image2DCommandParameter(CommandManager manager) : base(manager) { }
		public Image2DCommandParameter() : this(null) { }


		private Double _scale = 1.0;
		private Double _angle;


		/// <summary>スケールを取得または設定します。</summary>
		public Double Scale
		{
			get { return this._scale; }
			set
			{
				if (this._scale == value) { return; }
				this._scale = value;

				this.RaiseChanged("Scale");
			}
		}

		/// <summary>角度を取得または設定します。</summary>
		public Double Angle
		{
			get { return this._angle; }
			set
			{
				if (this._angle == value) { return; }
				this._angle = value;

				this.RaiseChanged("Angle");
			}
		}


		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);

			// A scale of 1.0 is the default and is not written.
			if (this.Scale != 1.0)
			{
				element.SetAttribute("scale", DoubleType.ToString(this.Scale));
			}

			if (this.Angle != 0.0) { element.SetAttribute("angle", AngleType.ToString(this.Angle)); }
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);

			// The values are reset to their defaults as in the part parameter, so missing or
			// unparsable attributes leave them at 1.0 and 0.
			this.Scale = 1.0;
			this.Angle = 0;


			// The strings are built from char arrays, and they match attributes only if
			// GetAtomizedName returns the instance that attribute names use, since the comparison
			// below is by reference.
			Object scalename = loader.GetAtomizedName(new String("scale".ToCharArray()));
			Object anglename = loader.GetAtomizedName(new String("angle".ToCharArray()));

			foreach (XmlAttribute attribute in element.Attributes)
			{
				Object attrname = attribute.Name;
				String attrvalue = attribute.Value;

				if (attrname == scalename)
				{
					Double scale;
					// DoubleType parses the value, matching the DoubleType.ToString used in
					// SaveCore.
					if (!DoubleType.TryParse(attrvalue, null, out scale)) { continue; }
					this.Scale = scale;
				}
				else if (attrname == anglename)
				{
					Double angle;
					if (!AngleType.TryParse(attrvalue, out angle)) { continue; }
					this.Angle = angle;
				}
			}
		}


		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);

			// Unlike the part parameter, there is no lookup here, and only the two values are
			// listed.
			documentator.AddParagraph("スケール", this.Scale);
			documentator.AddParagraph("角度", this.Angle);
		}
	}
}
