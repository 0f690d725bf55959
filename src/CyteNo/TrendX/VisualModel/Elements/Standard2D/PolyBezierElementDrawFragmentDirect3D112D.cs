/*
 * Strokes a connected chain of Bezier segments with a pen through a Direct3D11 2D context. As in
 * the area fragments, Draw works on a fresh clone of the stored chain, applies the optional
 * matrix, and checks the rough bounds against the context's safe size. A chain within that size is
 * drawn with one poly-Bezier call near the origin. A larger one is drawn segment by segment, and
 * segments outside the viewport clip are skipped. That per-segment helper is internal and also
 * serves the poly-Bezier area fragment when it falls back to its edges.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using System;

	using System.Collections.Generic;

	using global::CyteNo.TrendX.Math.Geometry;
	using global::CyteNo.TrendX.Math.Geometry2D;

	using global::CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

	public sealed class PolyBezierElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
	{
		private readonly ElementPenFragmentDirect3D112D mPen;
		private readonly Matrix2D? mMatrix;
		private readonly PolyBezier2D mPolyBezier;

		public PolyBezierElementDrawFragmentDirect3D112D(
			ElementPenFragmentDirect3D112D pen,
			Matrix2D? matrix,
			PolyBezier2D polyBezier)
		{
			mPen = pen;
			mMatrix = matrix;

			// The clone is owned here, so the caller's chain is never changed; each draw shifts the
			// points of a further copy.
			mPolyBezier = polyBezier.Clone();
		}

		private static void DrawPolyBezier(
			ElementDrawFragmentContextDirect3D112D context,
			ElementPenFragmentDirect3D112D pen,
			PolyBezier2D polyBezier)
		{
			var restriction = context.GetDrawRestriction(pen);

			// Unlike the area path, the pen is created before the translation is chosen, and it
			// takes neither the position nor the translation.
			using (var pen_ = context.CreatePen(pen, restriction))
			{
				Rect2D bounds = polyBezier.RoughBounds;
				var position = bounds.Center;
				var translation_ = context.GetSuitableTranslation(position);

				if (translation_.HasValue)
				{
					// This is the same cancellation as in the area fragment: points move by t and
					// the pushed transform by -t, so the chain is drawn where it was.
					context.PushTransform(-translation_.Value);
					for (int i = 0; i < polyBezier.Points.Length; i++)
						polyBezier.Points[i] += translation_.Value;
				}

				try
				{
					context.DrawPolyBezier(pen_, polyBezier.Points, false);
				}
				finally
				{
					if (translation_.HasValue)
						context.PopTransform();
				}
			}
		}
		internal static void DrawBezierEdges(
			ElementDrawFragmentContextDirect3D112D context,
			ElementPenFragmentDirect3D112D pen,
			IEnumerable<Bezier2D> beziers)
		{
			// With no clip rectangle, every segment is drawn. With one, a segment is skipped only
			// when its rough bounds miss the rectangle entirely, so a segment crossing the edge is
			// still drawn whole.
			var clipBounds = context.GetViewportClipRect(pen);

			foreach (var bezier in beziers)
			{
				if (clipBounds.HasValue)
				{
					var bounds = bezier.RoughBounds;
					if (!bounds.IntersectsWith(clipBounds.Value))
						continue;
				}

				BezierElementDrawFragmentDirect3D112D.DrawBezierElement(context, pen, bezier);
			}
		}
		private static void DrawLine(
			ElementDrawFragmentContextDirect3D112D context,
			ElementPenFragmentDirect3D112D pen,
			PolyBezier2D polyBezier)
		{
			// Used when the whole chain is too large; splitting it lets each segment be tested
			// against the viewport on its own.
			PolyBezierElementDrawFragmentDirect3D112D.DrawBezierEdges(context, pen, polyBezier.Edges);
		}
		private static bool IsSafeSize(
			ElementDrawFragmentContextDirect3D112D context,
			PolyBezier2D polyBezier)
		{
			var size = polyBezier.RoughBounds.Size;

			return context.IsSafeSize(size);
		}
		private static void DrawInternal(
			ElementDrawFragmentContextDirect3D112D context,
			ElementPenFragmentDirect3D112D pen,
			PolyBezier2D polyBezier)
		{
			if (PolyBezierElementDrawFragmentDirect3D112D.IsSafeSize(context, polyBezier))
				PolyBezierElementDrawFragmentDirect3D112D.DrawPolyBezier(context, pen, polyBezier);
			else
				PolyBezierElementDrawFragmentDirect3D112D.DrawLine(context, pen, polyBezier);
		}
		public override void Draw(ElementDrawFragmentContextDirect3D112D context)
		{
			var points = mPolyBezier.Points;
			// A null array, or one with fewer than four points, draws nothing.
			if (points == null || points.Length < 4)
				return;

			var polyBezier = mPolyBezier.Clone();
			var matrix = mMatrix;
			// Applied to a copy made for this call, so repeated Draw calls start from the stored chain.
			if (matrix.HasValue)
				polyBezier.Transform(matrix.Value);

			PolyBezierElementDrawFragmentDirect3D112D.DrawInternal(context, mPen, polyBezier);
		}
	}
}
