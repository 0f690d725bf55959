/*
 * Renders a poly curve element through GDI+. Draw copies the stored curve, applies the optional
 * element matrix, and lets the context choose a transform and translation from the curve's rough
 * bounds; internal_DrawPolyCurve then creates the pen and wraps drawing in eraser mode. BeginDraw
 * takes one of three routes from the bounds size and the pen: clipped per-edge drawing when the
 * size is not safe, direct per-edge drawing when CapsDashStyle holds, or otherwise a single
 * GraphicsPath from BuildPath. BuildPath makes a plain line or polygon path when every checked
 * point is a simple point, and an edge-by-edge path otherwise.
 */
using CyteNo.TrendX.Graphics.Gdi;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using System.Collections.Generic;

	using System.Linq;

	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.Math.Geometry;

	using System.Drawing.Drawing2D;
	using System.Drawing;
	using VisualModel.Devices.Gdi2D;

	public sealed class PolyCurveElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
		readonly ElementPenFragmentGdi2D pen;
		/// <summary>
		/// Optional element matrix; when set, Draw applies it to a fresh clone of the curve, so the
		/// stored curve is not transformed.
		/// </summary>
		readonly Matrix2D? matrix;

		readonly PolyCurve2D polyCurve;

		public PolyCurveElementDrawFragmentGdi2D(ElementPenFragmentGdi2D pen, Matrix2D? matrix, PolyCurve2D polyCurve)
		{
			this.pen = pen;
			this.matrix = matrix;

			// Stores a clone rather than the caller's instance, so later drawing works on its own
			// curve.
			this.polyCurve = polyCurve.Clone();
		}

		static GraphicsPath CreatePolyCurveGraphicsPath(PolyCurvePoint2D[] points, bool isClosed)
		{
			GraphicsPath result = new GraphicsPath();

			PointF[] gdiPoints = points.Select(_ => _.Position.ToGdi()).ToArray();

			// A polygon is used only for closed input with at least three points; for example, a
			// closed curve of two points falls to AddLines and becomes one open segment with no
			// closing edge.
			switch (isClosed && gdiPoints.Length >= 3)
			{
				case true:
					result.AddPolygon(gdiPoints);
					break;

				default:
					result.AddLines(gdiPoints);
					break;
			}
			return result;
		}

		static GraphicsPath CreateEdgeGraphicsPath(PolyCurvePoint2D[] points, bool isClosed)
		{
			// The path is created only when the first edge actually adds geometry, so a curve
			// whose edges all drop out returns null instead of an empty path.
			GraphicsPath result = null;

			foreach (var edge in PolyCurve2D.GetPolyEdges(points, isClosed))
			{
				switch (edge)
				{
					case Line2D line:
						{
							GdiGeometryExtensions.GetGdiLinePoints(line, out var begin, out var end);

							if (result == null)
								result = new GraphicsPath();

							result.AddLine(begin, end);

							break;
						}

					case Arc2D arc:
						{
							// An arc whose GDI bounds cannot be computed is skipped, leaving a gap
							// in the figure rather than failing the whole path.
							if (!GdiGeometryExtensions.GetGdiArcBounds(arc, out var rect, out var beginDegree, out var sweepDegree))
								break;

							if (result == null)
								result = new GraphicsPath();

							result.AddArc(rect, beginDegree, sweepDegree);

							break;
						}

					case EllipticalArc2D elipticalArc:
						{
							if (!GdiGeometryExtensions.GetGdiEllipticalArcBounds(elipticalArc, out var rect, out var beginDegree, out var sweepDegree, out var angle))
								break;

							if (result == null)
								result = new GraphicsPath();

							// With no rotation the arc goes straight into the result; otherwise it
							// must be built separately so the rotation touches only this arc.
							if (angle == 0.0F)
							{
								result.AddArc(rect, beginDegree, sweepDegree);
								break;
							}

							using (GraphicsPath path = new GraphicsPath())
							{
								path.AddArc(rect, beginDegree, sweepDegree);

								using (Matrix matrix = new Matrix())
								{
									// The rotation pivots on the centre of the arc's bounding
									// rectangle, so the arc turns in place around its ellipse
									// centre.
									PointF rotationCenter = new PointF(rect.X + rect.Width / 2.0F, rect.Y + rect.Height / 2.0F);

									matrix.RotateAt(angle, rotationCenter);

									path.Transform(matrix);
								}

								// connect: true joins the rotated arc to the previous segment
								// instead of starting a new figure, keeping the outline
								// continuous.
								result.AddPath(path, connect: true);
							}

							break;
						}
					case Bezier2D bezier:
						{
							GdiGeometryExtensions.GetGdiBezierPoints(bezier, out var begin, out var controlA, out var controlB, out var end);

							switch (result == null)
							{
								case true:
									result = new GraphicsPath();
									result.AddBezier(begin, controlA, controlB, end);
									break;

								default:
									result.AddBezier(begin, controlA, controlB, end);
									break;
							}
							break;
						}

					case Polyline2D polyline:
						{
							switch (result == null)
							{
								case true:
									result = new GraphicsPath();
									result.AddLines(polyline.Points.Select(_ => _.ToGdi()).ToArray());
									break;

								default:
									result.AddLines(polyline.Points.Select(_ => _.ToGdi()).ToArray());
									break;
							}
							break;
						}

					case PolyBezier2D polyBezier:
						{
							switch (result == null)
							{
								case true:
									result = new GraphicsPath();
									result.AddBeziers(polyBezier.Points.Select(_ => _.ToGdi()).ToArray());
									break;

								default:
									result.AddBeziers(polyBezier.Points.Select(_ => _.ToGdi()).ToArray());
									break;
							}
							break;
						}
				}
			}

			// No usable edge was found, so the caller gets null and draws nothing.
			switch (result == null)
			{
				case true:
					return null;
			}

			// Closing is applied once at the end, after all edges have been added to the same
			// figure.
			if (isClosed)
				result.CloseFigure();

			return result;
		}

		internal static GraphicsPath BuildPath(PolyCurvePoint2D[] points, bool isClosed, Vector2? delta)
		{
			if (points == null)
				return null;

			// Fewer than two points cannot form an edge, so null is returned and nothing is drawn.
			switch (points.Length >= 2)
			{
				case true:
					{
						switch (delta.HasValue)
						{
							case true:
								// The offset is applied to a cloned array, and the shifted points
								// are the ones handed to both path builders.
								points = (PolyCurvePoint2D[])points.Clone();
								for (int i = 0; i < points.Length; i++)
									points[i].Position += delta.Value;
								break;
						}

						var pnts = points.AsEnumerable();

						// For an open curve the last point's type is left out of the check; for
						// example, four points typed Point, Point, Point, Arc still give a
						// straight-line path.
						if (!isClosed)
							pnts = pnts.Take(points.Length - 1);

						if (pnts.All(pnt => pnt.GeometryType == PolyCurvePointType2D.Point))
							return CreatePolyCurveGraphicsPath(points, isClosed);

						return CreateEdgeGraphicsPath(points, isClosed);
					}

				default:
					return null;
			}
		}

		/// <summary>
		/// Draws each edge with its own shape helper, first shifting its origin or centre by the
		/// optional translation; edges of any other type are ignored.
		/// </summary>
		internal static void DrawEdges(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D penFragment, ElementPenGdi2D pen, IEnumerable<object> edges, Vector2? translation)
		{
			foreach (object geo in edges)
			{
				switch (geo)
				{
					case Line2D line:
						{
							_ = line.RoughBounds;

							switch (translation.HasValue)
							{
								case true:
									line.Origin += translation.Value;
									break;
							}

							LineElementDrawFragmentGdi2D.DrawLine(context, pen, line);

							break;
						}

					case Arc2D arc:
						{
							_ = arc.RoughBounds;

							switch (translation.HasValue)
							{
								case true:
									arc.Center += translation.Value;
									break;
							}

							ArcElementDrawFragmentGdi2D.DrawArcOutline(context, pen, arc);

							break;
						}

					case EllipticalArc2D elipticalArc:
						{
							_ = elipticalArc.RoughBounds;

							switch (translation.HasValue)
							{
								case true:
									elipticalArc.Center += translation.Value;
									break;
							}

							EllipticalArcElementDrawFragmentGdi2D.DrawArcOutline(context, pen, elipticalArc);

							break;
						}

					case Bezier2D bezier:
						{
							_ = bezier.RoughBounds;

							switch (translation.HasValue)
							{
								case true:
									bezier.Origin += translation.Value;
									break;
							}

							BezierElementDrawFragmentGdi2D.DrawBezierOutline(context, pen, bezier);

							break;
						}
				}
			}
		}

		internal static void DrawClippedEdges(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D penFragment, ElementPenGdi2D pen, IEnumerable<object> edges, Vector2? translation)
		{
			// The viewport clip rectangle may be null, in which case no edge is culled.
			var bounds = context.GetViewportClipRect(penFragment);
			var detail = context.PseudoDifference;

			foreach (object geo in edges)
			{
				switch (geo)
				{
					case Line2D line:
						{
							Rect2D rect = line.RoughBounds;

							// Edges whose rough bounds miss the clip rectangle are skipped
							// entirely.
							if (bounds.HasValue && !bounds.Value.IntersectsWith(rect))
								break;

							// Small enough edges are translated and drawn directly; oversized ones
							// go to a clipped helper that receives the bounds and the translation
							// instead of being moved here.
							switch (context.IsSafeSize(rect.Size))
							{
								case true:
									if (translation.HasValue)
										line.Origin += translation.Value;

									LineElementDrawFragmentGdi2D.DrawLine(context, pen, line);
									break;

								default:
									LineElementDrawFragmentGdi2D.DrawClipped(context, bounds, pen, line, translation, false);
									break;
							}

							break;
						}

					case Arc2D arc:
						{
							var last = arc.RoughBounds;

							if (bounds.HasValue && !bounds.Value.IntersectsWith(last))
								break;

							switch (context.IsSafeSize(last.Size))
							{
								case true:
									if (translation.HasValue)
										arc.Center += translation.Value;

									ArcElementDrawFragmentGdi2D.DrawArcOutline(context, pen, arc);
									break;

								default:
									ArcElementDrawFragmentGdi2D.DrawClippedArc(context, bounds, pen, arc, translation);
									break;
							}

							break;
						}

					case EllipticalArc2D elipticalArc:
						{
							var last = elipticalArc.RoughBounds;

							if (bounds.HasValue && !bounds.Value.IntersectsWith(last))
								break;

							switch (context.IsSafeSize(last.Size))
							{
								case true:
									if (translation.HasValue)
										elipticalArc.Center += translation.Value;

									EllipticalArcElementDrawFragmentGdi2D.DrawArcOutline(context, pen, elipticalArc);
									break;

								default:
									// Oversized elliptical arcs are drawn by approximation, with
									// the context's PseudoDifference as the detail level.
									EllipticalArcElementDrawFragmentGdi2D.DrawApproximatedArc(context, bounds, detail, pen, elipticalArc, translation);
									break;
							}

							break;
						}

					case Bezier2D bezier:
						{
							var last = bezier.RoughBounds;

							if (bounds.HasValue && !bounds.Value.IntersectsWith(last))
								break;

							switch (context.IsSafeSize(last.Size))
							{
								case true:
									if (translation.HasValue)
										bezier.Origin += translation.Value;

									BezierElementDrawFragmentGdi2D.DrawBezierOutline(context, pen, bezier);
									break;

								default:
									BezierElementDrawFragmentGdi2D.DrawClippedBezier(context, bounds, pen, bezier, translation);
									break;
							}

							break;
						}
				}
			}
		}

		static void BeginDraw(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D penFragment, ElementPenGdi2D pen, PolyCurve2D polyCurve, Vector2 delta, Vector2? translation)
		{
			GraphicsPath result = null;
			try
			{
				_ = context.Graphics;
				// delta is the curve's rough bounds size; an unsafe size forces clipped per-edge
				// drawing.
				switch (context.IsSafeSize(delta))
				{
					case false:
						DrawClippedEdges(context, penFragment, pen, polyCurve.Edges, translation);
						break;

					default:
						// When CapsDashStyle is true the edges are drawn one by one; otherwise the
						// whole curve becomes one open path shifted by the translation.
						switch (context.CapsDashStyle(penFragment))
						{
							case true:
								DrawEdges(context, penFragment, pen, polyCurve.Edges, translation);
								break;

							default:
								{
									result = BuildPath(polyCurve.Points, isClosed: false, delta: translation);

									break;
								}
						}
						break;
				}
			}
			finally
			{
				// Only the path route leaves a result here; the path is drawn with the pen and
				// then disposed, even if drawing throws.
				switch (result == null)
				{
					case true:

						break;

					default:
						{
							try
							{
								pen.Draw(context, result);
							}
							finally
							{
								result?.Dispose();
							}

							break;
						}
				}
			}
		}

		void internal_DrawPolyCurve(ElementDrawFragmentContextGdi2D context, PolyCurve2D polyCurve, Vector2 delta, Vector2? translation)
		{
			// The solid-pen restriction is always removed for poly curves before the pen is
			// created.
			var restriction = context.GetDrawRestriction(delta) & (~DrawRestrictionGdi2D.SolidPen);
			// A null pen means nothing is to be drawn, so the method returns without entering
			// eraser mode.
			var drawPen = context.CreatePen(pen, restriction);
			if (drawPen == null)
				return;

			using (drawPen)
			{
				// Eraser mode is ended in finally, so a failure while drawing does not leave the
				// context in eraser mode.
				context.BeginEraser(pen.IsEraser);
				try
				{
					BeginDraw(context, pen, drawPen, polyCurve, delta: delta, translation: translation);
				}
				finally
				{
					context.EndEraser();
				}
			}
		}

		public override void Draw(ElementDrawFragmentContextGdi2D context)
		{
			var polygons = polyCurve.Points;
			// Curves with no point array or fewer than two points are not drawn.
			switch (polygons == null || polygons.Length < 2)
			{
				case true:
					return;
			}

			// Transforming a clone leaves the stored curve in its original coordinates for the
			// next call.
			var clone = polyCurve.Clone();
			switch (this.matrix)
			{
				case Matrix2D matrixValue:
					clone.Transform(matrixValue);
					break;
			}

			var bounds = clone.RoughBounds;
			var center = bounds.Center;
			var size = bounds.Size;
			// The context picks a transform from the bounds centre; when it returns one, the curve
			// is drawn under that pushed transform with the given translation, and the transform
			// is popped even if drawing fails.
			var transform = context.GetSuitableTranslation(center, out var translation);

			switch (transform)
			{
				case Matrix2D value:
					context.PushTransform(value);
					try
					{
						internal_DrawPolyCurve(context, clone, size, translation);
					}
					finally
					{
						context.PopTransform();
					}
					break;

				default:
					// Without a suitable transform no translation is applied, and the curve is
					// drawn in its transformed coordinates.
					internal_DrawPolyCurve(context, clone, size, default);
					break;
			}
		}
	}
}
