/*
 * Draws a line element with GDI+ using an element pen. Draw applies the optional matrix, asks the
 * context for a safe version of the line and stops if there is none, then may push a translation
 * around the drawing. The instance DrawLine shifts the line, creates a pen that keeps its dashes,
 * and strokes inside eraser mode. The static DrawClipped lets callers clip a line to a rectangle
 * and choose square or round ends.
 */
using System.Drawing;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
	public sealed class LineElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D {
		readonly ElementPenFragmentGdi2D pen;
		readonly Matrix2D? matrix;
		readonly Line2D line;

		public LineElementDrawFragmentGdi2D(ElementPenFragmentGdi2D pen, Matrix2D? matrix, Line2D line) : base() {
			this.pen = pen;
			this.matrix = matrix;
			this.line = line;
		}

		internal static void DrawLine(ElementDrawFragmentContextGdi2D context, ElementPenGdi2D pen, Line2D line) {
			_ = context.Graphics;
			PointF point;
			PointF point2;
			GdiGeometryExtensions.GetGdiLinePoints(line, out point, out point2);
			// The final argument is true here, which matches passing round as false in
			// DrawClipped.
			pen.DrawLine(context, point, point2, true);
		}

		internal static void DrawClipped(ElementDrawFragmentContextGdi2D context, Rect2D? rect, ElementPenGdi2D pen, Line2D line, Vector2? translation, bool round) {
			if (rect.HasValue) {
				// Only the first remaining segment is drawn; an empty result means the line lies
				// wholly outside the rect.
				var clippedLine = Line2D.Clip(line, rect.Value);
				if (clippedLine.Remains.Count == 0) {
					return;
				}
				line = clippedLine.Remains[0];
			}
			// The translation is applied after clipping, so the rect is in untranslated
			// coordinates.
			if (translation.HasValue) {
				line.Origin = line.Origin + translation.Value;
			}
			_ = context.Graphics;
			PointF point;
			PointF point2;
			GdiGeometryExtensions.GetGdiLinePoints(line, out point, out point2);
			// The end-cap flag is the inverse of round.
			pen.DrawLine(context, point, point2, !round);
		}

		void DrawLine(ElementDrawFragmentContextGdi2D context, Line2D line, Vector2? translation) {
			if (translation.HasValue) {
				line.Origin = line.Origin + translation.Value;
			}
			// As for the ellipse, the restriction comes from the line's rough bounds size and has
			// SolidPen cleared so dashes survive.
			var restriction = context.GetDrawRestriction(line.RoughBounds.Size);
			restriction &= ~DrawRestrictionGdi2D.SolidPen;
			using (var pen = context.CreatePen(this.pen, restriction)) {
				// A null pen means nothing is drawn, and eraser mode is never entered.
				if (pen == null) {
					return;
				}
				context.BeginEraser(this.pen.IsEraser);
				try {
					LineElementDrawFragmentGdi2D.DrawLine(context, pen, line);
				}
				finally {
					context.EndEraser();
				}
			}
		}

		public override void Draw(ElementDrawFragmentContextGdi2D context) {
			var line = this.line;
			if (this.matrix.HasValue) {
				line.Transform(this.matrix.Value);
			}
			// A null result means the line is not drawn at all.
			var safeLine = context.GetSafeLine(line, this.pen);
			if (!safeLine.HasValue) {
				return;
			}
			line = safeLine.Value;
			Vector2 result;
			// When a transform comes back, it is pushed and then popped in finally, and the out
			// offset shifts the line's origin.
			var translation = context.GetSuitableTranslation(line.Center, out result);
			if (translation.HasValue) {
				context.PushTransform(translation.Value);
				try {
					this.DrawLine(context, line, result);
				}
				finally {
					context.PopTransform();
				}
			}
			else {
				this.DrawLine(context, line, default(Vector2?));
			}
		}
	}
}
