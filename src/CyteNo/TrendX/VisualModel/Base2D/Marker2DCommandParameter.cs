namespace CyteNo.TrendX.VisualModel.Base2D
{
	using System;
	using System.Xml;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// マーカーを挿入するコマンドの設定（種類、大きさ、角度）を表します。
	/// </summary>
	public sealed class Marker2DCommandParameter : CommandParameter
	{
		private MarkerType type = MarkerType.Cross;
		private double scale = 1;
		private double angle;

		/// <summary>コマンドマネージャを指定して、新しい設定を初期化します。</summary>
		public Marker2DCommandParameter(CommandManager manager)
			: base(manager)
		{
		}

		/// <summary>新しい設定を初期化します。</summary>
		public Marker2DCommandParameter()
			: this(null)
		{
		}

		/// <summary>マーカーの種類を取得または設定します。</summary>
		public MarkerType Type
		{
			get { return this.type; }
			set
			{
				if (this.type == value) { return; }
				this.type = value;
				this.RaiseChanged(nameof(Type));
			}
		}

		/// <summary>マーカーの大きさの倍率を取得または設定します。</summary>
		public double Scale
		{
			get { return this.scale; }
			set
			{
				if (this.scale == value) { return; }
				this.scale = value;
				this.RaiseChanged(nameof(Scale));
			}
		}

		/// <summary>マーカーの角度を取得または設定します。</summary>
		public double Angle
		{
			get { return this.angle; }
			set
			{
				if (this.angle == value) { return; }
				this.angle = value;
				this.RaiseChanged(nameof(Angle));
			}
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			if (this.type != MarkerType.Cross) { element.SetAttribute("type", this.type.ToString()); }
			if (this.scale != 1) { element.SetAttribute("scale", DoubleType.ToString(this.scale)); }
			if (this.angle != 0) { element.SetAttribute("angle", AngleType.ToString(this.angle)); }
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			this.Type = MarkerType.Cross;
			this.Scale = 1;
			this.Angle = 0;

			var typeName = loader.GetAtomizedName("type");
			var scaleName = loader.GetAtomizedName("scale");
			var angleName = loader.GetAtomizedName("angle");
			foreach (XmlAttribute attribute in element.Attributes)
			{
				object name = attribute.Name;
				if (name == typeName)
				{
					MarkerType value;
					if (Enum.TryParse(attribute.Value, out value)) { this.Type = value; }
				}
				else if (name == scaleName)
				{
					double value = 0;
					if (DoubleType.TryParse(attribute.Value, ref value)) { this.Scale = value; }
				}
				else if (name == angleName)
				{
					double value;
					if (AngleType.TryParse(attribute.Value, out value)) { this.Angle = value; }
				}
			}
		}

		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("Type: {0}", this.type);
			documentator.AddParagraph("Scale: {0}", this.scale);
			documentator.AddParagraph("Angle: {0}", this.angle);
		}
	}
}
