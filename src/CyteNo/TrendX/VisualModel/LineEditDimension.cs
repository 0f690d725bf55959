namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 線分に沿って測る寸法です。測る線分と、寸法線を離して描く向きをセクションの座標で持ちます。
	/// </summary>
	public sealed class LineEditDimension : EditDimension
	{
		/// <summary>寸法を初期化します。</summary>
		/// <param name="line">測る線分 (セクションの座標)。</param>
		/// <param name="direction">寸法が伸びる向き。</param>
		/// <param name="length">測る長さ (向きに沿った符号付きの長さ)。</param>
		/// <param name="offsetDirection">寸法線を離して描く向き。</param>
		public LineEditDimension(DimensionPurpose purpose, string label, double value, bool allowsNegative, bool allowsZero, uint tag, Line2D line, Vector2 direction, double length, Vector2 offsetDirection)
			: base(purpose, label, value, allowsNegative, allowsZero, tag)
		{
			this.Line = line;
			this.Direction = direction;
			this.Length = length;
			this.OffsetDirection = offsetDirection;
		}

		/// <summary>測る線分を取得します。</summary>
		public Line2D Line { get; private set; }

		/// <summary>寸法が伸びる向きを取得します。</summary>
		public Vector2 Direction { get; private set; }

		/// <summary>測る長さを取得します。</summary>
		public double Length { get; private set; }

		/// <summary>寸法線を離して描く向きを取得します。</summary>
		public Vector2 OffsetDirection { get; private set; }

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("line", this.Line.Start, this.Line.End);
			documentator.AddParagraph("offset", this.OffsetDirection);
		}
	}
}
