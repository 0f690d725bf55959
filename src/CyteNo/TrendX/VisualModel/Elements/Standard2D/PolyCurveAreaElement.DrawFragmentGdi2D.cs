/*
 * Fills and strokes a closed poly-curve area through GDI+. The public Draw skips areas with fewer
 * than two points and applies the optional matrix to a clone of the stored area. It then uses the
 * rough bounds' centre and size to ask the context for a translation, which it pushes around the
 * inner Draw when one is given. The inner Draw creates brush and pen together, builds one
 * GraphicsPath shared by the fill and, where allowed, the stroke, and disposes it afterwards. The
 * fill runs before the stroke, so the outline lands on top, and each runs inside its own eraser
 * begin/end pair.
 */
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class PolyCurveAreaElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
		private readonly ElementBrushFragmentGdi2D fragmentBrush;
		private readonly ElementPenFragmentGdi2D fragmentPen;
		private readonly Matrix2D? transform;
		private readonly PolyCurveArea2D polyCurveArea;

		public PolyCurveAreaElementDrawFragmentGdi2D(ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, Matrix2D? matrix, PolyCurveArea2D polyCurveArea)
		{
			this.fragmentBrush = brush;
			this.fragmentPen = pen;
			this.transform = matrix; 
			// The input is cloned so that later changes to the caller's area do not reach this
			// fragment.
			this.polyCurveArea = polyCurveArea.Clone();

		}

		/// <summary>
		/// Only the brush fragment's resources are kept; the result is true with no brush,
		/// otherwise whatever the brush reports.
		/// </summary>
		public override bool KeepResources()
		{
			bool succeeded = true;
			if (this.fragmentBrush != null)
			{
				succeeded &= this.fragmentBrush.KeepResources();
			}
			return succeeded;
		}

		/// <summary>
		/// Mirrors KeepResources and releases only the brush fragment.
		/// </summary>
		public override void UnkeepResources()
		{
			if (this.fragmentBrush != null)
			{
				this.fragmentBrush.UnkeepResources();
			}
		}

		private static void Draw(ElementDrawFragmentContextGdi2D context, ElementBrushGdi2D brush, System.Drawing.Drawing2D.GraphicsPath path)
		{
			System.Drawing.Graphics graphics = context.Graphics;
			// With a brush present, a null path means the size was not safe, so no fill is drawn.
			if (path != null)
			{
				brush.Draw(context, path);
			}
		}

		private static void Draw(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D pen, ElementPenGdi2D fragmentPen, PolyCurveArea2D polyCurveArea, bool safeDrawing, System.Drawing.Drawing2D.GraphicsPath path, Vector2? translation)
		{
			System.Drawing.Graphics graphics = context.Graphics;
			// At a safe size the stroke follows the shared path, unless there is no path or
			// CapsDashStyle is true for this pen; then the edges are drawn one by one. Unsafe
			// sizes always go through clipped edges.
			if (safeDrawing)
			{
				if (path == null)
				{
					PolyCurveElementDrawFragmentGdi2D.DrawEdges(context, pen, fragmentPen, polyCurveArea.Edges, translation);
				}
				else if (context.CapsDashStyle(pen))
				{
					PolyCurveElementDrawFragmentGdi2D.DrawEdges(context, pen, fragmentPen, polyCurveArea.Edges, translation);
				}
				else
				{
					fragmentPen.Draw(context, path);
				}
			}
			else
			{
				PolyCurveElementDrawFragmentGdi2D.DrawClippedEdges(context, pen, fragmentPen, polyCurveArea.Edges, translation);
			}
		}

		private void Draw(ElementDrawFragmentContextGdi2D context, PolyCurveArea2D polyCurveArea, Vector2 offset, Vector2 size, Vector2? translation)
		{
			bool safeDrawing;
			System.Drawing.Drawing2D.GraphicsPath path;
			DrawRestrictionGdi2D restriction = context.GetDrawRestriction(size);
			restriction &= ~DrawRestrictionGdi2D.SolidPen;
			// The solid-pen restriction is cleared, so the pen keeps its dashes; the shift is passed to
			// the brush and pen as a vector.
			ElementBrushAndPenGdi2D fragmentBrushAndPen = context.CreateBrushAndPen(this.fragmentBrush, this.fragmentPen, offset, restriction, translation);
			if (fragmentBrushAndPen != null)
			{
				using (fragmentBrushAndPen)
				{
					path = null;
					safeDrawing = context.IsSafeSize(size);
					if (safeDrawing)
					{
						// The path is built only when something will use it: a fill, or a stroke
						// that CapsDashStyle does not send to per-edge drawing.
						if (fragmentBrushAndPen.Brush != null || !context.CapsDashStyle(this.fragmentPen))
						{
							path = PolyCurveElementDrawFragmentGdi2D.BuildPath(polyCurveArea.Points, true, translation);
						}
					}
					try
					{
						if (fragmentBrushAndPen.Brush != null)
						{
							context.BeginEraser(this.fragmentBrush.IsEraser);
							try
							{
								Draw(context, fragmentBrushAndPen.Brush, path);
							}
							finally
							{
								context.EndEraser();
							}
						}
						if (fragmentBrushAndPen.Pen != null)
						{
							context.BeginEraser(this.fragmentPen.IsEraser);
							try
							{
								Draw(context, this.fragmentPen, fragmentBrushAndPen.Pen, polyCurveArea, safeDrawing, path, translation);
							}
							finally
							{
								context.EndEraser();
							}
						}
					}
					finally
					{
						// The GraphicsPath holds a GDI+ handle, so it is disposed in finally; it
						// is null when the size was unsafe or nothing needed it.
						path?.Dispose();
					}
				}
			}
		}

		public override void Draw(ElementDrawFragmentContextGdi2D context)
		{
			PolyCurvePoint2D[] points = this.polyCurveArea.Points;
			Vector2 offset;
			// A null point array, or one with fewer than two points, draws nothing.
			if (points != null && points.Length >= 2)
			{
				PolyCurveArea2D polyCurveArea = this.polyCurveArea;
				if (this.transform.HasValue)
				{
					Matrix2D? matrix = this.transform;
					// The clone keeps the stored area untransformed, so repeated Draw calls do not
					// stack the matrix.
					polyCurveArea = polyCurveArea.Clone();
					polyCurveArea.Transform(matrix.Value);
				}
				Vector2 size;
				Matrix2D? matrix2;
				Vector2 suitableTranslation;
				Rect2D rect = polyCurveArea.RoughBounds;
				// Example: rough bounds from (0,0) to (10,4) give offset (5,2) and size (10,4).
				// The offset is both the translation candidate and the value handed to
				// CreateBrushAndPen.
				offset = rect.Center;
				size = rect.Size;
				matrix2 = context.GetSuitableTranslation(offset, out suitableTranslation);
				if (matrix2.HasValue)
				{
					context.PushTransform(matrix2.Value);
					try
					{
						this.Draw(context, polyCurveArea, offset, size, suitableTranslation);
					}
					finally
					{
						context.PopTransform();
					}
				}
				else
				{
					this.Draw(context, polyCurveArea, offset, size, null);
				}
			}
		}
	}
}
