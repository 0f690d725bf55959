/*
 * Draws a circular arc element on a Direct2D device, with an optional matrix transform applied
 * first. Draw lets Arc2D.TransformSuitably turn the matrix into either a new circular arc or an
 * elliptical arc, and the elliptical case goes to EllipticalArcElementDrawFragmentDirect2D1.
 * Circular arcs go through DrawArc, which asks the context whether the size is safe. If it is, the
 * arc is drawn with a native Direct2D ellipse or arc path; if not, it is drawn as a pseudo
 * polyline by PolylineElementDrawFragmentDirect2D1.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

using TX = CyteNo.TrendX;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class ArcElementDrawFragmentDirect2D1 :
		VisualModel.Devices.Direct2D1.ElementDrawFragmentDirect2D1
	{
		readonly VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen;
		readonly Math.Geometry.Matrix2D? matrix;
		readonly Math.Geometry2D.Arc2D arc;


		public ArcElementDrawFragmentDirect2D1(VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen, Math.Geometry.Matrix2D? matrix, Math.Geometry2D.Arc2D arc)
		{
			this.pen = pen;
			this.matrix = matrix;
			this.arc = arc;
		}


		static void DrawAsEllipse(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::VisualModel.Devices.Direct2D1.ElementPenDirect2D1 pen, TX::Math.Geometry2D.Arc2D arc)
		{
			// Create a D2D ellipse.
			var center = TX::Graphics.Direct2D1.GeometryConverter.ToDirect2D(arc.Center);
			var radius = (float)arc.Radius;
			var ellipse = new Ellipse(center, radius, radius);

			// Draw the ellipse.
			pen.Draw(context, (brush, thickness, style) => context.D2dRenderTarget.DrawEllipse(ellipse, brush, thickness, style));
		}
		static void DrawAsArc(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::VisualModel.Devices.Direct2D1.ElementPenDirect2D1 pen, TX::Math.Geometry2D.Arc2D arc)
		{
			// Create a D2D arc.
			Point2F startPoint;
			ArcSegment arcSegment;
			// Splits the arc into the figure's start point and a Direct2D arc segment that
			// continues from that point.
			Direct2DGeometryExtensions.GetStartAndArc(arc, out startPoint, out arcSegment);

			// Create a D2D path.
			using(var path = context.D2dFactory.CreatePathGeometry())
			{
				// Define the path.
				do
				{
					using(var sink = path.Open())
					{
						// The figure is hollow and open, so the arc is only stroked, with no fill
						// and no closing line back to the start.
						sink.BeginFigure(startPoint, FigureBegin.Hollow);
						sink.AddArc(arcSegment);
						sink.EndFigure(FigureEnd.Open);
						sink.Close();
					}
				} while(false);

				// Draw the path.
				pen.Draw(context, path);
			}
		}
		static void DrawNatively(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen, TX::Math.Geometry2D.Arc2D arc)
		{
			// Create a device pen.
			var restriction = context.GetDrawRestriction(pen);
			var devicePen = context.CreatePen(pen, restriction);
			// When the context yields no pen, nothing is drawn.
			if(devicePen == null) return;

			using(devicePen)
			{
				// Move the arc near the origin if needed.
				var translation = context.GetSuitableTranslation(arc.Bounds.Center);
				if(translation.HasValue)
				{
					// The negated translation pushed onto the transform stack cancels the shift
					// added to the center, so the arc still appears where it was.
					context.PushTransform(-translation.Value);
					arc.Center = arc.Center + translation.Value;
				}

				try
				{
					// A tiny chord means a full circle.
					var chord = arc.End - arc.Start;
					if(chord.IsTiny)
					{
						ArcElementDrawFragmentDirect2D1.DrawAsEllipse(context, devicePen, arc);
					}
					else
					{
						ArcElementDrawFragmentDirect2D1.DrawAsArc(context, devicePen, arc);
					}
				}
				finally
				{
					// The pop is in finally so the transform stack stays balanced even when
					// drawing throws.
					if(translation.HasValue) context.PopTransform();
				}
			}
		}
		static void DrawAsPolyline(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen, TX::Math.Geometry2D.Arc2D arc)
		{
			// Generate a pseudo polyline.
			var polyline = PseudoGeometryExtensions.ToPseudoPolyline(arc, context);

			// Draw it.
			PolylineElementDrawFragmentDirect2D1.DrawPolyline(context, pen, polyline);
		}
		static bool NeedsTinySolution(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::Math.Geometry2D.Arc2D arc)
		{
			// Passes twenty times the radius (ten times the diameter) to IsSafeSize, so a radius
			// of 5 is checked as 100.
			var radius = arc.Radius * 2.0 * 10.0;
			return context.IsSafeSize(radius);
		}
		internal static void DrawArc(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen, TX::Math.Geometry2D.Arc2D arc)
		{
			// A safe size draws natively; otherwise the arc is approximated by a pseudo polyline.
			if(ArcElementDrawFragmentDirect2D1.NeedsTinySolution(context, arc))
			{
				ArcElementDrawFragmentDirect2D1.DrawNatively(context, pen, arc);
			}
			else
			{
				ArcElementDrawFragmentDirect2D1.DrawAsPolyline(context, pen, arc);
			}
		}


		public override void Draw(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context)
		{
			// Type 0 means a circular arc, and it stays 0 when there is no matrix, so the stored
			// arc is drawn unchanged.
			var type = 0;
			var arc = this.arc;
			var ellipticalArc = default(TX::Math.Geometry2D.EllipticalArc2D);
			var matrix = this.matrix;
			if(matrix.HasValue)
			{
				// TransformSuitably sets either arc or ellipticalArc, and its return value says
				// which one to use.
				type = TX::Math.Geometry2D.Arc2D.TransformSuitably(this.arc, this.matrix.Value, out arc, out ellipticalArc);
			}

			// Any type other than 0 or 1 draws nothing.
			switch(type)
			{
				case 0:
					ArcElementDrawFragmentDirect2D1.DrawArc(context, this.pen, arc);
					break;
				case 1:
					EllipticalArcElementDrawFragmentDirect2D1.DrawArc(context, this.pen, ellipticalArc);
					break;
			}
		}
	}
}
