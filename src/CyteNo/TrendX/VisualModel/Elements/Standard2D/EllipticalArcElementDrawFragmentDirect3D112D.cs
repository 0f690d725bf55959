/*
 * Draws an elliptical arc through the Direct3D 11 2D device context. Draw applies the optional
 * matrix to the arc and passes it to DrawEllipticalArcFragment. That method either draws the arc
 * natively with a device pen or builds a polyline approximation from the arc and draws that.
 * DrawEllipticalArcFragment is internal and static, so a caller needs only a context, a pen
 * fragment and an arc.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class EllipticalArcElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
	{
		private readonly ElementPenFragmentDirect3D112D pen;
		private readonly Matrix2D? matrix;
		private readonly EllipticalArc2D ellipticalArc;

		public EllipticalArcElementDrawFragmentDirect3D112D(ElementPenFragmentDirect3D112D pen, Matrix2D? matrix, EllipticalArc2D ellipticalArc)
		{
			this.pen = pen;
			this.matrix = matrix;
			this.ellipticalArc = ellipticalArc;
		}

		public override void Draw(ElementDrawFragmentContextDirect3D112D context)
		{
			EllipticalArc2D ellipticalArc = this.ellipticalArc;
			Matrix2D? matrix = this.matrix;
			// With no matrix, the arc is drawn in its stored coordinates.
			if (matrix != null)
			{
				ellipticalArc.Transform(matrix.Value);
			}
			DrawEllipticalArcFragment(context, pen, ellipticalArc);
		}

		private static void DrawAsPolyline(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, EllipticalArc2D ellipticalArc)
		{
			Polyline2D polyline = PseudoGeometryExtensions.ToPseudoPolyline(ellipticalArc, context);
			PolylineElementDrawFragmentDirect3D112D.DrawPolyline(context, pen, polyline);
		}

		private static void DrawWithPen(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, EllipticalArc2D ellipticalArc)
		{
			DrawRestrictionDirect3D112D restriction = context.GetDrawRestriction(pen);
			using (ElementPenDirect3D112D devicePen = context.CreatePen(pen, restriction))
			{
				Vector2 center = ellipticalArc.Center;
				// When the context offers a translation for the centre, the arc is moved by it and
				// the negated offset is pushed, so the two cancel and the arc lands where it
				// started; the finally pops the transform, so the stack stays balanced even if
				// drawing throws.
				Vector2? translation = context.GetSuitableTranslation(center);
				if (translation != null)
				{
					context.PushTransform(-translation.Value);
					ellipticalArc.Center += translation.Value;
				}
				try
				{
					context.DrawEllipticalArc(devicePen, ellipticalArc);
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

		private static bool IsSafe(ElementDrawFragmentContextDirect3D112D context, EllipticalArc2D ellipticalArc)
		{
			// The tested size is ten times the diameter on each axis: radius (5, 3) gives (100,
			// 60); if the context rejects that size, the arc is drawn as a polyline instead.
			Vector2 size = ellipticalArc.Radius * 2.0 * 10.0;
			return context.IsSafeSize(size);
		}

		internal static void DrawEllipticalArcFragment(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, EllipticalArc2D ellipticalArc)
		{
			if (IsSafe(context, ellipticalArc))
			{
				DrawWithPen(context, pen, ellipticalArc);
			}
			else
			{
				DrawAsPolyline(context, pen, ellipticalArc);
			}
		}
	}
}
