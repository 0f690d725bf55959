namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 要素の文字列と配置を変える操作です。文字列は、一行か複数行かが操作と同じ要素だけに設定します。
	/// null の値は変えません。
	/// </summary>
	public sealed class SetTextElementOperation : ElementOperation
	{
		private readonly bool setsText;
		private readonly string text;
		private readonly bool? fitsAlignmentRect;
		private readonly TextAlignment? alignment;
		private readonly bool isMultiline;

		/// <summary>変える値を指定して操作を初期化します。</summary>
		/// <param name="setsText">文字列を設定するとき true。</param>
		/// <param name="text">新しい文字列。</param>
		/// <param name="fitsAlignmentRect">文字列を配置の矩形に収めるかどうか。変えないときは null。</param>
		/// <param name="alignment">新しい配置。変えないときは null。</param>
		/// <param name="isMultiline">文字列が複数行の要素のためのものなら true。</param>
		public SetTextElementOperation(bool setsText, string text, bool? fitsAlignmentRect, TextAlignment? alignment, bool isMultiline)
			: base(true, true, true, false)
		{
			this.setsText = setsText;
			this.text = setsText ? text : null;
			this.fitsAlignmentRect = fitsAlignmentRect;
			this.alignment = alignment;
			this.isMultiline = isMultiline;
		}

		/// <summary>新しい文字列を取得します。</summary>
		public string Text
		{
			get { return this.text; }
		}

		/// <summary>新しい収めるかどうかを取得します。変えないときは null。</summary>
		public bool? FitsAlignmentRect
		{
			get { return this.fitsAlignmentRect; }
		}

		/// <summary>新しい配置を取得します。変えないときは null。</summary>
		public TextAlignment? Alignment
		{
			get { return this.alignment; }
		}

		/// <summary>文字列が複数行の要素のためのものかどうかを取得します。</summary>
		public bool IsMultiline
		{
			get { return this.isMultiline; }
		}

		/// <summary>要素の値に、指定された値を書き込みます。</summary>
		/// <returns>どれかの値を書き込んだとき true。</returns>
		public bool Apply(ref string text, ref bool fitsAlignmentRect, ref TextAlignment alignment, bool isMultiline)
		{
			bool applied = this.Apply(ref text, ref alignment, isMultiline);
			if (this.fitsAlignmentRect.HasValue) {
				fitsAlignmentRect = this.fitsAlignmentRect.Value;
				applied = true;
			}
			return applied;
		}

		/// <summary>要素の文字列と配置に、指定された値を書き込みます (配置の矩形を持たない要素)。</summary>
		/// <returns>どれかの値を書き込んだとき true。</returns>
		public bool Apply(ref string text, ref TextAlignment alignment, bool isMultiline)
		{
			bool applied = false;
			if (this.setsText && isMultiline == this.isMultiline) {
				text = this.text;
				applied = true;
			}
			if (this.alignment.HasValue) {
				alignment = this.alignment.Value;
				applied = true;
			}
			return applied;
		}
	}
}
