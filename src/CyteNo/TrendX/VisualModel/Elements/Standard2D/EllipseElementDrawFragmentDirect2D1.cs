/*
 * Draws a possibly rotated ellipse with a brush and pen on a Direct2D render target. Draw applies
 * the optional matrix and calls the internal DrawEllipse, which the circle fragment also calls for
 * circles that a matrix turns into ellipses. That entry checks the size with the context and
 * either draws natively or falls back to a polygon approximation. The native path obtains a
 * brush-and-pen pair and may shift coordinates by a translation from the context. It then draws an
 * axis-aligned ellipse when the angle is zero, or a rotated ellipse geometry otherwise.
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
	/// Ellipse2D型要素描画データに対するDirect2D1デバイス向け描画断片の実装クラスです。
	/// </summary>
	public sealed class EllipseElementDrawFragmentDirect2D1 :
		ElementDrawFragmentDirect2D1
	{
		private readonly ElementBrushFragmentDirect2D1 brush;
		private readonly ElementPenFragmentDirect2D1 pen;
		private readonly Matrix2D? matrix;
		private readonly Ellipse2D ellipse;

		public EllipseElementDrawFragmentDirect2D1(
			ElementBrushFragmentDirect2D1 brush,
			ElementPenFragmentDirect2D1 pen,
			Matrix2D? matrix,
			Ellipse2D ellipse
		) : base()
		{
			this.brush = brush;
			this.pen = pen;
			this.matrix = matrix;
			this.ellipse = ellipse;
		}

		/// <summary>
		/// Only the brush takes part. The result is true when there is no brush.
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
		/// This is reached only when the angle is zero, so the angle is not read here. The X and Y
		/// radii map straight onto the Direct2D ellipse, and the geometry is made only if
		/// brushAndPen asks for it.
		/// </summary>
		private  static void DrawCircle(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushAndPenDirect2D1 brushAndPen,
			Ellipse2D ellipse
		)
		{
			var center = GeometryConverter.ToDirect2D(ellipse.Center);
			var radius = GeometryConverter.ToDirect2D(ellipse.Radius);
			var ellipse2 = new Ellipse(center, radius.X, radius.Y);
			var factory = context.D2dFactory;
			var target = context.D2dRenderTarget;
			EllipseGeometry geometry = null;
			try
			{
				brushAndPen.Draw(
					context,
					brush => target.FillEllipse(ellipse2, brush),
					(brush, width, strokeStyle) => target.DrawEllipse(ellipse2, brush, width, strokeStyle),
					() => geometry = factory.CreateEllipseGeometry(ellipse2)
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

		private  static void DrawArc(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushAndPenDirect2D1 brushAndPen,
			Ellipse2D ellipse
		)
		{
			var center = GeometryConverter.ToDirect2D(ellipse.Center);
			var radius = GeometryConverter.ToDirect2D(ellipse.Radius);
			// Direct2D rotation takes degrees. The rotation pivots on the center, so the ellipse
			// turns in place.
			var angle = (float)AngleType.ToDegree(ellipse.Angle);
			var ellipse2 = new Ellipse(center, radius.X, radius.Y);
			var matrix = Matrix3x2F.Rotation(angle, center);
			var factory = context.D2dFactory;
			EllipseGeometry geometry1 = null;
			TransformedGeometry geometry2 = null;
			try
			{
				// Both geometries are built before drawing, and each one that was created is
				// disposed in the finally block.
				geometry1 = factory.CreateEllipseGeometry(ellipse2);
				geometry2 = factory.CreateTransformedGeometry(geometry1, matrix);
				brushAndPen.Draw(
					context,
					geometry2
				);
			}
			finally
			{
				if (geometry1 != null)
				{
					geometry1.Dispose();
				}
				if (geometry2 != null)
				{
					geometry2.Dispose();
				}
			}
		}

		private static void DrawEllipse(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushAndPenDirect2D1 brushAndPen,
			Ellipse2D ellipse
		)
		{
			// Only an exactly zero angle uses the plain fill and draw calls on the render target;
			// any other angle needs the transformed geometry.
			if (ellipse.Angle == 0)
			{
				DrawCircle(context, brushAndPen, ellipse);
			}
			else
			{
				DrawArc(context, brushAndPen, ellipse);
			}
		}

		private static void DrawArc(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushFragmentDirect2D1 brush,
			ElementPenFragmentDirect2D1 pen,
			Ellipse2D ellipse
		)
		{
			var origin = ellipse.Center;
			// When the context supplies a translation, the render target is shifted by its
			// negative and the center by its positive. The two shifts cancel, so the ellipse
			// appears at its original position.
			var translation = context.GetSuitableTranslation(origin);
			var restriction = context.GetDrawRestriction(pen);
			ElementBrushAndPenDirect2D1 brushAndPen = null;

			brushAndPen = context.CreateBrushAndPen(brush, pen, origin, restriction, translation);
			// Without a brush-and-pen pair there is nothing to draw, so the method returns before
			// any transform is pushed.
			if (brushAndPen == null)
			{
				return;
			}
			try
			{
				if (translation != null)
				{
					context.PushTransform(-translation.Value);
					ellipse.Center += translation.Value;
				}
				try
				{
					DrawEllipse(context, brushAndPen, ellipse);
				}
				finally
				{
					// The transform is popped only if one was pushed, and this happens before the
					// brush-and-pen pair is disposed.
					if (translation != null)
					{
						context.PopTransform();
					}
				}
			}
			finally
			{
				if (brushAndPen != null)
				{
					brushAndPen.Dispose();
				}
			}
		}

		private static void DrawPolygon(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushFragmentDirect2D1 brush,
			ElementPenFragmentDirect2D1 pen,
			Ellipse2D ellipse
		)
		{
			var polygon = PseudoGeometryExtensions.ToPseudoPolygon(ellipse, context);
			PolygonElementDrawFragmentDirect2D1.DrawPolygon(context, brush, pen, polygon);
		}

		private static bool CanDrawArc(
			ElementDrawFragmentContextDirect2D1 context,
			Ellipse2D ellipse
		)
		{
			// The radius is scaled by 20, ten times the diameter; radii (30, 20) give a bound of
			// (600, 400).
			var boundSize = ellipse.Radius * 2 * 10;
			return context.IsSafeSize(boundSize);
		}

		internal static void DrawEllipse(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushFragmentDirect2D1 brush,
			ElementPenFragmentDirect2D1 pen,
			Ellipse2D ellipse
		)
		{
			if (CanDrawArc(context, ellipse))
			{
				DrawArc(context, brush, pen, ellipse);
			}
			else
			{
				DrawPolygon(context, brush, pen, ellipse);
			}
		}

		public override void Draw(ElementDrawFragmentContextDirect2D1 context)
		{
			var ellipse = this.ellipse;
			if (this.matrix != null)
			{
				var matrix = this.matrix.Value;
				// The matrix is applied before the size check, so the safe-size test sees the
				// transformed radii.
				ellipse.Transform(matrix);
			}
			DrawEllipse(context, brush, pen, ellipse);
		}

	}
}
