/*
 * Draws an elliptical arc element as up to two trimmed pieces of one ellipse, with a terminal
 * shape at each end. Draw works out each terminal's appearance and may shift all coordinates by a
 * translation that a pushed transform undoes. It strokes the arc pieces inside a clip layer built
 * from the ellipse bounds and the terminals, then fills and outlines the terminal shapes on top.
 * DrawArcs either strokes each piece as exact arc geometry or, when the size check fails, strokes
 * a polyline approximation edge by edge against the viewport. Pushed transforms, layers and
 * created geometries are undone or disposed in finally blocks.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
	using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
	public sealed class TerminalArcElementDrawFragmentDirect2D1 : TerminalElementDrawFragmentDirect2D1
	{
		/// <summary>
		/// Stores the values as given; index 0 and 1 pair each arc trim and terminal with one end
		/// of the element.
		/// </summary>
		public TerminalArcElementDrawFragmentDirect2D1(ElementPenFragmentDirect2D1 pen, Ellipse2D ellipse, AngleRange? arc0Trim, AngleRange? arc1Trim, TerminalType term0Type, Vector2 term0Point, double term0Size, double term0Angle, TerminalType term1Type, Vector2 term1Point, double term1Size, double term1Angle)
		{
			this.pen = pen;
			this.ellipse = ellipse;
			this.arc0Trim = arc0Trim;
			this.arc1Trim = arc1Trim;
			this.term0Type = term0Type;
			this.term1Type = term1Type;
			this.term0Point = term0Point;
			this.term1Point = term1Point;
			this.term0Size = term0Size;
			this.term1Size = term1Size;
			this.term0Angle = term0Angle;
			this.term1Angle = term1Angle;
		}

		private void DrawArcDirect(ElementDrawFragmentContextDirect2D1 context, ElementPenDirect2D1 elementPen, Ellipse2D ellipse, AngleRange? trim)
		{
			// A null range means this arc piece is absent, so nothing is drawn for it.
			if (trim == null)
			{
				return;
			}
			EllipticalArc2D arc = new EllipticalArc2D(ellipse, trim.Value);
			EllipticalArcElementDrawFragmentDirect2D1.DrawArcGeometry(context, elementPen, arc);
		}

		private void DrawArcClipped(ElementDrawFragmentContextDirect2D1 context, ElementPenDirect2D1 elementPen, Ellipse2D ellipse, AngleRange? trim, Vector2? translation)
		{
			if (trim == null)
			{
				return;
			}
			EllipticalArc2D arc = new EllipticalArc2D(ellipse, trim.Value);
			// The arc is flattened into a polyline and passed through GetSafePolyline; a null
			// result means nothing is drawn.
			Polyline2D polyline = PseudoGeometryExtensions.ToPseudoPolyline(arc, context);
			ElementDrawFragmentContext2D.SafePolyline safePolyline = context.GetSafePolyline(polyline, this.pen);
			if (safePolyline == null)
			{
				return;
			}
			// With no edges, the returned polyline is drawn whole; otherwise each edge is stroked
			// as its own line so edges outside the viewport can be skipped.
			if (safePolyline.Edges == null)
			{
				PolylineElementDrawFragmentDirect2D1.DrawPolylinePoints(context, elementPen, safePolyline.Polyline, true);
				return;
			}
			Rect2D? clipRect = context.GetViewportClipRect(this.pen);
			// Draw has already shifted the ellipse by the translation, so the viewport rectangle
			// is shifted the same way to match the edges' coordinates; a translation of (100, 0)
			// moves a rect origin from (0, 0) to (100, 0).
			if (clipRect != null && translation != null)
			{
				Rect2D value = clipRect.Value;
				value.Origin += translation.Value;
				clipRect = new Rect2D?(value);
			}
			Line2D[] edges = safePolyline.Edges;
			for (int i = 0; i < edges.Length; i++)
			{
				Line2D line = edges[i];
				if (clipRect != null)
				{
					// Only a coarse bounds test is made, so an edge whose box touches the rect is
					// drawn in full.
					if (line.RoughBounds.IntersectsWith(clipRect.Value))
					{
						LineElementDrawFragmentDirect2D1.DrawLinePlain(context, elementPen, line);
					}
				}
				else
				{
					LineElementDrawFragmentDirect2D1.DrawLinePlain(context, elementPen, line);
				}
			}
		}

		private void DrawArcs(ElementDrawFragmentContextDirect2D1 context, ElementPenDirect2D1 elementPen, Ellipse2D ellipse, AngleRange? trim0, AngleRange? trim1, Vector2? translation)
		{
			// The value tested is ten times the diameter, so a radius of 50 gives 1000; if it
			// passes, both pieces are drawn as exact arc geometry, otherwise the clipped polyline
			// path is taken.
			if (context.IsSafeSize(ellipse.Radius * 2.0 * 10.0))
			{
				this.DrawArcDirect(context, elementPen, ellipse, trim0);
				this.DrawArcDirect(context, elementPen, ellipse, trim1);
				return;
			}
			this.DrawArcClipped(context, elementPen, ellipse, trim0, translation);
			this.DrawArcClipped(context, elementPen, ellipse, trim1, translation);
		}

		public override void Draw(ElementDrawFragmentContextDirect2D1 context)
		{
			Ellipse2D ellipse = this.ellipse;
			bool clip0 = false;
			bool clip1 = false;
			bool fill0 = false;
			bool fill1 = false;
			Geometry terminal0 = null;
			Geometry terminal1 = null;
			TerminalElementDrawFragmentDirect2D1.GetAppearance(context, this.pen, this.term0Type, this.term0Point, this.term0Size, out clip0, out fill0, out terminal0);
			TerminalElementDrawFragmentDirect2D1.GetAppearance(context, this.pen, this.term1Type, this.term1Point, this.term1Size, out clip1, out fill1, out terminal1);
			Vector2 point0 = this.term0Point;
			Vector2 point1 = this.term1Point;
			Vector2 referencePoint;
			// The translation is picked around a point that will be drawn: the first terminal that
			// has a shape, else the ellipse center.
			if (terminal0 != null)
			{
				referencePoint = point0;
			}
			else if (terminal1 != null)
			{
				referencePoint = point1;
			}
			else
			{
				referencePoint = ellipse.Center;
			}
			Rect2D bounds = ellipse.RoughBounds;
			DrawRestrictionDirect2D1 drawRestriction = context.GetDrawRestriction(this.pen);
			ElementPenDirect2D1 elementPen = context.CreatePen(this.pen, drawRestriction);
			// Without a pen nothing is drawn, terminals included.
			if (elementPen == null)
			{
				return;
			}
			using (elementPen)
			{
				Vector2? translation = context.GetSuitableTranslation(referencePoint);
				if (translation != null)
				{
					// Coordinates move by +translation while the transform applies -translation,
					// so screen positions stay the same; the center, both terminal points and the
					// bounds must all move together.
					context.PushTransform(-translation.Value);
					ellipse.Center += translation.Value;
					point0 += translation.Value;
					point1 += translation.Value;
					bounds.Origin += translation.Value;
				}
				try
				{
					RenderTarget renderTarget = context.D2dRenderTarget;
					Geometry geometry0 = null;
					Geometry geometry1 = null;
					Geometry clipGeometry = null;
					try
					{
						geometry0 = TerminalElementDrawFragmentDirect2D1.CreateTransformedGeometry(context, terminal0, point0, this.term0Size, this.term0Angle);
						geometry1 = TerminalElementDrawFragmentDirect2D1.CreateTransformedGeometry(context, terminal1, point1, this.term1Size, this.term1Angle);
						// The clip geometry is built from the shifted bounds, the pen thickness
						// and the terminal geometries whose clip flag is set, and the arc strokes
						// are drawn only inside that layer.
						clipGeometry = TerminalElementDrawFragmentDirect2D1.CreateClipGeometry(context, new Rect2D?(bounds), this.pen.Thickness, clip0, geometry0, clip1, geometry1);
						TerminalElementDrawFragmentDirect2D1.PushClipLayer(context, clipGeometry);
						try
						{
							this.DrawArcs(context, elementPen, ellipse, this.arc0Trim, this.arc1Trim, translation);
						}
						finally
						{
							// Popped in finally so the layer is removed even if drawing the arcs
							// throws; the terminal shapes below are drawn outside it.
							TerminalElementDrawFragmentDirect2D1.PopClipLayer(context, clipGeometry);
						}
						// Terminal shapes are filled after the arcs so they sit on top of the arc
						// ends; the brush lookup is skipped when no terminal asks for a fill.
						if (fill0 || fill1)
						{
							SolidColorBrushValue brushValue = elementPen.GetForegroundBrush(context);
							if (brushValue != null)
							{
								SolidColorBrush brush = brushValue.Value;
								if (fill0)
								{
									renderTarget.FillGeometry(geometry0, brush);
								}
								if (fill1)
								{
									renderTarget.FillGeometry(geometry1, brush);
								}
							}
						}
						// Each terminal that has a shape gets an outline with the element pen,
						// whether or not it was filled.
						if (geometry0 != null)
						{
							elementPen.DrawSolid(context, geometry0);
						}
						if (geometry1 != null)
						{
							elementPen.DrawSolid(context, geometry1);
						}
					}
					finally
					{
						// Geometries are released here even if drawing fails; a terminal without a
						// shape leaves its geometry null.
						if (geometry0 != null)
						{
							geometry0.Dispose();
						}
						if (geometry1 != null)
						{
							geometry1.Dispose();
						}
						if (clipGeometry != null)
						{
							clipGeometry.Dispose();
						}
					}
				}
				finally
				{
					// Pops only the transform pushed above, keeping the context's transform stack
					// balanced.
					if (translation != null)
					{
						context.PopTransform();
					}
				}
			}
		}

		private readonly ElementPenFragmentDirect2D1 pen;

		private readonly Ellipse2D ellipse;

		/// <summary>
		/// Trim of the first arc piece on the ellipse; null skips that piece.
		/// </summary>
		private readonly AngleRange? arc0Trim;

		private readonly AngleRange? arc1Trim;

		private readonly TerminalType term0Type;

		private readonly TerminalType term1Type;

		private readonly Vector2 term0Point;

		private readonly Vector2 term1Point;

		private readonly double term0Size;

		private readonly double term1Size;

		private readonly double term0Angle;

		private readonly double term1Angle;
	}
}
