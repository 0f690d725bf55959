/*
 * Draws a closed poly-curve area on a WPF drawing context with an optional fill brush and outline
 * pen. Draw clones the stored area, applies the optional matrix, and takes the centre and size of
 * its rough bounds. When the context offers a centring transform, that transform is pushed around
 * the draw and popped in a finally block. DrawPath asks the context for a brush-and-pen pair and
 * stops if none is produced. DrawHelper then picks a rendering path: clipped outline only, one
 * geometry for fill and stroke, or a separate fill followed by outline segments.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Markup;

using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class PolyCurveAreaElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
	{
		#region Fields
		private readonly ElementBrushFragmentWpf2D brush;
		private readonly ElementPenFragmentWpf2D pen;
		private readonly Matrix2D? matrix;
		private readonly PolyCurveArea2D polyCurveArea;
		#endregion
		#region Constructors
		public PolyCurveAreaElementDrawFragmentWpf2D(
			ElementBrushFragmentWpf2D brush,
			ElementPenFragmentWpf2D pen,
			Matrix2D? matrix,
			PolyCurveArea2D polyCurveArea)
		{
			this.brush = brush;
			this.pen = pen;
			this.matrix = matrix;
			// The area is cloned so later changes to the caller's shape do not reach this
			// fragment; drawing transforms and shifts a further copy made for each call.
			this.polyCurveArea = polyCurveArea.Clone();
		}

		static void DrawHelper(
			ElementDrawFragmentContextWpf2D context,
			ElementPenFragmentWpf2D pen,
			ElementBrushAndPenWpf2D brushAndPen,
			PolyCurveArea2D polyCurveArea,
			Vector2 contextSize,
			Vector2? translation)
		{
			// When the context rejects the bounds size, no fill is drawn. Only the outline is
			// drawn, clipped, and it receives the centre translation because the points have not
			// been shifted yet.
			if (!context.IsSafeSize(contextSize))
			{
				if (brushAndPen.Pen != null)
				{
					PolyCurveElementDrawFragmentWpf2D.DrawSegmentsClipped(context, pen, brushAndPen.Pen, polyCurveArea.Edges, translation);
				}
				return;
			}

			var drawingContext = context.DrawingContext;

			// The centre translation is added directly to this draw's copy of the points, so the
			// geometries built below use the re-centred coordinates.
			if (translation.HasValue)
			{
				var points = polyCurveArea.Points;

				for (int i = 0; i < points.Length; i++)
				{
					points[i].Position += translation.Value;
				}
			}

			// When CapsDashStyle is false, a single geometry is built and brushAndPen.Draw uses it
			// for both fill and stroke.
			if (!context.CapsDashStyle(pen))
			{
				var polyCurveGeometry = polyCurveArea.GetWindowsGeometry();

				ElementBrushAndPenWpf2D.DrawGeometry drawer = (b, p) =>
				{
					drawingContext.DrawGeometry(b, p, polyCurveGeometry);
				};

				brushAndPen.Draw(context, drawer);
				return;
			}

			// Otherwise the fill and outline are drawn separately: the fill geometry is drawn with
			// a null pen, and the outline is drawn afterwards as segments.
			switch (brushAndPen.Brush != null)
			{
				case true:
					var brushDrawingContext = drawingContext;

					var brushGeometry = polyCurveArea.GetWindowsGeometry();

					Action<System.Windows.Media.Brush> brushDraw = brush =>
					{
						brushDrawingContext.DrawGeometry (brush, null, brushGeometry);
					};

					brushAndPen.Brush.Draw(context, new ElementBrushWpf2D.FillGeometry(brushDraw));
					break;
			}

			if (brushAndPen.Pen != null)
			{
				// No translation is passed because the points were already shifted by the centre
				// translation above.
				PolyCurveElementDrawFragmentWpf2D.DrawSegments(context, pen, brushAndPen.Pen, polyCurveArea.Edges, null);
			}
			return;
		}

		void DrawPath(ElementDrawFragmentContextWpf2D context, PolyCurveArea2D polyCurveArea, Vector2 origin, Vector2 translation, Vector2? centerTranslation)
		{
			Vector2 pt = origin;

			var dr = context.GetDrawRestriction(translation);

			// The NullBrush flag is cleared from the restriction before the brush and pen are
			// created.
			dr &= ~DrawRestrictionWpf2D.NullBrush;

			var bucap = context.CreateBrushAndPen(
				brush: this.brush,
				pen: this.pen, origin: pt,
				dr: dr, centerTranslation: centerTranslation);

			switch (bucap == null)
			{
				case true:
					return;
			}

			// The bounds size arrives as translation and is passed on as contextSize for the
			// safe-size check.
			DrawHelper(
				context: context,
				pen: this.pen,
				brushAndPen: bucap, polyCurveArea: polyCurveArea, contextSize: translation, translation: centerTranslation);
		}
		#endregion
		#region Methods
		public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
			var points = this.polyCurveArea.Points;

			// A null point array or one with fewer than two points draws nothing.
			switch (points != null && points.Length >= 2)
			{
				case true:
					// Each call works on a fresh copy, so the matrix and the centre shift never
					// alter the stored area. This keeps repeated Draw calls identical.
					var polyCurve2D = this.polyCurveArea.Clone();

					var polyCurveMatrix = this.matrix;

					if (polyCurveMatrix != null)
					{
						polyCurve2D.Transform(polyCurveMatrix.Value);
					}

					Vector2 centerTranslation;
					Matrix2D? transformToCenterMatrix;
					var bounds = polyCurve2D.RoughBounds;
					var origin = bounds.Center;
					var translation = bounds.Size;
					transformToCenterMatrix = context.GetSuitableTranslation(origin, out centerTranslation);
					switch (transformToCenterMatrix != null)
					{
						case true:
							context.PushTransform(transformToCenterMatrix.Value);
							try
							{
								DrawPath(context, polyCurve2D, origin, translation, centerTranslation);
							}
							finally
							{
								context.PopTransform();
							}
							break;
						case false:
							DrawPath(context, polyCurve2D, origin, translation, null);
							break;
					}
					return;
				case false:
					return;
			}
		}
		#endregion
	}
}
