using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed partial class HoledPolyCurveAreaElementDrawFragmentDirect3D112D
	{
		/// <summary>
		/// Fills the area with the brush and draws the frame with the pen. Holes with their own pens
		/// get their outlines from those pens after the fill.
		/// </summary>
		private static void FillHoledPolyCurveArea(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, ElementPenFragmentDirect3D112D[] holePens, HoledPolyCurveArea2D holedPolyCurveArea)
		{
			HoledPolyCurveArea2D area = holedPolyCurveArea;
			Vector2 position = area.RoughBounds.Center;
			Vector2? translation = context.GetSuitableTranslation(position);
			ElementPenFragmentDirect3D112D areaPen = holePens == null ? pen : null;
			DrawRestrictionDirect3D112D restriction = areaPen != null ? context.GetDrawRestriction(areaPen) : DrawRestrictionDirect3D112D.None;
			using (var brushAndPen = context.CreateBrushAndPen(brush, areaPen, position, restriction, translation))
			{
				if (brushAndPen != null)
				{
					if (translation.HasValue)
					{
						// The pushed transform undoes the shift added to the area.
						context.PushTransform(-translation.Value);
						area = area.Clone();
						area.Transform(Matrix2D.Translation(translation.Value));
					}
					try
					{
						context.DrawHoledPolyCurveArea(brushAndPen, area);
					}
					finally
					{
						if (translation.HasValue)
							context.PopTransform();
					}
				}
			}
			if (holePens != null)
			{
				DrawOutlines(context, pen, holePens, holedPolyCurveArea);
			}
		}
	}
}
