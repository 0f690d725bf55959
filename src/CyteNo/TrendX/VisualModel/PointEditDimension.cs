namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 点に付く寸法 (角度など) です。点と、寸法を離して描く向きをセクションの座標で持ちます。
	/// </summary>
	public sealed class PointEditDimension : EditDimension
	{
		/// <summary>寸法を初期化します。</summary>
		/// <param name="point">寸法の付く点 (セクションの座標)。</param>
		/// <param name="offsetDirection">寸法を離して描く向き。</param>
		public PointEditDimension(DimensionPurpose purpose, string label, double value, bool allowsNegative, bool allowsZero, uint tag, Vector2 point, Vector2 offsetDirection)
			: base(purpose, label, value, allowsNegative, allowsZero, tag)
		{
			this.Point = point;
			this.OffsetDirection = offsetDirection;
		}

		/// <summary>寸法の付く点を取得します。</summary>
		public Vector2 Point { get; private set; }

		/// <summary>寸法を離して描く向きを取得します。</summary>
		public Vector2 OffsetDirection { get; private set; }

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("point", this.Point, this.OffsetDirection);
		}
	}
}
