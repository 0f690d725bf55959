namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 弧に沿って測る角度の寸法です。弧をセクションの座標の楕円弧として持ち、値は範囲の中だけを入れられます。
	/// </summary>
	public sealed class ArcEditDimension : EditDimension
	{
		/// <summary>寸法を初期化します。</summary>
		/// <param name="minimum">入れられる最も小さい値。</param>
		/// <param name="maximum">入れられる最も大きい値。</param>
		/// <param name="ellipticalArc">測る弧 (セクションの座標)。</param>
		public ArcEditDimension(DimensionPurpose purpose, string label, double value, double minimum, double maximum, bool allowsZero, uint tag, EllipticalArc2D ellipticalArc)
			: base(purpose, label, value, minimum < 0.0, allowsZero, tag)
		{
			this.Minimum = minimum;
			this.Maximum = maximum;
			this.EllipticalArc = ellipticalArc;
		}

		/// <summary>測る弧を取得します。</summary>
		public EllipticalArc2D EllipticalArc { get; private set; }

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("range", this.Minimum, this.Maximum);
			documentator.AddParagraph("arc", this.EllipticalArc.Center, this.EllipticalArc.Radius, this.EllipticalArc.Angle);
		}
	}
}
