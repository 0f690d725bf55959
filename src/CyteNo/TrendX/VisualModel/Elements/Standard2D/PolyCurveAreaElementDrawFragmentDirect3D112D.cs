/*
 * Fills and outlines an area bounded by a poly-curve through a Direct3D11 2D context, following
 * the same steps as the poly-Bezier area fragment. The constructor keeps a clone. Each Draw clones
 * it again, applies the optional matrix, and checks the rough bounds against the context's safe
 * size. Within that size, the area is filled and stroked together after a translation near the
 * origin. Beyond it, only the edges are stroked, through the poly-curve fragment's edge helper.
 * Only the brush takes part in keeping resources.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using System;


	using global::CyteNo.TrendX.Math.Geometry;
	using global::CyteNo.TrendX.Math.Geometry2D;

	using global::CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

	public sealed class PolyCurveAreaElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
	{
		private readonly ElementBrushFragmentDirect3D112D mBrush;
		private readonly ElementPenFragmentDirect3D112D mPen;
		private readonly Matrix2D? mMatrix;
		private readonly PolyCurveArea2D mPolyCurveArea;

		public PolyCurveAreaElementDrawFragmentDirect3D112D(
			ElementBrushFragmentDirect3D112D brush,
			ElementPenFragmentDirect3D112D pen,
			Matrix2D? matrix,
			PolyCurveArea2D polyCurveArea)
		{
			mBrush = brush;
			mPen = pen;
			mMatrix = matrix;

			// The clone is owned here, so the caller's area is never changed; each draw shifts the
			// point positions of a further copy.
			mPolyCurveArea = polyCurveArea.Clone();
		}

		/// <summary>
		/// True when no brush is set; otherwise the brush decides, and the pen plays no part.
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
			PolyCurveArea2D polyCurveArea)
		{
			Rect2D bounds = polyCurveArea.RoughBounds;
			var position = bounds.Center;
			// Position and translation are taken before the points move and are passed to
			// CreateBrushAndPen, so brush and pen are built from the unshifted center.
			var translation_ = context.GetSuitableTranslation(position);
			var restriction = context.GetDrawRestriction(pen);

			using (var brushAndPen = context.CreateBrushAndPen(
				brush, pen, position, restriction, translation_))
			{
				if (translation_.HasValue)
				{
					context.PushTransform(-translation_.Value);
					// Only each point's Position is shifted, and any other data in the point is
					// left as it is. The pushed -t undoes the +t on screen, as in the Bezier area.
					for (int i = 0; i < polyCurveArea.Points.Length; i++)
						polyCurveArea.Points[i].Position += translation_.Value;
				}

				try
				{
					context.DrawPolyCurveArea(brushAndPen, polyCurveArea);
				}
				finally
				{
					// Pops only after a push, so the transform stack stays balanced even if
					// drawing throws.
					if (translation_.HasValue)
						context.PopTransform();
				}
			}
		}
		private static void DrawEdge(
			ElementDrawFragmentContextDirect3D112D context,
			ElementPenFragmentDirect3D112D pen,
			PolyCurveArea2D polyCurveArea)
		{
			// The brush is not used on the oversized path, so a missing pen means nothing is
			// drawn.
			if (pen == null)
				return;

			PolyCurveElementDrawFragmentDirect3D112D.DrawEdges(
				context, pen, polyCurveArea.Edges);
		}
		private static bool IsSafeSize(
			ElementDrawFragmentContextDirect3D112D context,
			PolyCurveArea2D polyCurveArea)
		{
			var size = polyCurveArea.RoughBounds.Size;

			return context.IsSafeSize(size);
		}
		private static void DrawInternal(
			ElementDrawFragmentContextDirect3D112D context,
			ElementBrushFragmentDirect3D112D brush,
			ElementPenFragmentDirect3D112D pen,
			PolyCurveArea2D polyCurveArea)
		{
			// Too-large rough bounds drop the fill and leave only the stroked edges.
			if (PolyCurveAreaElementDrawFragmentDirect3D112D.IsSafeSize(context, polyCurveArea))
			{
				PolyCurveAreaElementDrawFragmentDirect3D112D.DrawArea(
					context, brush, pen, polyCurveArea);
			}
			else
			{
				PolyCurveAreaElementDrawFragmentDirect3D112D.DrawEdge(
					context, pen, polyCurveArea);
			}
		}
		public override void Draw(ElementDrawFragmentContextDirect3D112D context)
		{
			var points = mPolyCurveArea.Points;
			// Two points are the least this area accepts, fewer than the Bezier area's three; a
			// null or shorter array draws nothing.
			if (points == null || points.Length < 2)
				return;

			var polyCurveArea = mPolyCurveArea.Clone();
			var matrix = mMatrix;
			// The matrix changes a fresh copy of the stored clone, so it applies once per Draw call.
			if (matrix.HasValue)
				polyCurveArea.Transform(matrix.Value);

			PolyCurveAreaElementDrawFragmentDirect3D112D.DrawInternal(
				context, mBrush, mPen, polyCurveArea);
		}
	}
}
