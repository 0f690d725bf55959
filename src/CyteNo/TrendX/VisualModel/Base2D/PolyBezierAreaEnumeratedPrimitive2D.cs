namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙されたベジエ曲線で囲まれた面を表します。縁の線と面の括り方を持ちます。
	/// </summary>
	public sealed class PolyBezierAreaEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>ベジエ曲線で囲まれた面です。</summary>
		public PolyBezierArea2D PolyBezierArea;

		/// <summary>ベジエ曲線で囲まれた面、縁の線の有無と面の括り方を指定して初期化します。</summary>
		public PolyBezierAreaEnumeratedPrimitive2D(PolyBezierArea2D polyBezierArea, bool hasStroke, EnumeratedPrimitive2DArea area)
		{
			this.PolyBezierArea = polyBezierArea;
			this.HasStroke = hasStroke;
			this.Area = area;
		}
	}
}
