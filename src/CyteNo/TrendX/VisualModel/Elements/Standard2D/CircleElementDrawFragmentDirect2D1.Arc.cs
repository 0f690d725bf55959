using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed partial class CircleElementDrawFragmentDirect2D1
	{
		/// <summary>
		/// Draws the circle natively, as the ellipse fragment does: a translation, when returned,
		/// moves the circle near the origin while an opposite transform on the target puts it back.
		/// </summary>
		private static void DrawArc(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushFragmentDirect2D1 brush,
			ElementPenFragmentDirect2D1 pen,
			Circle2D circle
		)
		{
			var origin = circle.Center;
			var translation = context.GetSuitableTranslation(origin);
			var restriction = context.GetDrawRestriction(pen);
			var brushAndPen = context.CreateBrushAndPen(brush, pen, origin, restriction, translation);
			// A null result means there is nothing to draw, so nothing is pushed or disposed.
			if (brushAndPen == null)
			{
				return;
			}
			using (brushAndPen)
			{
				if (translation != null)
				{
					context.PushTransform(-translation.Value);
					circle.Center += translation.Value;
				}
				try
				{
					DrawCircle(context, brushAndPen, circle);
				}
				finally
				{
					if (translation != null)
					{
						context.PopTransform();
					}
				}
			}
		}
	}
}
