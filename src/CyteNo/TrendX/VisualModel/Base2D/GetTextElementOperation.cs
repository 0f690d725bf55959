namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 要素の文字列と配置を集める操作です。一行の文字列と複数行の文字列は分けて集めます。
	/// </summary>
	public sealed class GetTextElementOperation : ElementOperation
	{
		private readonly Model model;
		private readonly UniformString singleLineText = new UniformString();
		private readonly UniformString multilineText = new UniformString();
		private readonly UniformValue<bool> fitsAlignmentRect = new UniformValue<bool>();
		private readonly UniformValue<TextAlignment> alignment = new UniformValue<TextAlignment>();

		/// <summary>モデルを指定して操作を初期化します。</summary>
		/// <param name="model">要素のモデル。ない場合は null。</param>
		public GetTextElementOperation(Model model)
			: base(false, false, false, false)
		{
			this.model = model;
		}

		/// <summary>要素のモデルを取得します。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>一行の文字列を取得します。</summary>
		public UniformString SingleLineText
		{
			get { return this.singleLineText; }
		}

		/// <summary>複数行の文字列を取得します。</summary>
		public UniformString MultilineText
		{
			get { return this.multilineText; }
		}

		/// <summary>文字列を配置の矩形に収めるかどうかを取得します。</summary>
		public UniformValue<bool> FitsAlignmentRect
		{
			get { return this.fitsAlignmentRect; }
		}

		/// <summary>文字列の配置を取得します。</summary>
		public UniformValue<TextAlignment> Alignment
		{
			get { return this.alignment; }
		}

		/// <summary>要素の文字列、収めるかどうかと配置を加えます。</summary>
		public void Add(string text, bool fitsAlignmentRect, TextAlignment alignment, bool isMultiline)
		{
			this.fitsAlignmentRect.Add(fitsAlignmentRect);
			this.Add(text, alignment, isMultiline);
		}

		/// <summary>要素の文字列と配置を加えます (配置の矩形を持たない要素のもの)。</summary>
		public void Add(string text, TextAlignment alignment, bool isMultiline)
		{
			(isMultiline ? this.multilineText : this.singleLineText).Add(text);
			this.alignment.Add(alignment);
		}
	}
}
