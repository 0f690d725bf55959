namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 要素の一つの文字列 (フォント、文字列、配置と配置の矩形) です。<see cref="GetTextsElementOperation"/> が
	/// 集め、<see cref="SetTextsElementOperation"/> が要素に戻します。
	/// </summary>
	public sealed class TextItem
	{
		/// <summary>値を指定して初期化します。</summary>
		public TextItem(Font font, string text, TextAlignment alignment, RotatedRect2D alignmentRect, bool isMultiline)
		{
			this.Font = font;
			this.Text = text;
			this.Alignment = alignment;
			this.AlignmentRect = alignmentRect;
			this.IsMultiline = isMultiline;
		}

		/// <summary>フォントを取得または設定します。</summary>
		public Font Font { get; set; }

		/// <summary>文字列を取得または設定します。</summary>
		public string Text { get; set; }

		/// <summary>配置を取得または設定します。</summary>
		public TextAlignment Alignment { get; set; }

		/// <summary>配置の矩形を取得または設定します。</summary>
		public RotatedRect2D AlignmentRect { get; set; }

		/// <summary>複数行の文字列かどうかを取得します。</summary>
		public bool IsMultiline { get; private set; }

		/// <summary>要素の値に、この文字列の値を書き込みます。</summary>
		public void Apply(ref Font font, ref string text, ref TextAlignment alignment, ref RotatedRect2D alignmentRect)
		{
			font = this.Font;
			text = this.Text;
			alignment = this.Alignment;
			alignmentRect = this.AlignmentRect;
		}
	}
}
