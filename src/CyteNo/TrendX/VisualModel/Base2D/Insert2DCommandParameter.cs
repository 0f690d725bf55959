namespace CyteNo.TrendX.VisualModel.Base2D
{
	using System;
	using System.Xml;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 2D の要素を挿入するコマンドの設定（挿入する図形）を表します。
	/// </summary>
	public sealed class Insert2DCommandParameter : CommandParameter
	{
		private uint? figureKey;
		private bool figureIndependent;

		/// <summary>コマンドマネージャを指定して、新しい設定を初期化します。</summary>
		public Insert2DCommandParameter(CommandManager manager)
			: base(manager)
		{
		}

		/// <summary>新しい設定を初期化します。</summary>
		public Insert2DCommandParameter()
			: this(null)
		{
		}

		/// <summary>要素を挿入する図形のキーを取得または設定します。図形に挿入しない場合は <see langword="null"/>。</summary>
		public uint? FigureKey
		{
			get { return this.figureKey; }
			set
			{
				if (this.figureKey == value) { return; }
				this.figureKey = value;
				this.RaiseChanged(nameof(FigureKey));
			}
		}

		/// <summary>図形を選んでいても、図形に依存しない要素として挿入するかどうかを取得または設定します。</summary>
		public bool FigureIndependent
		{
			get { return this.figureIndependent; }
			set
			{
				if (this.figureIndependent == value) { return; }
				this.figureIndependent = value;
				this.RaiseChanged(nameof(FigureIndependent));
			}
		}

		/// <summary>挿入する図形の座標系から断面への変換を取得します。図形がない場合は <see langword="null"/>。</summary>
		public MatrixPair2D? GetFigureMatrix()
		{
			if (!this.figureKey.HasValue || this.Manager == null)
				return null;

			var figure = this.Manager.Model.FigureMap[this.figureKey.Value];
			if (figure == null)
				return null;
			return figure.CoordinateSystem.Matrix;
		}

		/// <summary>反復子を、要素を挿入する位置（断面の先頭、図形に挿入する場合は図形の先頭）へ移します。</summary>
		/// <param name="iterator">移す反復子。</param>
		/// <param name="sectionKey">挿入する断面のキー。</param>
		/// <param name="supportsFigure">図形に挿入する場合は <see langword="true"/>。</param>
		public void SeekPosition(ElementIterator iterator, uint? sectionKey, bool supportsFigure)
		{
			Section section = null;
			if (sectionKey.HasValue)
				iterator.Model.SectionMap.TryGetValue(sectionKey.Value, out section);
			this.SeekPosition(iterator, section, supportsFigure ? this.figureKey : null);
		}

		/// <summary>反復子を、断面の先頭、図形を指定した場合は図形の先頭へ移します。</summary>
		/// <param name="iterator">移す反復子。</param>
		/// <param name="section">挿入する断面。</param>
		/// <param name="figureKey">挿入する図形のキー。図形に挿入しない場合は <see langword="null"/>。</param>
		public void SeekPosition(ElementIterator iterator, Section section, uint? figureKey)
		{
			iterator.Section = section;
			iterator.SeekSectionTop();
			if (figureKey.HasValue)
				iterator.SeekFigure(figureKey.Value);
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			if (this.figureKey.HasValue) { element.SetAttribute("figure", this.figureKey.Value.ToString()); }
			if (this.figureIndependent) { element.SetAttribute("independent", this.figureIndependent.ToString()); }
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			this.FigureKey = null;
			this.FigureIndependent = false;

			var figureName = loader.GetAtomizedName("figure");
			var independentName = loader.GetAtomizedName("independent");
			foreach (XmlAttribute attribute in element.Attributes)
			{
				object name = attribute.Name;
				if (name == figureName)
				{
					uint key;
					if (UInt32.TryParse(attribute.Value, out key)) { this.FigureKey = key; }
				}
				else if (name == independentName)
				{
					bool value;
					if (Boolean.TryParse(attribute.Value, out value)) { this.FigureIndependent = value; }
				}
			}
		}

		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("Figure: {0}", this.figureKey);
			documentator.AddParagraph("Independent: {0}", this.figureIndependent);
		}
	}
}
