namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// レンガ積みの目地の模様です。段ごとに縦の目地が半分ずれます。パラメーター 0 はレンガの幅、1 は高さです。
	/// </summary>
	public sealed class BricksPattern2DMaterialType : DrawingPattern2DMaterialType
	{
		internal override double GetBasePitch(Pattern2DMaterial material)
		{
			return material.Parameter1;
		}

		internal override void ResetParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
		{
			double height = baseParameter != null ? baseParameter.Pitch : Pattern2DMaterialBaseParameter.DefaultPitch;
			material.Parameter0 = height * 2;
			material.Parameter1 = height;
		}

		internal override Vector2 GetBrushScale(Pattern2DMaterial material)
		{
			// 幅 1、高さ 2 (二段) の区画を、レンガの幅と高さに伸ばします。
			double width = material.Parameter0, height = material.Parameter1;
			this.Parameter0.AdjustValue(ref width);
			this.Parameter1.AdjustValue(ref height);
			return new Vector2(width, height);
		}

		internal override BrushSource CreateBrushSource(double dashStyleLength, double param0, double param1, double param2, double param3)
		{
			// 下の段の目地は x = 0、上の段の目地は x = 0.5 にあります。最後の二本は区画の上と右の端の線で、
			// 隣の区画の線と重なるので、端まで描くときだけ使います。
			object[] segments = new object[] {
				new Line2D(0, 0, 1, 0),
				new Line2D(0, 1, 1, 0),
				new Line2D(0, 0, 0, 1),
				new Line2D(0.5, 1, 0, 1),
				new Line2D(0, 2, 1, 0),
				new Line2D(1, 0, 0, 1),
			};
			return new BrushSource(false, 1, 2, segments, 2);
		}
	}
}
