/*
 * Fills or outlines an area bounded by a frame poly-curve with optional holes. The constructor
 * clones the hole pen array and the area. Draw skips frames with fewer than two points and applies
 * the optional matrix to a further copy. DrawHoledPolyCurveArea then fills when the area's rough
 * bounds pass the context size test; otherwise it only draws edges through the poly-curve
 * fragment's DrawEdges. Only the brush takes part in resource keeping.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed partial class HoledPolyCurveAreaElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
	{
		private readonly ElementBrushFragmentDirect3D112D brush;

		private readonly ElementPenFragmentDirect3D112D pen;

		private readonly ElementPenFragmentDirect3D112D[] holePens;

		private readonly Matrix2D? matrix;

		private readonly HoledPolyCurveArea2D holedPolyCurveArea;

		public HoledPolyCurveAreaElementDrawFragmentDirect3D112D(ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, ElementPenFragmentDirect3D112D[] holePens, Matrix2D? matrix, HoledPolyCurveArea2D holedPolyCurveArea)
		{
			this.brush = brush;
			this.pen = pen;
			this.holePens = ((holePens != null) ? ((ElementPenFragmentDirect3D112D[])holePens.Clone()) : null);
			this.matrix = matrix;
			this.holedPolyCurveArea = holedPolyCurveArea.Clone();
		}

		/// <summary>
		/// Returns true when there is no brush; otherwise it returns the brush's own keep result.
		/// Pens are not kept here.
		/// </summary>
		public override bool KeepResources()
		{
			var result = true;
			if (brush != null)
			{
				result &= brush.KeepResources();
			}

			return result;
		}

		public override void UnkeepResources()
		{
			if (brush != null)
			{
				brush.UnkeepResources();
			}
		}

		private static void DrawOutlines(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, ElementPenFragmentDirect3D112D[] holePens, HoledPolyCurveArea2D holedPolyCurveArea)
		{
			HoledPolyCurveArea2D area = holedPolyCurveArea;
			PolyCurveElementDrawFragmentDirect3D112D.DrawEdges(context, pen, area.Frame.Edges);
			// With holePens, each hole i uses holePens[i], and drawing stops at the first hole
			// without a pen: three holes and two pens leave the third hole undrawn. Without
			// holePens, every hole uses the frame pen, and with neither, no hole is outlined.
			if (area.Holes != null)
			{
				if (holePens != null)
				{
					for (int i = 0; i < area.Holes.Length; i++)
					{
						PolyCurveArea2D hole = area.Holes[i];
						if (i >= holePens.Length)
						{
							return;
						}
						ElementPenFragmentDirect3D112D holePen = holePens[i];
						PolyCurveElementDrawFragmentDirect3D112D.DrawEdges(context, holePen, hole.Edges);
					}
				}
				else if (pen != null)
				{
					PolyCurveArea2D[] holes = area.Holes;
					foreach (PolyCurveArea2D hole in holes)
					{
						PolyCurveElementDrawFragmentDirect3D112D.DrawEdges(context, pen, hole.Edges);
					}
				}
			}
		}

		private static bool IsSafe(ElementDrawFragmentContextDirect3D112D context, HoledPolyCurveArea2D holedPolyCurveArea)
		{
			// The rough-bounds size of the area, after any transform, decides between filling and
			// outlining.
			Vector2 size = holedPolyCurveArea.RoughBounds.Size;
			return context.IsSafeSize(size);
		}

		private static void DrawHoledPolyCurveArea(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, ElementPenFragmentDirect3D112D[] holePens, HoledPolyCurveArea2D holedPolyCurveArea)
		{
			if (IsSafe(context, holedPolyCurveArea))
			{
				FillHoledPolyCurveArea(context, brush, pen, holePens, holedPolyCurveArea);
			}
			else
			{
				DrawOutlines(context, pen, holePens, holedPolyCurveArea);
			}
		}

		public override void Draw(ElementDrawFragmentContextDirect3D112D context)
		{
			PolyCurvePoint2D[] points = holedPolyCurveArea.Frame.Points;
			// A null frame or a one-point frame gives nothing to draw, so the fragment returns
			// without output.
			if (points == null || points.Length < 2)
			{
				return;
			}
			HoledPolyCurveArea2D area = holedPolyCurveArea;
			Matrix2D? matrix = this.matrix;
			if (matrix != null)
			{
				// Transform is applied to a fresh copy, so the stored clone keeps its points.
				area = area.Clone();
				area.Transform(matrix.Value);
			}
			DrawHoledPolyCurveArea(context, brush, pen, holePens, area);
		}
	}
}
