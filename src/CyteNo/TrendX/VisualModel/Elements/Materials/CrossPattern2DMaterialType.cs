namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 直交する二組の平行線 (格子) の模様です。一つ目のペンで横の線、二つ目のペンで縦の線を描きます。
	/// パラメーター 0 は線の間隔、1 は格子の向きです。
	/// </summary>
	public sealed class CrossPattern2DMaterialType : DrawingPattern2DMaterialType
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
			// 区画は間隔の倍数で、点線一つ分より短くならないようにします。区画の中の線は間隔ごとに並びます。
			int count = System.Math.Max(1, (int)System.Math.Ceiling(dashStyleLength / pitch - 1e-9));
			double size = pitch * count;
			var horizontals = new List<object>();
			var verticals = new List<object>();
			for (int index = 0; index < count; index++)
			{
				double position = pitch * index + pitch / 2;
				horizontals.Add(new Line2D(0, position, size, 0));
				verticals.Add(new Line2D(position, 0, 0, size));
			}
			// 最初の線どうしの交点が区画の中心から (間隔 × (本数 - 1) / 2) ずれるので、その分を戻して原点で交わらせます。
			double shift = -pitch * (count - 1) / 2;
			return new BrushSource(true, size, size, shift, shift,
				horizontals.ToArray(), verticals.ToArray(), 0, 0);
		}
	}
}
