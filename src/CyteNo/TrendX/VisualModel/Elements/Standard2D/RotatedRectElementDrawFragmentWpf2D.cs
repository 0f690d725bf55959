/*
 * Draws a rotated rectangle, with a brush and a pen, into a WPF drawing context. Without a matrix,
 * Draw goes through DrawRotatedRectWithTransform, the same static entry that the axis-aligned
 * rectangle fragment uses for its rotated results. With a matrix, the shape is converted into a
 * polygon and drawn by the polygon fragment. The drawing steps follow the axis-aligned case,
 * except that a separate stroke is drawn edge by edge with the pen's DrawLine.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using Geometry = System.Windows.Media.Geometry;
	public sealed class RotatedRectElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
	{
		private readonly ElementBrushFragmentWpf2D brush;
		private readonly ElementPenFragmentWpf2D pen;
		private readonly Matrix2D? matrix;
		private readonly RotatedRect2D rotatedRect;
	    public RotatedRectElementDrawFragmentWpf2D(ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen, Matrix2D? matrix, RotatedRect2D rotatedRect)
		{
			this.brush = brush;
			this.pen = pen;
			this.matrix = matrix;
			this.rotatedRect = rotatedRect;
		}

		/// <summary>
		/// The method is static and takes brush and pen as arguments, so it works for callers with
		/// no instance of this fragment. Size and centre decide the draw restriction, the anchor
		/// for brush and pen, and whether the size is safe to draw as geometry.
		/// </summary>
		private static void DrawRotatedRect(ElementDrawFragmentContextWpf2D context, ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen, RotatedRect2D rotatedRect, Vector2? offset)
		{
			Vector2 center = rotatedRect.Center;
			Vector2 size = rotatedRect.Size;
			DrawRestrictionWpf2D drawRestrictionWpf2D = context.GetDrawRestriction(size);
			drawRestrictionWpf2D &= ~DrawRestrictionWpf2D.NullBrush;
			ElementBrushAndPenWpf2D elementBrushAndPenWpf2D = context.CreateBrushAndPen(brush, pen, center, drawRestrictionWpf2D, offset);
			// A null pair means neither a fill nor a stroke is available, so drawing stops before
			// the context is used.
			if (elementBrushAndPenWpf2D == null)
			{
				return;
			}
			DrawingContext drawingContext = context.DrawingContext;
			if (!context.IsSafeSize(size))
			{
				// For sizes that are not safe, only pen strokes are drawn, so a missing pen ends
				// drawing here.
				if (elementBrushAndPenWpf2D.Pen == null)
				{
					return;
				}
				// The clip rectangle is derived from the pen fragment, and each edge is clipped
				// against it by ClipAndDrawLine, which also receives the offset.
				Rect2D? clipRect = context.GetViewportClipRect(pen);
				Line2D[] clippedEdges = rotatedRect.Edges;
				for (int i = 0; i < clippedEdges.Length; i++)
				{
					Line2D line2D = clippedEdges[i];
					LineElementDrawFragmentWpf2D.ClipAndDrawLine(context, clipRect, elementBrushAndPenWpf2D.Pen, line2D, offset, false);
				}
				return;
			}
			if (offset.HasValue)
			{
				// The origin shift happens only on the geometry path, after the unsafe-size branch
				// has returned.
				rotatedRect.Origin += offset.Value;
			}
			// If CapsDashStyle is false, fill and stroke are drawn together from one geometry.
			// Otherwise the fill is drawn alone and the stroke follows as separate lines.
			if (!context.CapsDashStyle(pen))
			{
				Geometry strokeGeometry = rotatedRect.GetWindowsGeometry();
				elementBrushAndPenWpf2D.Draw(context, new ElementBrushAndPenWpf2D.DrawGeometry(delegate(Brush fillBrush, Pen strokePen)
				{
					drawingContext.DrawGeometry(fillBrush, strokePen, strokeGeometry);
				}));
				return;
			}
			if (elementBrushAndPenWpf2D.Brush != null)
			{
				Geometry fillGeometry = rotatedRect.GetWindowsGeometry();
				elementBrushAndPenWpf2D.Brush.Draw(context, new ElementBrushWpf2D.FillGeometry(delegate(Brush fillBrush)
				{
					drawingContext.DrawGeometry(fillBrush, (Pen)null, fillGeometry);
				}));
			}
			if (elementBrushAndPenWpf2D.Pen == null)
			{
				return;
			}
			ElementPenWpf2D elementPenWpf2D = elementBrushAndPenWpf2D.Pen;
			// The edges are read after the origin shift, so each stroked line already includes the
			// offset.
			Line2D[] edges = rotatedRect.Edges;
			for (int i = 0; i < edges.Length; i++)
			{
				Line2D edge = edges[i];
				elementPenWpf2D.DrawLine(context, edge, true, null);
			}
		}

		/// <summary>
		/// The rectangle fragment's Draw calls this for its kind 1 result. If the context returns
		/// no translation for the centre, drawing goes ahead with no offset; otherwise the pushed
		/// transform is popped in finally.
		/// </summary>
		internal static void DrawRotatedRectWithTransform(ElementDrawFragmentContextWpf2D context, ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen, RotatedRect2D rotatedRect)
		{
			Vector2 center = rotatedRect.Center;
			Vector2 offset;
			Matrix2D? matrix2D = context.GetSuitableTranslation(center, out offset);
			if (!matrix2D.HasValue)
			{
				DrawRotatedRect(context, brush, pen, rotatedRect, null);
				return;
			}
			context.PushTransform(matrix2D.Value);
			try
			{
				DrawRotatedRect(context, brush, pen, rotatedRect, new Vector2?(offset));
			}
			finally
			{
				context.PopTransform();
			}
		}

		/// <summary>
		/// Any matrix, even one that keeps the shape a rotated rectangle, sends drawing down the
		/// polygon path through RotatedRect2D.Transform.
		/// </summary>
		public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
			Matrix2D? matrix = this.matrix;
			if (!matrix.HasValue)
			{
				RotatedRectElementDrawFragmentWpf2D.DrawRotatedRectWithTransform(context, this.brush, this.pen, this.rotatedRect);
				return;
			}
			RotatedRect2D rotatedRect2D = this.rotatedRect;
			Matrix2D? matrix2D = this.matrix;
			Polygon2D polygon = RotatedRect2D.Transform(rotatedRect2D, matrix2D.Value);
			PolygonElementDrawFragmentWpf2D.DrawPolygon(context, this.brush, this.pen, polygon);
		}
	}
}
