/*
 * Draws a stored poly-Bezier outline through GDI. The public Draw ignores curves with fewer than
 * four points, applies the optional matrix to a copy, and asks the context for a translation near
 * the curve's centre, pushing it around the inner Draw. The inner Draw creates a pen, brackets
 * drawing with eraser begin and end calls, and disposes the pen. DrawPolyBezier sends every point
 * to one DrawBeziers call when the size is safe for GDI; otherwise it draws segment by segment,
 * skipping those outside the viewport clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
	public sealed class PolyBezierElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D {
		private readonly ElementPenFragmentGdi2D _pen;
		private readonly Matrix2D? _matrix;
		private readonly PolyBezier2D _polyBezier2D;

		public PolyBezierElementDrawFragmentGdi2D(ElementPenFragmentGdi2D pen, Matrix2D? matrix, PolyBezier2D polyBezier) {
			this._pen = pen;
			this._matrix = matrix;
			this._polyBezier2D = polyBezier.Clone();
		}

		/// <summary>
		/// Each segment's rough bounds are tested against the viewport clip rect when one exists.
		/// Safe-size segments are shifted by translate and drawn directly, while larger ones go to
		/// DrawClippedBezier with translate passed separately.
		/// </summary>
		internal static void DrawBezierSegments(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D pen, ElementPenGdi2D gdiPen, IEnumerable<Bezier2D> beziers, Vector2? translate) {
			Rect2D bounds = default(Rect2D);
			Rect2D? optionalViewportClipBounds = context.GetViewportClipRect(pen);
			foreach (Bezier2D bezier2D in beziers) {
				bounds = bezier2D.RoughBounds;
				if (optionalViewportClipBounds.HasValue && !optionalViewportClipBounds.Value.IntersectsWith(bounds)) {
					continue;
				}

				Bezier2D offsetBezier2D = bezier2D;
				if (context.IsSafeSize(bounds.Size)) {
					if (translate.HasValue) {
						offsetBezier2D.Origin += translate.Value;
					}

					BezierElementDrawFragmentGdi2D.DrawBezierOutline(context, gdiPen, offsetBezier2D);
				} else {
					BezierElementDrawFragmentGdi2D.DrawClippedBezier(context, optionalViewportClipBounds, gdiPen, offsetBezier2D, translate);
				}
			}
		}

		private static void DrawPolyBezier(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D pen, ElementPenGdi2D gdiPen, PolyBezier2D polyBezier, Vector2 size, Vector2? translate) {
			if (context.IsSafeSize(size)) {
				Vector2[] points = polyBezier.Points;
				if (translate.HasValue) {
					// Translation is applied to a cloned array so the array returned by Points is
					// not written to.
					points = (Vector2[])points.Clone();
					for (int i = 0; i < points.Length; ++i) {
						points[i] += translate.Value;
					}
				}

				System.Drawing.Graphics graphics = context.Graphics;
				Func<Vector2, System.Drawing.PointF> selector = (point) => GeometryConverter.ToGdi(point);
				System.Drawing.PointF[] gdiPoints = points.Select(selector).ToArray();
				// The GDI call is wrapped in a callback so that gdiPen.Draw supplies the pen it
				// draws with.
				gdiPen.Draw(context, new ElementPenGdi2D.DrawGeometry((pen_) => {
					graphics.DrawBeziers(pen_, gdiPoints);
				}));
			} else {
				DrawBezierSegments(context, pen, gdiPen, polyBezier.Edges, translate);
			}
		}

		private void Draw(ElementDrawFragmentContextGdi2D context, PolyBezier2D bezier2D, Vector2 size, Vector2? translate) {
			// The pen starts as null so the finally block disposes it only if CreatePen returned
			// one.
			ElementPenGdi2D gdiPen = null;
			try {
				DrawRestrictionGdi2D restriction = context.GetDrawRestriction(size);
				// The solid-pen restriction is cleared, so the pen keeps its dashes.
				restriction &= ~DrawRestrictionGdi2D.SolidPen;
				gdiPen = context.CreatePen(this._pen, restriction);

				context.BeginEraser(_pen.IsEraser);
				try {
					DrawPolyBezier(context, this._pen, gdiPen, bezier2D, size, translate);
				} finally {
					// This runs in finally so every BeginEraser gets its EndEraser, even when
					// drawing throws.
					context.EndEraser();
				}
			} finally {
				if (gdiPen != null) {
					gdiPen.Dispose();
				}
			}
		}

		public override void Draw(ElementDrawFragmentContextGdi2D context) {
			// Transform is applied to a copy of this field's instance, so the stored curve keeps
			// its untransformed coordinates across calls; the constructor's clone keeps the
			// caller's curve unchanged.
			PolyBezier2D bezier2D = this._polyBezier2D;
			Vector2[] points = bezier2D.Points;
			if (points == null) {
				return;
			} else if (points.Length < 4) {
				return;
			}

			Matrix2D? transform = this._matrix;
			if (transform.HasValue) {
				bezier2D = bezier2D.Clone();
				bezier2D.Transform(transform.Value);
			}

			Rect2D contentBounds = bezier2D.RoughBounds;
			Vector2 origin = contentBounds.Center;
			Vector2 size = contentBounds.Size;

			Vector2 translate;
			// If a transform is returned, translate shifts the points inside that pushed
			// transform; otherwise no translation is passed on.
			Matrix2D? pushTransform = context.GetSuitableTranslation(origin, out translate);
			if (pushTransform.HasValue) {
				context.PushTransform(pushTransform.Value);
				try {
					this.Draw(context, bezier2D, size, translate);
				} finally {
					context.PopTransform();
				}
			} else {
				this.Draw(context, bezier2D, size, null);
			}
		}
	}
}
