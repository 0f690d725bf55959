namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された曲線で囲まれた面を表します。縁の線と面の括り方を持ちます。
	/// </summary>
	public sealed class PolyCurveAreaEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>曲線で囲まれた面です。</summary>
		public PolyCurveArea2D PolyCurveArea;

		/// <summary>曲線で囲まれた面、縁の線の有無と面の括り方を指定して初期化します。</summary>
		public PolyCurveAreaEnumeratedPrimitive2D(PolyCurveArea2D polyCurveArea, bool hasStroke, EnumeratedPrimitive2DArea area)
		{
			this.PolyCurveArea = polyCurveArea;
			this.HasStroke = hasStroke;
			this.Area = area;
		}
	}
}
