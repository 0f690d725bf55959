/*
 * Draws a closed area bounded by cubic Bezier curves with GDI+, filling it with a brush and then
 * outlining it with a pen. The public Draw transforms a copy of the area by the optional matrix,
 * takes its bounds, and may push a context transform while the points are shifted by a matching
 * translation. The private Draw builds a GraphicsPath only when the context accepts the bounds
 * size. The fill needs that path, while the outline can fall back to drawing the Bezier segments
 * directly. Each pass runs between BeginEraser and EndEraser, and the path is disposed afterwards.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;



namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class PolyBezierAreaElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
		readonly ElementBrushFragmentGdi2D m_Brush;

		readonly ElementPenFragmentGdi2D m_Pen;

		readonly Matrix2D? m_Matrix;

		readonly PolyBezierArea2D m_PolyBezierArea;


		public PolyBezierAreaElementDrawFragmentGdi2D(ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, Matrix2D? matrix, PolyBezierArea2D polyBezierArea)
		{
			m_Brush = brush;
			m_Pen = pen;
			m_Matrix = matrix;

			// Keeps a clone, so Draw works on this fragment's own copy of the area.
			m_PolyBezierArea = polyBezierArea.Clone();
		}


		public override bool KeepResources()
		{
			// With no brush the result is true; otherwise it is the brush's KeepResources result.
			bool Result = true;

			if (m_Brush != null)
			{
				Result &= m_Brush.KeepResources();
			}

			return Result;
		}

		public override void UnkeepResources()
		{
			if (m_Brush != null)
				m_Brush.UnkeepResources();
		}

		
		static GraphicsPath Get(PolyBezierArea2D polyBezierArea, Vector2? translation)
		{
			var Points = polyBezierArea.Points;

			PointF[] DstPoints;
			if (translation != null)
			{
				// Copies the array before shifting, so the area's own points stay unchanged.
				Points = (Vector2[])Points.Clone();

				for (int i = 0; i < Points.Length; i++)
					Points[i] += translation.Value;
			}

			// The extra slot repeats the first point, closing the last curve back to the start.
			// For example, 6 points plus the repeat give 7, which AddBeziers reads as two cubic
			// segments.
			DstPoints = new PointF[Points.Length + 1];
			for (int i = 0; i < Points.Length; i++)
				DstPoints[i] = Points[i].ToGdi();
			DstPoints[Points.Length] = DstPoints[0];

			var Result = new GraphicsPath();
			Result.AddBeziers(DstPoints);
			Result.CloseFigure();
			return Result;
		}

		static void Draw(ElementDrawFragmentContextGdi2D context, ElementBrushGdi2D brush, GraphicsPath dstPath)
		{
			var Graphics = context.Graphics;

			if (dstPath != null)
			{
				brush.Draw(context, dstPath);
			}
		}

		static void Draw(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D penFragment, ElementPenGdi2D pen, PolyBezierArea2D polyBezierArea, GraphicsPath dstPath, Vector2? translation)
		{
			var Graphics = context.Graphics;

			if (dstPath != null)
			{
				pen.Draw(context, dstPath);
			}
			else
			{
				PolyBezierElementDrawFragmentGdi2D.DrawBezierSegments(context, penFragment, pen, polyBezierArea.Edges, translation);
			}
		}

		void Draw(ElementDrawFragmentContextGdi2D context, PolyBezierArea2D polyBezierArea, Vector2 boundsCenter, Vector2 boundsSize, Vector2? translation)
		{
			var DstOffset = boundsCenter;
			var DstRestriction = context.GetDrawRestriction(boundsSize);
			// Removes the SolidPen flag from the size-based restriction before the brush and pen
			// are created.
			DstRestriction &= ~DrawRestrictionGdi2D.SolidPen;
			using (var DstBrushAndPen = context.CreateBrushAndPen(m_Brush, m_Pen, DstOffset, DstRestriction, translation))
			{
				if (DstBrushAndPen == null)
					return;

				GraphicsPath DstPath = null;
				try
				{
					// For sizes the context does not accept, DstPath stays null. The fill is then
					// skipped and the outline is drawn segment by segment.
					if (context.IsSafeSize(boundsSize))
					{
						DstPath = Get(polyBezierArea, translation);
					}

					if (DstBrushAndPen.Brush != null)
					{
						context.BeginEraser(m_Brush.IsEraser);
						try
						{
							Draw(context, DstBrushAndPen.Brush, DstPath);
						}
						finally
						{
							context.EndEraser();
						}
					}

					if (DstBrushAndPen.Pen != null)
					{
						context.BeginEraser(m_Pen.IsEraser);
						try
						{
							Draw(context, m_Pen, DstBrushAndPen.Pen, polyBezierArea, DstPath, translation);
						}
						finally
						{
							context.EndEraser();
						}
					}
				}
				finally
				{
					if (DstPath != null)
						DstPath.Dispose();
				}
			}
		}


		public override void Draw(ElementDrawFragmentContextGdi2D context)
		{
			var PolyBezierArea = m_PolyBezierArea;

			Vector2 DstBoundsCenter;
			Vector2 DstBoundsSize;
			Matrix2D? DstTranslation;
			var DstPoints = PolyBezierArea.Points;
			if (DstPoints != null)
			{
				// An area with fewer than three points draws nothing.
				if (DstPoints.Length >= 3)
				{
					if (m_Matrix != null)
					{
						// Transforms a clone, so the stored area stays untransformed across
						// repeated draws.
						PolyBezierArea = PolyBezierArea.Clone();
						PolyBezierArea.Transform(m_Matrix.Value);
					}

					var SrcBounds = PolyBezierArea.Bounds;
					DstBoundsCenter = SrcBounds.Center;
					DstBoundsSize = SrcBounds.Size;
					Vector2 SrcTranslation;
					// When a matrix is returned, it is pushed for the draw and SrcTranslation is
					// added to every point. Otherwise the points are drawn as they are.
					DstTranslation = context.GetSuitableTranslation(DstBoundsCenter, out SrcTranslation);
					if (DstTranslation != null)
					{
						context.PushTransform(DstTranslation.Value);
						try
						{
							this.Draw(context, PolyBezierArea, DstBoundsCenter, DstBoundsSize, SrcTranslation);
						}
						finally
						{
							context.PopTransform();
						}
					}
					else
					{
						this.Draw(context, PolyBezierArea, DstBoundsCenter, DstBoundsSize, null);
					}
				}
			}
		}
	}
}
