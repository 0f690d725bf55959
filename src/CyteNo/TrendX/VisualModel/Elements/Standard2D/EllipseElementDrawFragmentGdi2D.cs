/*
 * Draws an ellipse element with GDI+, filling it with an optional brush and outlining it with an
 * optional pen. Draw applies the optional matrix to the ellipse, and DrawWithTransform may push a
 * translation onto the context, passing the offset that goes with it. The core DrawEllipse creates
 * the brush and pen for the ellipse's size and then takes one of three routes: an axis-aligned
 * fill and outline, a rotated path, or, for sizes the context reports as unsafe, an outline-only
 * approximated arc. Every fill or stroke runs between BeginEraser and EndEraser, and EndEraser is
 * reached through finally.
 */
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using GdiPath = System.Drawing.Drawing2D.GraphicsPath;
using GdiMatrix = System.Drawing.Drawing2D.Matrix;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
	public sealed class EllipseElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D {
		readonly ElementBrushFragmentGdi2D brush;
		readonly ElementPenFragmentGdi2D pen;
		readonly Matrix2D? matrix;
		readonly Ellipse2D ellipse;

		public EllipseElementDrawFragmentGdi2D(ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, Matrix2D? matrix, Ellipse2D ellipse) : base() {
			this.brush = brush;
			this.pen = pen;
			this.matrix = matrix;
			this.ellipse = ellipse;
		}

		/// <summary>
		/// Only the brush is consulted; with no brush the result stays true, and otherwise it is
		/// the brush's own answer.
		/// </summary>
		public override bool KeepResources() {
			var result = true;
			if (this.brush != null) {
				result &= this.brush.KeepResources();
			}
			return result;
		}

		public override void UnkeepResources() {
			if (this.brush != null) {
				this.brush.UnkeepResources();
			}
		}

		/// <summary>
		/// Handles an unrotated ellipse, so GDI+ can fill and outline the bounding rect directly.
		/// </summary>
		static void DrawEllipse(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, ElementBrushAndPenGdi2D brushAndPen, Rect2D rect) {
			var gdiRect = GeometryConverter.ToGdi(rect);
			var graphics = context.Graphics;
			if (brushAndPen.Brush != null) {
				context.BeginEraser(brush.IsEraser);
				GdiPath path = null;
				try {
					// The first delegate builds a path only if the brush asks for one; the finally
					// block disposes it only when it was created.
					brushAndPen.Brush.Draw(context, delegate {
						path = new GdiPath();
						path.AddEllipse(gdiRect);
						return path;
					}, delegate(System.Drawing.Brush impl) {
						graphics.FillEllipse(impl, gdiRect);
					});
				}
				finally {
					if (path != null) {
						path.Dispose();
					}
					context.EndEraser();
				}
			}
			if (brushAndPen.Pen != null) {
				context.BeginEraser(pen.IsEraser);
				try {
					brushAndPen.Pen.Draw(context, delegate(System.Drawing.Pen impl) {
						graphics.DrawEllipse(impl, gdiRect);
					});
				}
				finally {
					context.EndEraser();
				}
			}
		}

		/// <summary>
		/// Handles a rotated ellipse by turning an elliptical path about the rect's centre, then
		/// filling and stroking that path.
		/// </summary>
		static void DrawEllipse(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, ElementBrushAndPenGdi2D brushAndPen, Rect2D rect, double angle) {
			using (var path = new GdiPath()) {
				var gdiRect = GeometryConverter.ToGdi(rect);
				path.AddEllipse(gdiRect);
				using (var matrix = new GdiMatrix()) {
					// GDI+ RotateAt takes degrees, so the angle is converted with
					// AngleType.ToDegree.
					var degreeAngle = (float)AngleType.ToDegree(angle);
					var gdiCenter = GeometryConverter.ToGdi(rect.Center);
					matrix.RotateAt(degreeAngle, gdiCenter);
					path.Transform(matrix);
				}
				_ = context.Graphics;
				if (brushAndPen.Brush != null) {
					context.BeginEraser(brush.IsEraser);
					try {
						brushAndPen.Brush.Draw(context, path);
					}
					finally {
						context.EndEraser();
					}
				}
				if (brushAndPen.Pen != null) {
					context.BeginEraser(pen.IsEraser);
					try {
						brushAndPen.Pen.Draw(context, path);
					}
					finally {
						context.EndEraser();
					}
				}
			}
		}

		static void DrawEllipse(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, Ellipse2D ellipse, Vector2? translation) {
			var center = ellipse.Center;
			var drawSize = ellipse.Radius * 2.0;
			// The restriction is chosen from the drawn size, twice the radius, before brush and
			// pen are created.
			var restriction = context.GetDrawRestriction(drawSize);
			// The solid-pen restriction is cleared, so the pen keeps its dashes.
			restriction &= ~DrawRestrictionGdi2D.SolidPen;
			using (var brushAndPen = context.CreateBrushAndPen(brush, pen, center, restriction, translation)) {
				// A null result means there is nothing to draw.
				if (brushAndPen == null) {
					return;
				}
				// The translation is added to the centre only on this route; the arc route below
				// receives it as an argument instead.
				if (context.IsSafeSize(drawSize)) {
					if (translation.HasValue) {
						ellipse.Center = ellipse.Center + translation.Value;
					}
					var rect = Rect2D.FromCenterSize(ellipse.Center, drawSize);
					// An angle of exactly zero takes the cheaper unrotated overload.
					if (ellipse.Angle != 0.0) {
						EllipseElementDrawFragmentGdi2D.DrawEllipse(context, brush, pen, brushAndPen, rect, ellipse.Angle);
					}
					else {
						EllipseElementDrawFragmentGdi2D.DrawEllipse(context, brush, pen, brushAndPen, rect);
					}
				}
				else if (brushAndPen.Pen != null) {
					var clipRect = context.GetViewportClipRect(pen);
					var pseudoDifference = context.PseudoDifference;
					// The arc spans 0 to 2π, the full ellipse.
					var arc = new EllipticalArc2D(ellipse, 0.0, AngleType.Pi * 2.0);
					EllipticalArcElementDrawFragmentGdi2D.DrawApproximatedArc(context, clipRect, pseudoDifference, brushAndPen.Pen, arc, translation);
				}
			}
		}

		internal static void DrawWithTransform(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, Ellipse2D ellipse) {
			var center = ellipse.Center;
			Vector2 adjustedTranslation;
			// When a transform comes back, it is pushed for the draw and popped in finally, and
			// the adjusted translation goes with it.
			var suitableTransform = context.GetSuitableTranslation(center, out adjustedTranslation);
			if (suitableTransform.HasValue) {
				context.PushTransform(suitableTransform.Value);
				try {
					EllipseElementDrawFragmentGdi2D.DrawEllipse(context, brush, pen, ellipse, adjustedTranslation);
				}
				finally {
					context.PopTransform();
				}
			}
			else {
				EllipseElementDrawFragmentGdi2D.DrawEllipse(context, brush, pen, ellipse, default(Vector2?));
			}
		}

		public override void Draw(ElementDrawFragmentContextGdi2D context) {
			var impl = this.ellipse;
			// Without a matrix the ellipse is drawn as stored.
			if (this.matrix.HasValue) {
				impl.Transform(this.matrix.Value);
			}
			EllipseElementDrawFragmentGdi2D.DrawWithTransform(context, this.brush, this.pen, impl);
		}
	}
}
