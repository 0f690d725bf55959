/*
 * Draws a rectangle rotated about an origin point through GDI+, with an optional brush fill and an
 * optional pen outline. Draw picks one of two routes. With a stored matrix, the rectangle becomes
 * a polygon and polygon drawing takes over. Without one, the context may supply a translation that
 * is pushed around the drawing and popped afterwards. DrawRotatedRectCore then either draws the
 * shape normally or, for sizes the context judges unsafe, draws only clipped pen edges. Shapes
 * with a zero angle go through the plain rectangle routine, and all others go through a rotated
 * GraphicsPath.
 */
using System;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.Graphics.Gdi;
using Drawing = System.Drawing;
using Drawing_Drawing2D = System.Drawing.Drawing2D;
using Graphics_Geometry = CyteNo.TrendX.Math.Geometry;
using Graphics_Geometry2D = CyteNo.TrendX.Math.Geometry2D;
using Graphics_Geometry3D = CyteNo.TrendX.Math.Geometry3D;
using VisualModel_Devices_Direct3D11 = CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using VisualModel_Devices_Direct3D112D = CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using VisualModel_Devices_Direct3D9 = CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using VisualModel_Devices_Gdi2D = CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using VisualModel_Devices_Wpf2D = CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	#region 描画フラグメント

	/// <summary>
	/// 回転矩形要素の描画フラグメントを実装したクラスです(GDI版)。
	/// </summary>
	public sealed class RotatedRectElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
		#region フィールド

		private readonly ElementBrushFragmentGdi2D brush;
		private readonly ElementPenFragmentGdi2D pen;
		/// <summary>
		/// When set, Draw transforms the rectangle into a polygon instead of drawing it as a
		/// rotated rectangle.
		/// </summary>
		private readonly Graphics_Geometry.Matrix2D? matrix;
		private readonly RotatedRect2D rotatedRect;

		#endregion

		#region コンストラクタ

		/// <param name="brush">ブラシ要素描画フラグメント。</param>
		/// <param name="pen">ペン要素描画フラグメント。</param>
		/// <param name="matrix">変形行列。</param>
		/// <param name="rotatedRect">回転矩形。</param>
		public RotatedRectElementDrawFragmentGdi2D(ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, Graphics_Geometry.Matrix2D? matrix, RotatedRect2D rotatedRect)
		{
			this.brush = brush;
			this.pen = pen;
			this.matrix = matrix;
			this.rotatedRect = rotatedRect;
		}

		#endregion

		#region メソッド

		/// <inheritdoc />
		public override bool KeepResources()
		{
			// Starts true and becomes false only if a non-null brush reports false; the pen is not
			// consulted.
			bool result = true;
			if (brush != null)
				result &= brush.KeepResources();
			return result;
		}

		/// <inheritdoc />
		public override void UnkeepResources()
		{
			if (brush != null)
				brush.UnkeepResources();
		}

		#endregion

		#region 描画ルーチン

		/// <summary>
		/// 指定した回転矩形を<see cref="Drawing_Drawing2D.GraphicsPath"/>に変換します。
		/// </summary>
		/// <param name="rotatedRect">回転矩形。</param>
		/// <returns><paramref name="rotatedRect"/>を表す<see cref="Drawing_Drawing2D.GraphicsPath"/>。</returns>
		internal static Drawing_Drawing2D.GraphicsPath ToGraphicsPath(RotatedRect2D rotatedRect)
		{
			// The path starts as the unrotated rectangle and is then rotated about Origin. The
			// angle is converted to degrees because GDI+ Matrix.RotateAt takes degrees.
			Drawing.RectangleF rect = GeometryConverter.ToGdi(rotatedRect.GetRect());
			Drawing.PointF origin = GeometryConverter.ToGdi(rotatedRect.Origin);
			float angle = (float)Graphics_Geometry.AngleType.ToDegree(rotatedRect.Angle);
			Drawing_Drawing2D.GraphicsPath result = new Drawing_Drawing2D.GraphicsPath();
			result.AddRectangle(rect);
			Drawing_Drawing2D.Matrix @using = new Drawing_Drawing2D.Matrix();
			try
			{
				// Example: a rectangle at (0,0) of size 10×4, with origin (0,0) and 90 degrees,
				// moves its corner (10,0) to (0,10).
				@using.RotateAt(angle, origin);
				result.Transform(@using);
			}
			finally { @using.Dispose(); }
			return result;
		}

		private static void DrawRotatedPath(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, ElementBrushAndPenGdi2D brushAndPen, RotatedRect2D rotatedRect)
		{
			Drawing_Drawing2D.GraphicsPath path = ToGraphicsPath(rotatedRect);
			try
			{
				if (brushAndPen.Brush != null)
				{
					// Each of the fill and the stroke gets its own eraser bracket, using the
					// IsEraser flag of the matching fragment, and EndEraser runs even if drawing
					// throws.
					context.BeginEraser(brush.IsEraser);
					try
					{
						brushAndPen.Brush.Draw(context, path);
					}
					finally { context.EndEraser(); }
				}
				if (brushAndPen.Pen != null)
				{
					context.BeginEraser(pen.IsEraser);
					try
					{
						// When the context reports CapsDashStyle for this pen, the outline is
						// drawn as a closed polyline through the corner points instead of stroking
						// the path.
						if (context.CapsDashStyle(pen))
						{
							var points = GeometryConverter.ToGdi(rotatedRect.Points);
							brushAndPen.Pen.DrawPolyline(context, points, true, true);
						}
						else
						{
							brushAndPen.Pen.Draw(context, path);
						}
					}
					finally { context.EndEraser(); }
				}
			}
			finally { path.Dispose(); }
		}

		private static void DrawRotatedRect(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, ElementBrushAndPenGdi2D brushAndPen, RotatedRect2D rotatedRect)
		{
			// An exact zero angle needs no rotation, so the shape is handed to the ordinary
			// rectangle routine.
			if (rotatedRect.Angle == 0.0)
			{
				RectElementDrawFragmentGdi2D.DrawRectFragment(context, brush, pen, brushAndPen, rotatedRect.GetRect());
			}
			else
			{
				DrawRotatedPath(context, brush, pen, brushAndPen, rotatedRect);
			}
		}

		private static void DrawRotatedRectCore(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, RotatedRect2D rotatedRect, Graphics_Geometry::Vector2? translation)
		{
			Graphics_Geometry2D::Rect2D? clipRect = null;
			ElementBrushAndPenGdi2D brushAndPen = null;
			try
			{
				Graphics_Geometry.Vector2 pos = rotatedRect.Center;
				Graphics_Geometry.Vector2 size = rotatedRect.Size;
				DrawRestrictionGdi2D restriction = context.GetDrawRestriction(size);
				// The NoDraw flag is cleared so that a brush and pen are still requested even when
				// the size alone would suppress drawing.
				restriction &= ~DrawRestrictionGdi2D.NoDraw;
				brushAndPen = context.CreateBrushAndPen(brush, pen, pos, restriction, translation);
				// A null result means there is nothing to draw; the finally block still runs and
				// does nothing.
				if (brushAndPen == null)
					return;

				// For a safe size, the origin is shifted by any translation and the rectangle is
				// regulated before it is drawn.
				if (context.IsSafeSize(size))
				{
					if (translation != null)
					{
						rotatedRect.Origin = rotatedRect.Origin + translation.Value;
					}
					rotatedRect.Regulate();
					DrawRotatedRect(context, brush, pen, brushAndPen, rotatedRect);
				}
				else if (brushAndPen.Pen != null)
				{
					clipRect = context.GetViewportClipRect(pen);
					Line2D[] edges = rotatedRect.Edges;
					int i = 0;
					while (i < edges.Length)
					{
						Line2D edge = edges[i];
						LineElementDrawFragmentGdi2D.DrawClipped(context, clipRect, brushAndPen.Pen, edge, translation, false);
						i++;
					}
				}
			}
			finally { if (brushAndPen != null) brushAndPen.Dispose(); }
		}

		/// <summary>
		/// 回転矩形を描画します。
		/// </summary>
		/// <param name="context">描画処理コンテキスト。</param>
		/// <param name="brush">ブラシ要素描画フラグメント。</param>
		/// <param name="pen">ペン要素描画フラグメント。</param>
		/// <param name="rotatedRect">回転矩形。</param>
		internal static void DrawRotatedRectTranslated(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, RotatedRect2D rotatedRect)
		{
			Graphics_Geometry.Vector2 center = rotatedRect.Center;
			// A non-null matrix means the context wants a transform pushed, along with the
			// translation that goes with it.
			Graphics_Geometry.Matrix2D? matrix = context.GetSuitableTranslation(center, out Graphics_Geometry.Vector2 translation);
			if (matrix != null)
			{
				// PopTransform in the finally block keeps the context's transform stack balanced
				// even if drawing throws.
				context.PushTransform(matrix.Value);
				try
				{
					DrawRotatedRectCore(context, brush, pen, rotatedRect, translation);
				}
				finally { context.PopTransform(); }
			}
			else
			{
				DrawRotatedRectCore(context, brush, pen, rotatedRect, null);
			}
		}

		/// <inheritdoc />
		public override void Draw(ElementDrawFragmentContextGdi2D context)
		{
			if (matrix != null)
			{
				// With a stored matrix, the transformed shape is drawn as a general polygon.
				Polygon2D polygon = RotatedRect2D.Transform(this.rotatedRect, matrix.Value);
				PolygonElementDrawFragmentGdi2D.DrawPolygon(context, brush, pen, polygon);
			}
			else
			{
				DrawRotatedRectTranslated(context, brush, pen, this.rotatedRect);
			}
		}

		#endregion
	}

	#endregion
}
