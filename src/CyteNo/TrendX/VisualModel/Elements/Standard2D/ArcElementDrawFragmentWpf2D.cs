/*
 * Strokes a circular arc onto a WPF drawing context. Draw first applies the optional matrix
 * through Arc2D.TransformSuitably: result 0 keeps a circular arc that is drawn here, result 1
 * passes an elliptical arc to EllipticalArcElementDrawFragmentWpf2D, and any other result draws
 * nothing. For a circular arc, the context supplies a safe arc and possibly a translation around
 * its bounds' center. A pen is then built under the context's draw restriction, and the safe arc
 * is stroked either as pseudo polylines or whole. The small nested classes carry the drawing
 * context and a geometry so that one of their methods can be handed to pen.Draw as the stroking
 * callback.
 */
using System;
using System.Linq;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using WGeo = System.Windows.Media.Geometry;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class ArcElementDrawFragmentWpf2D
		: ElementDrawFragmentWpf2D
	{
		/// <summary>
		/// Pen description shared by GetSafeArc, CreatePen and the elliptical fallback, so both
		/// drawing paths use the same stroke settings.
		/// </summary>
		private readonly ElementPenFragmentWpf2D penFragment;

		/// <summary>
		/// When null, Draw uses the stored arc unchanged and skips TransformSuitably.
		/// </summary>
		private readonly Matrix2D? matrix;

		private readonly Arc2D arc;

		public ArcElementDrawFragmentWpf2D(
			ElementPenFragmentWpf2D pen,
			Matrix2D? matrix,
			Arc2D arc
			)
		{
			penFragment = pen;
			this.matrix = matrix;
			this.arc = arc;
		}

		/// <summary>
		/// Static path that draws a given arc with an already created pen. Without a clip, the
		/// whole arc is stroked, shifted by the offset if there is one. With a clip, Arc2D.Clip
		/// gives the angle ranges left inside the rectangle. Each range becomes its own arc with
		/// the same center and radius, and each is stroked separately.
		/// </summary>
		internal static void DrawClipped(
			ElementDrawFragmentContextWpf2D context, 
			Rect2D? clip, 
			ElementPenWpf2D pen, 
			Arc2D arc, 
			Vector2? offset)
		{
			ArcSweepContext sweep = new ArcSweepContext();
			sweep.arc = arc;
			sweep.drawingContext = context.DrawingContext;
			if (clip.HasValue)
			{
				var result = Arc2D.Clip(sweep.arc, clip.Value);
				// No remaining range means no part of the arc lies inside the clip, so nothing is
				// drawn.
				if (0 == result.Remains.Count)
				{
					return;
				}
				// The offset is added after clipping, so the clip test uses the arc's untranslated
				// position.
				if (offset.HasValue)
				{
					sweep.arc.Center += offset.Value;
				}
				Func<AngleRange, Arc2D> selector = sweep.CreateArc;
				var list = result.Remains.Select(selector);
				foreach (var a in list)
				{
					SweepGeometryDrawer drawer1 = new SweepGeometryDrawer();
					drawer1.sweep = sweep;
					drawer1.geometry = a.GetWindowsGeometry();
					pen.Draw(
						context,
						drawer1.Draw5);
				}
				return;
			}
			ArcGeometryDrawer drawer = new ArcGeometryDrawer();
			drawer.sweep = sweep;
			if (offset.HasValue)
			{
				sweep.arc.Center += offset.Value;
			}
			drawer.geometry = sweep.arc.GetWindowsGeometry();
			pen.Draw(
				context,
				drawer.Draw3);
		}

		private static void DrawSafeArc(
			ElementDrawFragmentContextWpf2D context,
			ElementPenWpf2D pen,
			ElementDrawFragmentContext2D.SafeArc safeArc)
		{
			ArcDrawingTarget target = new ArcDrawingTarget();
			target.drawingContext = context.DrawingContext;
			// Non-null Trims switches to approximation: each arc in Arcs becomes a polyline whose
			// segment count comes from the context's PseudoDifference, instead of a true arc
			// geometry.
			if (null != safeArc.Trims)
			{
				Double inc = context.PseudoDifference;
				foreach (var a in safeArc.Arcs)
				{
					PseudoArcDrawer drawer = new PseudoArcDrawer();
					drawer.target = target;
					Int32 division = a.GetPseudoDivisionCount(inc);
					Polyline2D plain = a.GetPseudoPolyline(division);
					drawer.geometry = plain.GetWindowsGeometry();
					pen.Draw(
						context,
						drawer.Draw2);
				}
			}
			else
			{
				ArcRangeDrawer drawer2 = new ArcRangeDrawer();
				drawer2.target = target;
				drawer2.geometry = safeArc.Arc.GetWindowsGeometry();
				pen.Draw(
					context,
					drawer2.Draw4);
			}
		}

		private void DrawWithRestriction(
			ElementDrawFragmentContextWpf2D context,
			ElementDrawFragmentContext2D.SafeArc safeArc,
			Vector2 size,
			Vector2? offset)
		{
			// The translation is applied to the safe arc before the pen is created, so the
			// geometry built later already carries the offset.
			if (offset.HasValue)
			{
				safeArc.Translate(offset.Value);
			}
			DrawRestrictionWpf2D restriction = context.GetDrawRestriction(size);
			// The solid-pen flag is always removed from the restriction before the pen is made.
			restriction &= ~DrawRestrictionWpf2D.SolidPen;
			var pen = context.CreatePen(this.penFragment, restriction);
			// A null pen means the context declined to stroke under this restriction, so the arc
			// is skipped.
			if (null == pen)
			{
				return;
			}
			DrawSafeArc(context, pen, safeArc);
		}

		private void DrawArc(
			ElementDrawFragmentContextWpf2D context,
			Arc2D arc)
		{
			// A null safe arc means there is nothing drawable for this pen, and the method returns
			// without drawing.
			var safe = context.GetSafeArc(arc, this.penFragment);
			if (null == safe)
			{
				return;
			}
			var bounds = safe.Bounds;
			Vector2 whole = bounds.Center;
			Vector2 size = bounds.Size;

			Vector2 negation;
			// When a translation is returned, it is pushed for the duration of the draw and the
			// out value is applied to the arc as an offset. The finally block pops it even if
			// drawing throws, which keeps the context's transform stack balanced.
			Matrix2D? translate = context.GetSuitableTranslation(
				whole,
				out negation);
			if (translate.HasValue)
			{
				context.PushTransform(translate.Value);
				try
				{
					this.DrawWithRestriction(
						context,
						safe,
						size,
						negation);
				}
				finally
				{
					context.PopTransform();
				}
			}
			else
			{
				this.DrawWithRestriction(
					context,
					safe,
					size,
					default(Vector2?));
			}
		}

		public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
			Int32 type;
			Arc2D arc;
			EllipticalArc2D subError;
			if (this.matrix.HasValue)
			{
				Arc2D arc2 = this.arc;
				Matrix2D matrix2 = this.matrix.Value;
				// The result code decides the branch below: 0 yields a circular arc in arc, and 1
				// yields an elliptical arc in subError.
				type = Arc2D.TransformSuitably(arc2, matrix2, out arc, out subError);
			}
			else
			{
				type = 0;
				arc = this.arc;
				subError = default(EllipticalArc2D);
			}
			switch (type)
			{
			case 0:
				this.DrawArc(context, arc);
				break;
			case 1:
				EllipticalArcElementDrawFragmentWpf2D.DrawArcWithTransform(
					context,
					penFragment,
					subError);
				break;
			}
		}

		/// <summary>
		/// Holds the arc and drawing context for DrawClipped. CreateArc is used as the Select
		/// projection that turns each clipped angle range into an arc.
		/// </summary>
		private sealed class ArcSweepContext
		{
			public Arc2D arc;

			public DrawingContext drawingContext;

			public Arc2D CreateArc(AngleRange range)
			{
				return new Arc2D(this.arc.Center, this.arc.Radius, range);
			}
		}

		private sealed class SweepGeometryDrawer
		{
			public ArcSweepContext sweep;

			public WGeo geometry;

			public void Draw5(Pen pen)
			{
				sweep.drawingContext.DrawGeometry(null, pen, this.geometry);
			}
		}

		private sealed class ArcGeometryDrawer
		{
			public ArcSweepContext sweep;

			public WGeo geometry;

			public void Draw3(Pen pen)
			{
				sweep.drawingContext.DrawGeometry(null, pen, this.geometry);
			}
		}

		private sealed class ArcDrawingTarget
		{
			public DrawingContext drawingContext;
		}

		private sealed class ArcRangeDrawer
		{
			public ArcDrawingTarget target;

			public WGeo geometry;

			public void Draw4(Pen pen)
			{
				target.drawingContext.DrawGeometry(null, pen, this.geometry);
			}
		}

		private sealed class PseudoArcDrawer
		{
			public ArcDrawingTarget target;

			public WGeo geometry;

			public void Draw2(Pen pen)
			{
				target.drawingContext.DrawGeometry(null, pen, geometry);
			}
		}
	}
}
