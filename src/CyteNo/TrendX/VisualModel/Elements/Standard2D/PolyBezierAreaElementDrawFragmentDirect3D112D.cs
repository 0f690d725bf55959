/*
 * Draws a filled area bounded by Bezier segments, with an optional outline, through a Direct3D11
 * 2D context. The constructor keeps a clone of the shape. Each Draw clones it again, applies the
 * optional matrix, and then chooses a path from the rough size of the result. Within the context's
 * safe size, the area is filled and stroked as one shape near the origin. Otherwise only its
 * Bezier edges are stroked, through the poly-Bezier fragment's shared helper. Keeping resources
 * depends on the brush alone.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using System;


	using global::CyteNo.TrendX.Math.Geometry;
	using global::CyteNo.TrendX.Math.Geometry2D;

	using global::CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

	public sealed class PolyBezierAreaElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
	{
		private readonly ElementBrushFragmentDirect3D112D mBrush;
		private readonly ElementPenFragmentDirect3D112D mPen;
		private readonly Matrix2D? mMatrix;
		private readonly PolyBezierArea2D mPolyBezierArea;

		public PolyBezierAreaElementDrawFragmentDirect3D112D(
			ElementBrushFragmentDirect3D112D brush,
			ElementPenFragmentDirect3D112D pen,
			Matrix2D? matrix,
			PolyBezierArea2D polyBezierArea)
		{
			mBrush = brush;
			mPen = pen;
			mMatrix = matrix;

			// The clone is owned here, so the caller's shape is never changed by a draw; each draw
			// moves the points of a further copy.
			mPolyBezierArea = polyBezierArea.Clone();
		}

		/// <summary>
		/// With no brush the result is true; otherwise the brush decides, and the pen is not
		/// consulted.
		/// </summary>
		public override Boolean KeepResources()
		{
			return
				(mBrush != null ? mBrush.KeepResources() : true);
		}
		public override void UnkeepResources()
		{
			if (mBrush != null)
				mBrush.UnkeepResources();
		}

		private static void DrawArea(
			ElementDrawFragmentContextDirect3D112D context,
			ElementBrushFragmentDirect3D112D brush,
			ElementPenFragmentDirect3D112D pen,
			PolyBezierArea2D polyBezierArea)
		{
			Rect2D bounds = polyBezierArea.RoughBounds;
			var position = bounds.Center;
			// The translation is chosen from the center of the rough bounds, and the brush and pen
			// are built from that same center and translation before any point is moved.
			var translation_ = context.GetSuitableTranslation(position);
			var restriction = context.GetDrawRestriction(pen);

			using (var brushAndPen = context.CreateBrushAndPen(
				brush, pen, position, restriction, translation_))
			{
				if (translation_.HasValue)
				{
					// Points get +t while the transform gets -t, so the two offsets cancel. With t
					// = (-1000, -500), a point at (1010, 505) is sent as (10, 5), and the pushed
					// (1000, 500) puts it back where it was.
					context.PushTransform(-translation_.Value);
					// This moves the points of the copy made for this draw, so the stored shape
					// keeps its points.
					for (int i = 0; i < polyBezierArea.Points.Length; i++)
						polyBezierArea.Points[i] += translation_.Value;
				}

				try
				{
					context.DrawPolyBezierArea(brushAndPen, polyBezierArea);
				}
				finally
				{
					// Pops only when a push happened, so pushes and pops stay paired even if the
					// draw throws.
					if (translation_.HasValue)
						context.PopTransform();
				}
			}
		}
		private static void DrawEdge(
			ElementDrawFragmentContextDirect3D112D context,
			ElementPenFragmentDirect3D112D pen,
			PolyBezierArea2D polyBezierArea)
		{
			// On the oversized path the fill is already skipped, so without a pen nothing is drawn
			// at all.
			if (pen == null)
				return;

			PolyBezierElementDrawFragmentDirect3D112D.DrawBezierEdges(context, pen, polyBezierArea.Edges);
		}
		private static bool IsSafeSize(
			ElementDrawFragmentContextDirect3D112D context,
			PolyBezierArea2D polyBezierArea)
		{
			var size = polyBezierArea.RoughBounds.Size;

			return context.IsSafeSize(size);
		}
		private static void DrawInternal(
			ElementDrawFragmentContextDirect3D112D context,
			ElementBrushFragmentDirect3D112D brush,
			ElementPenFragmentDirect3D112D pen,
			PolyBezierArea2D polyBezierArea)
		{
			// When the context rejects the rough bounds as too large, the area loses its fill and
			// keeps only its stroked edges.
			if (PolyBezierAreaElementDrawFragmentDirect3D112D.IsSafeSize(context, polyBezierArea))
				PolyBezierAreaElementDrawFragmentDirect3D112D.DrawArea(context, brush, pen, polyBezierArea);
			else
				PolyBezierAreaElementDrawFragmentDirect3D112D.DrawEdge(context, pen, polyBezierArea);
		}
		public override void Draw(ElementDrawFragmentContextDirect3D112D context)
		{
			var points = mPolyBezierArea.Points;
			// A null array, or one with fewer than three points, draws nothing.
			if (points == null || points.Length < 3)
				return;

			var polyBezierArea = mPolyBezierArea.Clone();
			var matrix = mMatrix;
			// The matrix is applied to a copy made for this draw, so each call to Draw starts
			// from the stored shape.
			if (matrix.HasValue)
				polyBezierArea.Transform(matrix.Value);

			PolyBezierAreaElementDrawFragmentDirect3D112D.DrawInternal(context, mBrush, mPen, polyBezierArea);
		}
	}
}
