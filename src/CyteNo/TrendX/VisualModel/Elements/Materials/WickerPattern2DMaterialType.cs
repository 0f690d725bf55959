namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 網代 (あじろ) の模様です。升目ごとに三本の線が横と縦に交互に並びます。
	/// パラメーター 0 は升目の幅、1 は高さです。
	/// </summary>
	public sealed class WickerPattern2DMaterialType : DrawingPattern2DMaterialType
	{
		/// <summary>一つの升目に並ぶ線の数です。</summary>
		private const int StrokeCount = 3;

		internal override double GetBasePitch(Pattern2DMaterial material)
		{
			return material.Parameter1 / StrokeCount;
		}

		internal override void ResetParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
		{
			double pitch = baseParameter != null ? baseParameter.Pitch : Pattern2DMaterialBaseParameter.DefaultPitch;
			material.Parameter0 = pitch * StrokeCount;
			material.Parameter1 = pitch * StrokeCount;
		}

		internal override Vector2 GetBrushScale(Pattern2DMaterial material)
		{
			// 二升目四方の区画 (一升目が 1) を、升目の幅と高さに伸ばします。
			double width = material.Parameter0, height = material.Parameter1;
			this.Parameter0.AdjustValue(ref width);
			this.Parameter1.AdjustValue(ref height);
			return new Vector2(width, height);
		}

		internal override BrushSource CreateBrushSource(double dashStyleLength, double param0, double param1, double param2, double param3)
		{
			// 左下と右上の升目には横の線、右下と左上の升目には縦の線を、升目を三等分した帯の中ほどに引きます。
			var segments = new List<object>();
			for (int index = 0; index < StrokeCount; index++)
			{
				double position = (index + 0.5) / StrokeCount;
				segments.Add(new Line2D(0, position, 1, 0));
				segments.Add(new Line2D(1, 1 + position, 1, 0));
				segments.Add(new Line2D(1 + position, 0, 0, 1));
				segments.Add(new Line2D(position, 1, 0, 1));
			}
			return new BrushSource(false, 2, 2, segments.ToArray(), 0);
		}
	}
}
