namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 一つのペンで描く平行線の模様です。パラメーター 0 は線の間隔、1 は線の向きです。
	/// </summary>
	public sealed class LinesPattern2DMaterialType : DrawingPattern2DMaterialType
	{
		internal override double GetBasePitch(Pattern2DMaterial material)
		{
			return material.Parameter0;
		}

		internal override void GetBaseParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
		{
			baseParameter.Pitch = material.Parameter0;
			baseParameter.LineDirection = material.Parameter1;
		}

		internal override void ResetParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
		{
			material.Parameter0 = baseParameter != null ? baseParameter.Pitch : Pattern2DMaterialBaseParameter.DefaultPitch;
			material.Parameter1 = baseParameter != null ? baseParameter.LineDirection : Pattern2DMaterialBaseParameter.DefaultLineDirection;
		}

		internal override double GetBrushDirection(Pattern2DMaterial material)
		{
			return material.Parameter1;
		}

		internal override BrushSource CreateBrushSource(double dashStyleLength, double param0, double param1, double param2, double param3)
		{
			this.Parameter0.AdjustValue(ref param0);
			double pitch = param0;
			// 線の長さは点線の長さの倍数にして、隣の区画の線と点線がつながるようにします。
			double length = GetSuitableSize(dashStyleLength, pitch);
			// 線は区画の高さの中ほどにあり、区画の中心が原点に来るので、線は原点を通ります。
			return new BrushSource(true, length, pitch,
				new object[] { new Line2D(0, pitch / 2, length, 0) }, 0);
		}
	}
}
