/*
 * Draws an axis-aligned rectangle, with a brush and a pen, into a WPF drawing context, optionally
 * after applying a matrix. Draw lets Rect2D.TransformSuitably decide the resulting shape: a
 * rectangle stays here, while a rotated rectangle or a general polygon is handed to the static
 * helpers of the rotated-rectangle and polygon fragments. A translation from the context may be
 * pushed around the drawing, with the matching offset passed down so that brush, pen and geometry
 * shift together.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using Geometry = System.Windows.Media.Geometry;
	public sealed class RectElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
	{
		/// <summary>
		/// The brush, pen, optional matrix and rectangle are fixed at construction; a null matrix
		/// means the rectangle is drawn as given.
		/// </summary>
		private readonly ElementBrushFragmentWpf2D brush;
		private readonly ElementPenFragmentWpf2D pen;
		private readonly Matrix2D? matrix;
		private readonly Rect2D rect;
	    public RectElementDrawFragmentWpf2D(ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen, Matrix2D? matrix, Rect2D rect)
		{
			this.brush = brush;
			this.pen = pen;
			this.matrix = matrix;
			this.rect = rect;
		}

		/// <summary>
		/// When size fails IsSafeSize, the fill is dropped and only the outline edges are stroked.
		/// Otherwise the whole rectangle is drawn as WPF geometry, either in one combined call or
		/// as a fill followed by a separate pen stroke.
		/// </summary>
		private void DrawRect(ElementDrawFragmentContextWpf2D context, Rect2D rect, Vector2? offset)
		{
			Vector2 size = rect.Size;
			Vector2 center = rect.Center;
			DrawRestrictionWpf2D drawRestrictionWpf2D = context.GetDrawRestriction(size);
			drawRestrictionWpf2D &= ~DrawRestrictionWpf2D.NullBrush;
			ElementBrushAndPenWpf2D elementBrushAndPenWpf2D = context.CreateBrushAndPen(this.brush, this.pen, center, drawRestrictionWpf2D, offset);
			// A null brush-and-pen pair means there is nothing to draw, so the drawing context is
			// never touched.
			if (elementBrushAndPenWpf2D == null)
			{
				return;
			}
			DrawingContext drawingContext = context.DrawingContext;
			if (!context.IsSafeSize(size))
			{
				// Unsafe sizes get no fill at all, so without a pen nothing is drawn.
				if (elementBrushAndPenWpf2D.Pen == null)
				{
					return;
				}
				Rect2D? clipRect = context.GetViewportClipRect(this.pen);
				Line2D[] edges = rect.Edges;
				for (int i = 0; i < edges.Length; i++)
				{
					Line2D edge = edges[i];
					// Each edge is clipped to the viewport rectangle for this pen, and the offset
					// is handed to ClipAndDrawLine, not added to the rectangle.
					LineElementDrawFragmentWpf2D.ClipAndDrawLine(context, clipRect, elementBrushAndPenWpf2D.Pen, edge, offset, false);
				}
				return;
			}
			if (offset.HasValue)
			{
				// Rect2D is a value type, so shifting rect changes only this local copy and leaves
				// the stored rect untouched.
				rect.Origin += offset.Value;
			}
			// If CapsDashStyle is false, fill and stroke go through a single DrawGeometry call.
			// Otherwise the fill is drawn without a pen and the outline is stroked afterwards by
			// the pen's own DrawRect.
			if (!context.CapsDashStyle(this.pen))
			{
				Geometry strokeGeometry = rect.GetWindowsGeometry();
				elementBrushAndPenWpf2D.Draw(context, new ElementBrushAndPenWpf2D.DrawGeometry(delegate(Brush fillBrush, Pen strokePen)
				{
					drawingContext.DrawGeometry(fillBrush, strokePen, strokeGeometry);
				}));
				return;
			}
			if (elementBrushAndPenWpf2D.Brush != null)
			{
				Geometry fillGeometry = rect.GetWindowsGeometry();
				elementBrushAndPenWpf2D.Brush.Draw(context, new ElementBrushWpf2D.FillGeometry(delegate(Brush fillBrush)
				{
					drawingContext.DrawGeometry(fillBrush, (Pen)null, fillGeometry);
				}));
			}
			if (elementBrushAndPenWpf2D.Pen == null)
			{
				return;
			}
			// The rectangle has already been shifted by the offset above.
			elementBrushAndPenWpf2D.Pen.DrawRect(context, rect, true, null);
		}

		/// <summary>
		/// When the context offers no translation for the centre, the rectangle is drawn with no
		/// offset; otherwise PopTransform in finally keeps the push and pop paired even if drawing
		/// throws.
		/// </summary>
		private void DrawRectWithTransform(ElementDrawFragmentContextWpf2D context, Rect2D rect)
		{
			Vector2 center = rect.Center;
			Vector2 offset;
			Matrix2D? suitableTranslation = context.GetSuitableTranslation(center, out offset);
			if (!suitableTranslation.HasValue)
			{
				this.DrawRect(context, rect, null);
				return;
			}
			context.PushTransform(suitableTranslation.Value);
			try
			{
				this.DrawRect(context, rect, new Vector2?(offset));
			}
			finally
			{
				context.PopTransform();
			}
		}

		public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
			// Kind stays 0 without a matrix, so this.rect is drawn as is. A kind other than 0, 1
			// or 2 matches no case and draws nothing.
			int kind = 0;
			Rect2D transformedRect = this.rect;
			RotatedRect2D rotatedRect = default(RotatedRect2D);
			Polygon2D polygon = default(Polygon2D);
			Matrix2D? matrix = this.matrix;
			if (matrix.HasValue)
			{
				kind = Rect2D.TransformSuitably(this.rect, this.matrix.Value, out transformedRect, out rotatedRect, out polygon);
			}
			switch (kind)
			{
			case 0:
				this.DrawRectWithTransform(context, transformedRect);
				return;
			case 1:
				RotatedRectElementDrawFragmentWpf2D.DrawRotatedRectWithTransform(context, this.brush, this.pen, rotatedRect);
				return;
			case 2:
				PolygonElementDrawFragmentWpf2D.DrawPolygon(context, this.brush, this.pen, polygon);
				return;
			}
		}
	}
}
