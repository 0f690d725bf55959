namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 布目の模様です。一つ目のペンで段ごとに半分ずれた横の縫い目を、二つ目のペンで縫い目の間をつなぐ縦の糸を描きます。
	/// パラメーター 0 は段の間隔、1 は縫い目の長さです。
	/// </summary>
	public sealed class TextilePattern2DMaterialType : DrawingPattern2DMaterialType
	{
		internal override double GetBasePitch(Pattern2DMaterial material)
		{
			return material.Parameter0;
		}

		internal override void ResetParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
		{
			double pitch = baseParameter != null ? baseParameter.Pitch : Pattern2DMaterialBaseParameter.DefaultPitch;
			material.Parameter0 = pitch;
			material.Parameter1 = pitch * 2;
		}

		internal override BrushSource CreateBrushSource(double dashStyleLength, double param0, double param1, double param2, double param3)
		{
			this.Parameter0.AdjustValue(ref param0);
			this.Parameter1.AdjustValue(ref param1);
			double pitch = param0, length = param1;
			// 区画は縫い目二つ分の幅と二段分の高さです。下の段の縫い目は左半分、上の段の縫い目は右半分にあり、
			// 縫い目のない側を縦の糸がつなぎます。
			return new BrushSource(true, length * 2, pitch * 2,
				new object[] { new Line2D(0, pitch / 2, length, 0), new Line2D(length, pitch * 1.5, length, 0) },
				new object[] { new Line2D(length * 1.5, 0, 0, pitch), new Line2D(length / 2, pitch, 0, pitch) },
				0, 0);
		}
	}
}
