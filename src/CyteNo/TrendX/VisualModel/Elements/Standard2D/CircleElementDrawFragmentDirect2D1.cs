/*
 * Draws a circle with a brush and pen on a Direct2D render target, as a native ellipse or, when
 * the context judges its size unsafe, as a polygon approximation drawn by the polygon fragment.
 * Draw first applies the optional matrix through Circle2D.TransformSuitably. A result of 0 keeps a
 * circle and 1 yields an ellipse, which is handed to the ellipse fragment. KeepResources and
 * UnkeepResources forward to the brush only.
 */
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Graphics.Direct2D1;

using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// Circle2D型要素描画データに対するDirect2D1デバイス向け描画断片の実装クラスです。
	/// </summary>
	public sealed partial class CircleElementDrawFragmentDirect2D1 :
		ElementDrawFragmentDirect2D1
	{
		private readonly ElementBrushFragmentDirect2D1 brush;
		private readonly ElementPenFragmentDirect2D1 pen;
		private readonly Matrix2D? matrix;
		private readonly Circle2D circle;

		public CircleElementDrawFragmentDirect2D1(
			ElementBrushFragmentDirect2D1 brush,
			ElementPenFragmentDirect2D1 pen,
			Matrix2D? matrix,
			Circle2D circle
		) : base()
		{
			this.brush = brush;
			this.pen = pen;
			this.matrix = matrix;
			this.circle = circle;
		}

		/// <summary>
		/// Returns true when there is no brush; otherwise the brush's own result decides.
		/// </summary>
		public override bool KeepResources()
		{
			var res = true;
			if (this.brush != null)
			{
				res &= this.brush.KeepResources();
			}
			return res;
		}

		public override void UnkeepResources()
		{
			if (this.brush != null)
			{
				this.brush.UnkeepResources();
			}
		}

		/// <summary>
		/// The brush-and-pen object chooses which callbacks to run: fill, stroke with width and
		/// style, or a request for an ellipse geometry. The geometry is created only if that last
		/// callback runs, and the finally block disposes it even when drawing throws.
		/// </summary>
		private static void DrawCircle(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushAndPenDirect2D1 brushAndPen,
			Circle2D circle
		)
		{
			var center = GeometryConverter.ToDirect2D(circle.Center);
			var r = (float)circle.Radius;
			var ellipse = new Ellipse(center, r, r);
			var factory = context.D2dFactory;
			var target = context.D2dRenderTarget;
			EllipseGeometry geometry = null;
			try
			{
				brushAndPen.Draw(
					context,
					brush => target.FillEllipse(ellipse, brush),
					(brush, width, strokeStyle) => target.DrawEllipse(ellipse, brush, width, strokeStyle),
					() => geometry = factory.CreateEllipseGeometry(ellipse)
				);
			}
			finally
			{
				if (geometry != null)
				{
					geometry.Dispose();
				}
			}
		}

		private static void DrawEllipse(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushFragmentDirect2D1 brush,
			ElementPenFragmentDirect2D1 pen,
			Circle2D circle
		)
		{
			if (CanDrawArc(context, circle))
			{
				DrawArc(context, brush, pen, circle);
			}
			else
			{
				DrawPolygon(context, brush, pen, circle);
			}
		}

		private static bool CanDrawArc(
			ElementDrawFragmentContextDirect2D1 context,
			Circle2D circle
		)
		{
			// The tested size is ten times the diameter. For radius 50 the context is asked
			// whether 1000 is safe, and a false answer sends the circle down the polygon path.
			var boundSize = circle.Radius * 2 * 10;
			return context.IsSafeSize(boundSize);
		}

		private static void DrawPolygon(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushFragmentDirect2D1 brush,
			ElementPenFragmentDirect2D1 pen,
			Circle2D circle
		)
		{
			var polygon = PseudoGeometryExtensions.ToPseudoPolygon(circle, context);
			PolygonElementDrawFragmentDirect2D1.DrawPolygon(context, brush, pen, polygon);
		}

		public override void Draw(ElementDrawFragmentContextDirect2D1 context)
		{
			var circle = this.circle;
			int smode;
			Ellipse2D ellipse = default(Ellipse2D);
			if (this.matrix != null)
			{
				var matrix = this.matrix.Value;
				smode = Circle2D.TransformSuitably(circle, matrix, out circle, out ellipse);
			}
			else
			{
				// Without a matrix, the circle is drawn as stored.
				smode = 0;
			}
			// Any mode other than 0 or 1 draws nothing.
			switch (smode)
			{
				case 0:
					DrawEllipse(context, brush, pen, circle);
					break;
				case 1:
					EllipseElementDrawFragmentDirect2D1.DrawEllipse(context, brush, pen, ellipse);
					break;
			}
		}
		

	}
}
