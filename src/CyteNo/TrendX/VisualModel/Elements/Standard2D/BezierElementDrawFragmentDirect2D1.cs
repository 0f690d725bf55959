/*
 * Draws a Bezier curve element on a Direct2D device. Draw applies the optional matrix to the curve
 * and passes it to DrawBezier, which asks the context whether the size of the curve's rough bounds
 * is safe. If it is, DrawNatively builds a device pen, moves the curve near the origin when the
 * context suggests a translation, and strokes a path geometry with one segment. Otherwise the
 * curve is turned into a pseudo polyline and drawn by PolylineElementDrawFragmentDirect2D1.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

using TX = CyteNo.TrendX;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class BezierElementDrawFragmentDirect2D1 :
		VisualModel.Devices.Direct2D1.ElementDrawFragmentDirect2D1
	{
		readonly VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen;
		readonly Math.Geometry.Matrix2D? matrix;
		readonly Math.Geometry2D.Bezier2D bezier;


		public BezierElementDrawFragmentDirect2D1(VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen, Math.Geometry.Matrix2D? matrix, Math.Geometry2D.Bezier2D bezier)
		{
			this.pen = pen;
			this.matrix = matrix;
			this.bezier = bezier;
		}


		static void DrawAsBezier(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::VisualModel.Devices.Direct2D1.ElementPenDirect2D1 pen, TX::Math.Geometry2D.Bezier2D bezier)
		{
			// Create a D2D curve.
			Point2F startPoint;
			BezierSegment bezierSegment;
			// Splits the curve into the figure's start point and a Direct2D Bezier segment that
			// continues from that point.
			Direct2DGeometryExtensions.GetStartAndBezier(bezier, out startPoint, out bezierSegment);

			// Create a D2D path.
			using(var path = context.D2dFactory.CreatePathGeometry())
			{
				// Define the path.
				do
				{
					// The loop body runs exactly once, and the sink is closed before the path is
					// stroked below.
					using(var sink = path.Open())
					{
						// The figure is hollow and open, so the curve is only stroked, never
						// filled or closed.
						sink.BeginFigure(startPoint, FigureBegin.Hollow);
						sink.AddBezier(bezierSegment);
						sink.EndFigure(FigureEnd.Open);
						sink.Close();
					}
				} while(false);

				// Draw the path.
				pen.Draw(context, path);
			}
		}
		static void DrawNatively(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen, TX::Math.Geometry2D.Bezier2D bezier)
		{
			// Create a device pen.
			var restriction = context.GetDrawRestriction(pen);
			var devicePen = context.CreatePen(pen, restriction);
			// With no device pen, nothing is drawn.
			if(devicePen == null) return;

			using(devicePen)
			{
				// Move the curve near the origin if needed.
				var translation = context.GetSuitableTranslation(bezier.RoughBounds.Center);
				if(translation.HasValue)
				{
					// Pushing the negated translation undoes the shift applied to Origin, so the
					// curve appears in its original place.
					context.PushTransform(-translation.Value);
					bezier.Origin = bezier.Origin + translation.Value;
				}

				try
				{
					BezierElementDrawFragmentDirect2D1.DrawAsBezier(context, devicePen, bezier);
				}
				finally
				{
					// The pop is in finally so the pushed transform never outlives this call, even
					// when an exception is thrown.
					if(translation.HasValue) context.PopTransform();
				}
			}
		}
		static void DrawAsPolyline(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen, TX::Math.Geometry2D.Bezier2D bezier)
		{
			// Generate a polyline.
			var polyline = PseudoGeometryExtensions.ToPseudoPolyline(bezier, context);

			// Draw it.
			PolylineElementDrawFragmentDirect2D1.DrawPolyline(context, pen, polyline);
		}
		static bool NeedsTinySolution(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::Math.Geometry2D.Bezier2D bezier)
		{
			// Unlike the arc version, the rough bounds size is checked as it is, with no scaling
			// factor.
			var radius = bezier.RoughBounds.Size;
			return context.IsSafeSize(radius);
		}
		internal static void DrawBezier(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context, TX::VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen, TX::Math.Geometry2D.Bezier2D bezier)
		{
			// A safe size takes the native path; otherwise a pseudo polyline approximates the
			// curve.
			if(BezierElementDrawFragmentDirect2D1.NeedsTinySolution(context, bezier))
			{
				BezierElementDrawFragmentDirect2D1.DrawNatively(context, pen, bezier);
			}
			else
			{
				BezierElementDrawFragmentDirect2D1.DrawAsPolyline(context, pen, bezier);
			}
		}


		public override void Draw(TX::VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context)
		{
			var bezier = this.bezier;
			var matrix = this.matrix;
			// Without a matrix the curve is drawn exactly as stored.
			if(matrix.HasValue)
			{
				bezier.Transform(this.matrix.Value);
			}

			BezierElementDrawFragmentDirect2D1.DrawBezier(context, this.pen, bezier);
		}
	}
}
