/*
 * Draws a stroked elliptical arc through GDI+. The public Draw applies the optional stored matrix
 * to the arc. DrawArcTranslated then asks the context for a suitable translation and, when it gets
 * a matrix, pushes it around the private Draw. That method creates the pen and brackets drawing
 * with a begin/end eraser pair. It uses a native GDI arc when the context calls the size safe, and
 * otherwise a polyline approximation drawn edge by edge with clipping.
 */
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class EllipticalArcElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
		private readonly ElementPenFragmentGdi2D fragmentPen;
		/// <summary>
		/// Optional matrix applied to the arc in Draw before drawing; null leaves the arc as
		/// stored.
		/// </summary>
		private readonly Matrix2D? transform;
		private readonly EllipticalArc2D ellipticalArc;

		public EllipticalArcElementDrawFragmentGdi2D(ElementPenFragmentGdi2D pen, Matrix2D? matrix, EllipticalArc2D ellipticalArc)
		{
			this.fragmentPen = pen;
			this.transform = matrix; 
			this.ellipticalArc = ellipticalArc;
		}

		internal static void DrawArcOutline(ElementDrawFragmentContextGdi2D context, ElementPenGdi2D pen, EllipticalArc2D arc)
		{
			ArcRenderState state = new ArcRenderState();
			float rotation;
			// Nothing is drawn when the bounds conversion reports false.
			if (GdiGeometryExtensions.GetGdiEllipticalArcBounds(arc, out state.Bounds, out state.StartAngle, out state.SweepAngle, out rotation))
			{
				state.Graphics = context.Graphics;
				// GDI's DrawArc works in an axis-aligned rectangle, so a rotated arc is added to a
				// path and rotated about its centre by arc.Angle converted to degrees.
				if (arc.Angle != 0d)
				{
					using (System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath())
					{
						graphicsPath.AddArc(state.Bounds, state.StartAngle, state.SweepAngle);
						using (System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix())
						{
							float angle = (float)AngleType.ToDegree(arc.Angle);
							System.Drawing.PointF point = GeometryConverter.ToGdi(arc.Center);
							matrix.RotateAt(angle, point);
							graphicsPath.Transform(matrix);
						}
						pen.Draw(context, graphicsPath);
					}
				}
				else
				{
					// For an unrotated arc the pen is handed StrokeArc as a delegate, which draws
					// with the graphics, bounds and angles held in state.
					pen.Draw(context, new ElementPenGdi2D.DrawGeometry(state.StrokeArc));
				}
			}
		}

		internal static void DrawApproximatedArc(ElementDrawFragmentContextGdi2D context, Rect2D? viewportClipRect, double pseudoDifference, ElementPenGdi2D pen, EllipticalArc2D arc, Vector2? translation)
		{
			// The division count comes from the arc and the pseudo-difference tolerance, and each
			// polyline edge is drawn as a clipped line against the viewport clip rectangle.
			int count = arc.GetPseudoDivisionCount(pseudoDifference);
			Polyline2D polyline = arc.GetPseudoPolyline(count);
			foreach (Line2D edge in polyline.Edges)
			{
				LineElementDrawFragmentGdi2D.DrawClipped(context, viewportClipRect, pen, edge, translation, true);
			}
		}

		private static void Draw(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D pen, EllipticalArc2D arc, Vector2? translation)
		{
			ElementPenGdi2D fragmentPen = null;
			// This is the full extent on each axis, e.g. radius (3, 5) gives size (6, 10), which
			// decides both the restriction and the safe-size test.
			Vector2 size = arc.Radius * 2d;
			DrawRestrictionGdi2D restriction = context.GetDrawRestriction(size);
			// The solid-pen restriction is cleared, so the pen keeps its dashes.
			restriction &= ~DrawRestrictionGdi2D.SolidPen;
			fragmentPen = context.CreatePen(pen, restriction);
			// When no pen is created, the method returns before any eraser state is begun.
			if (fragmentPen == null)
			{
				return;
			}
			using (fragmentPen)
			{
				// EndEraser sits in finally so the begin/end pair stays balanced even if drawing
				// throws.
				context.BeginEraser(pen.IsEraser);
				try
				{
					if (context.IsSafeSize(size))
					{
						if (translation != null)
						{
							// The native branch adds the translation to the centre here, while the
							// approximated branch passes it on to the clipped line drawing
							// instead.
							arc.Center += translation.Value;
						}
						DrawArcOutline(context, fragmentPen, arc);
					}
					else
					{
						Rect2D? viewportClipRect = context.GetViewportClipRect(pen);
						double pseudoDifference = context.PseudoDifference;
						DrawApproximatedArc(context, viewportClipRect, pseudoDifference, fragmentPen, arc, translation);
					}
				}
				finally
				{
					context.EndEraser();
				}
			}
		}

		internal static void DrawArcTranslated(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D pen, EllipticalArc2D arc)
		{
			// The arc centre is the translation candidate; when the context returns a matrix,
			// drawing runs under it with suitableTranslation, and PopTransform in finally restores
			// the transform.
			Vector2 translation = arc.Center;
			Matrix2D? matrix = context.GetSuitableTranslation(translation, out Vector2 suitableTranslation);
			if (matrix.HasValue)
			{
				context.PushTransform(matrix.Value);
				try
				{
					Draw(context, pen, arc, suitableTranslation);
				}
				finally
				{
					context.PopTransform();
				}
			}
			else
			{
				Draw(context, pen, arc, null);
			}
		}

		public override void Draw(ElementDrawFragmentContextGdi2D context)
		{
			EllipticalArc2D ellipticalArc = this.ellipticalArc;
			Matrix2D? transform = this.transform;
			if (transform.HasValue)
			{
				Matrix2D? matrix = this.transform;
				ellipticalArc.Transform(matrix.Value);
			}
			DrawArcTranslated(context, fragmentPen, ellipticalArc);
		}

		private sealed class ArcRenderState
		{
			/// <summary>
			/// GetGdiEllipticalArcBounds fills the bounds and angles, and Graphics is set
			/// afterwards; StrokeArc needs all of them.
			/// </summary>
			public System.Drawing.RectangleF Bounds;
			public float StartAngle;
			public float SweepAngle;
			public System.Drawing.Graphics Graphics;

			public ArcRenderState()
			{
			}

			public void StrokeArc(System.Drawing.Pen pen)
			{
				this.Graphics.DrawArc(pen, Bounds, StartAngle, SweepAngle);
			}
		}
	}
}
