namespace CyteNo.TrendX.VisualModel.Base2D
{
	using System;
	using System.ComponentModel;
	using System.Xml;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 寸法を挿入するコマンドの設定（端末の種類と大きさ）を表します。
	/// </summary>
	public sealed class Dimension2DCommandParameter : CommandParameter
	{
		/// <summary><see cref="TerminalType"/> プロパティを表します。</summary>
		public static readonly PropertyDescriptor TerminalTypeProperty = TypeDescriptor.GetProperties(typeof(Dimension2DCommandParameter))["TerminalType"];

		/// <summary><see cref="LibraryEntry"/> プロパティを表します。</summary>
		public static readonly PropertyDescriptor LibraryEntryProperty = TypeDescriptor.GetProperties(typeof(Dimension2DCommandParameter))["LibraryEntry"];

		private TerminalType terminalType1 = TerminalType.FilledArrow;
		private TerminalType terminalType2 = TerminalType.FilledArrow;
		private double? terminalValue1;
		private double? terminalValue2;
		private double? libraryEntry;

		/// <summary>コマンドマネージャを指定して、新しい設定を初期化します。</summary>
		public Dimension2DCommandParameter(CommandManager manager)
			: base(manager)
		{
		}

		/// <summary>新しい設定を初期化します。</summary>
		public Dimension2DCommandParameter()
			: this(null)
		{
		}

		/// <summary>両端の端末の種類を取得または設定します。両端が違う場合の取得では始端の種類を返します。</summary>
		public TerminalType TerminalType
		{
			get { return this.terminalType1; }
			set
			{
				this.TerminalType1 = value;
				this.TerminalType2 = value;
				this.RaiseChanged(nameof(TerminalType));
			}
		}

		/// <summary>始端の端末の種類を取得または設定します。</summary>
		public TerminalType TerminalType1
		{
			get { return this.terminalType1; }
			set
			{
				if (this.terminalType1 == value) { return; }
				this.terminalType1 = value;
				this.RaiseChanged(nameof(TerminalType1));
			}
		}

		/// <summary>終端の端末の種類を取得または設定します。</summary>
		public TerminalType TerminalType2
		{
			get { return this.terminalType2; }
			set
			{
				if (this.terminalType2 == value) { return; }
				this.terminalType2 = value;
				this.RaiseChanged(nameof(TerminalType2));
			}
		}

		/// <summary>始端の端末の大きさを取得または設定します。既定の大きさを使う場合は <see langword="null"/>。</summary>
		public double? TerminalValue1
		{
			get { return this.terminalValue1; }
			set
			{
				if (this.terminalValue1 == value) { return; }
				this.terminalValue1 = value;
				this.RaiseChanged(nameof(TerminalValue1));
			}
		}

		/// <summary>終端の端末の大きさを取得または設定します。既定の大きさを使う場合は <see langword="null"/>。</summary>
		public double? TerminalValue2
		{
			get { return this.terminalValue2; }
			set
			{
				if (this.terminalValue2 == value) { return; }
				this.terminalValue2 = value;
				this.RaiseChanged(nameof(TerminalValue2));
			}
		}

		/// <summary>両端に共通の端末の大きさ（引出しの長さ）を取得または設定します。既定の大きさを使う場合は <see langword="null"/>。</summary>
		public double? LibraryEntry
		{
			get { return this.libraryEntry; }
			set
			{
				if (this.libraryEntry == value) { return; }
				this.libraryEntry = value;
				this.RaiseChanged(nameof(LibraryEntry));
			}
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			element.SetAttribute("type1", this.terminalType1.ToString());
			element.SetAttribute("type2", this.terminalType2.ToString());
			if (this.terminalValue1.HasValue) { element.SetAttribute("value1", DoubleType.ToString(this.terminalValue1.Value)); }
			if (this.terminalValue2.HasValue) { element.SetAttribute("value2", DoubleType.ToString(this.terminalValue2.Value)); }
			if (this.libraryEntry.HasValue) { element.SetAttribute("entry", DoubleType.ToString(this.libraryEntry.Value)); }
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			this.TerminalType1 = TerminalType.FilledArrow;
			this.TerminalType2 = TerminalType.FilledArrow;
			this.TerminalValue1 = null;
			this.TerminalValue2 = null;
			this.LibraryEntry = null;

			var type1Name = loader.GetAtomizedName("type1");
			var type2Name = loader.GetAtomizedName("type2");
			var value1Name = loader.GetAtomizedName("value1");
			var value2Name = loader.GetAtomizedName("value2");
			var entryName = loader.GetAtomizedName("entry");
			foreach (XmlAttribute attribute in element.Attributes)
			{
				object name = attribute.Name;
				TerminalType type;
				double value = 0;
				if (name == type1Name && Enum.TryParse(attribute.Value, out type)) { this.TerminalType1 = type; }
				else if (name == type2Name && Enum.TryParse(attribute.Value, out type)) { this.TerminalType2 = type; }
				else if (name == value1Name && DoubleType.TryParse(attribute.Value, ref value)) { this.TerminalValue1 = value; }
				else if (name == value2Name && DoubleType.TryParse(attribute.Value, ref value)) { this.TerminalValue2 = value; }
				else if (name == entryName && DoubleType.TryParse(attribute.Value, ref value)) { this.LibraryEntry = value; }
			}
		}

		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("Terminals: {0} {1}", this.terminalType1, this.terminalType2);
			documentator.AddParagraph("Values: {0} {1}", this.terminalValue1, this.terminalValue2);
			documentator.AddParagraph("Entry: {0}", this.libraryEntry);
		}
	}
}
