namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 斜めに交わる二組の平行線の模様です。一つ目のペンの線は模様の向きに、二つ目のペンの線は
	/// そこから交差角だけ回った向きに走ります。パラメーター 0 は線の間隔、1 は交差角です。
	/// </summary>
	public sealed class ObliqueCrossPattern2DMaterialType : DrawingPattern2DMaterialType
	{
		/// <summary>引き継ぐものがないときの交差角 (60 度) です。</summary>
		internal const double DefaultCrossAngle = System.Math.PI / 3;

		internal override double GetBasePitch(Pattern2DMaterial material)
		{
			return material.Parameter0;
		}

		internal override void ResetParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
		{
			material.Parameter0 = baseParameter != null ? baseParameter.Pitch : Pattern2DMaterialBaseParameter.DefaultPitch;
			material.Parameter1 = DefaultCrossAngle;
		}

		internal override double GetBrushDirection(Pattern2DMaterial material)
		{
			// 区画の対角線の一方が交差角の半分だけ傾いているので、その分だけ戻して一つ目の線を模様の向きに合わせます。
			double angle = material.Parameter1;
			this.Parameter1.AdjustValue(ref angle);
			return -angle / 2;
		}

		internal override BrushSource CreateBrushSource(double dashStyleLength, double param0, double param1, double param2, double param3)
		{
			this.Parameter0.AdjustValue(ref param0);
			this.Parameter1.AdjustValue(ref param1);
			double pitch = param0;
			double half = param1 / 2;
			// 二組の線が x 軸に対して ±(交差角 / 2) の向きに走ると、交点は縦横の長方形の格子に並びます。
			// 区画はその長方形で、二組の線は区画の対角線になり、隣の区画の対角線と角でつながります。
			// 対角線の間隔は幅 × sin(交差角 / 2) で、これが線の間隔になります。
			double width = pitch / System.Math.Sin(half);
			double height = pitch / System.Math.Cos(half);
			return new BrushSource(true, width, height,
				new object[] { new Line2D(0, 0, width, height) },
				new object[] { new Line2D(0, height, width, -height) },
				0, 0);
		}
	}
}
