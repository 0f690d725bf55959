/*
 * Draws a rotated rectangle element with Direct2D, using an optional brush for the fill and a pen
 * for the outline. When a matrix is present, Draw turns the rectangle into a transformed polygon
 * and passes it to the polygon fragment. Without a matrix, DrawRotatedRectFragment picks one of
 * two routes. One builds a brush-and-pen pair and draws a rectangle geometry directly, rotated
 * about the rectangle's origin. The other draws the rectangle's corner points as a polygon.
 * Geometries, the brush-and-pen pair and any pushed transform are released in finally blocks, so a
 * failing draw leaves the context balanced.
 */
using System;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

using GeometryConverter = CyteNo.TrendX.Graphics.Direct2D1.GeometryConverter;
using Point = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class RotatedRectElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
    {
        #region Field

        private readonly ElementBrushFragmentDirect2D1 brush;
        private readonly ElementPenFragmentDirect2D1 pen;
        /// <summary>
        /// When null, the rectangle is drawn in its own coordinates. Otherwise Draw sends it
        /// through the polygon route.
        /// </summary>
        private readonly Matrix2D? matrix;
        private readonly RotatedRect2D rect;

        #endregion

        #region Constructor

        public RotatedRectElementDrawFragmentDirect2D1(ElementBrushFragmentDirect2D1 brush, ElementPenFragmentDirect2D1 pen, Matrix2D? matrix, RotatedRect2D rotatedRect)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            this.rect = rotatedRect;
        }

        #endregion

        #region Method

        #region Instance

        /// <summary>
        /// Starts as true, so a fragment with no brush reports its resources as kept. With a brush,
        /// the result is just the brush's answer.
        /// </summary>
        public override Boolean KeepResources()
        {
            var result = true;

            if (brush != null)
            {
                result &= brush.KeepResources();
            }

            return result;
        }

        public override void UnkeepResources()
        {
            if (brush != null)
            {
                brush.UnkeepResources();
            }
        }

        public override void Draw(ElementDrawFragmentContextDirect2D1 context)
        {
            #region No Matrix❓

            if (matrix == null)
            {
                DrawRotatedRectFragment(context, brush, pen, rect);

                return;
            }

            #endregion

            // Transform yields a Polygon2D, so the matrix case never reaches the rotated-rectangle
            // geometry path below.
            Polygon2D polygon = RotatedRect2D.Transform(rect, matrix.Value);

            PolygonElementDrawFragmentDirect2D1.DrawPolygon(context, brush, pen, polygon);
        }

        #endregion

        #region Static

        private static void DrawRotatedRect(ElementDrawFragmentContextDirect2D1 context, ElementBrushAndPenDirect2D1 brushAndPen, RotatedRect2D rect)
        {
            Point center = GeometryConverter.ToDirect2D(rect.Origin);

            // Matrix3x2F.Rotation expects degrees, so the stored angle is converted first.
            float angle = (float)AngleType.ToDegree(rect.Angle);

            RectF rRect = GeometryConverter.ToDirect2D(rect.GetRect());

            // The pivot is rect.Origin, not the center. GetRect supplies the unrotated rectangle,
            // and this matrix then turns it around that origin.
            Matrix3x2F rotation = Matrix3x2F.Rotation(angle, center);

            #region Transform

            D2DFactory factory = context.D2dFactory;

            RectangleGeometry rGeometry = null;

            TransformedGeometry resultGeometry = null;

            try
            {
                #region RectangleGeometry & Transform

                // If either creation throws, the finally block disposes whatever was already
                // created. The null checks skip any geometry that was never created.
                rGeometry = factory.CreateRectangleGeometry(rRect);

                resultGeometry = factory.CreateTransformedGeometry(rGeometry, rotation);

                #endregion

                #region Draw

                brushAndPen.Draw(context, resultGeometry);

                #endregion
            }
            finally
            {
                #region RGeometry

                if (rGeometry != null)
                {
                    rGeometry.Dispose();
                }

                #endregion

                #region ResultGeometry

                if (resultGeometry != null)
                {
                    resultGeometry.Dispose();
                }

                #endregion
            }

            #endregion
        }

        private static void DrawingRotatedRect(ElementDrawFragmentContextDirect2D1 context, ElementBrushAndPenDirect2D1 brushAndPen, RotatedRect2D rect)
        {
            #region No Angle❓

            // This is an exact comparison, so any nonzero angle, however small, takes the geometry
            // path.
            if (rect.Angle == 0)
            {
                RectElementDrawFragmentDirect2D1.DrawBrushAndPenRect(context, brushAndPen, rect.GetRect());
            }
            else
            {
                DrawRotatedRect(context, brushAndPen, rect);
            }

            #endregion
        }

        private static void DrawingRotatedRect(ElementDrawFragmentContextDirect2D1 context, ElementBrushFragmentDirect2D1 brush, ElementPenFragmentDirect2D1 pen, RotatedRect2D rect)
        {
            ElementBrushAndPenDirect2D1 brushAndPen = null;

            try
            {
                #region Create

                // The same center chooses the translation and positions the brush.
                Vector2 center = rect.Center;

                Vector2? translation = context.GetSuitableTranslation(center);

                DrawRestrictionDirect2D1 restriction = context.GetDrawRestriction(pen);

                brushAndPen = context.CreateBrushAndPen(brush, pen, center, restriction, translation);

                #endregion

                #region Drawing

                #region Translation

                // The context gets the opposite offset while the origin gets the offset itself, so
                // the net drawn position is unchanged. For example, origin (5000,0) with
                // translation (-4990,0) becomes (10,0), and pushing (4990,0) places it back at
                // 5000.
                if (translation != null)
                {
                    context.PushTransform(-translation.Value);

                    rect.Origin = rect.Origin + translation.Value;
                }

                #endregion

                // PopTransform runs in finally so that every push is matched even when drawing
                // throws.
                try
                {
                    DrawingRotatedRect(context, brushAndPen, rect);
                }
                finally
                {
                    #region Translation

                    if (translation != null)
                    {
                        context.PopTransform();
                    }

                    #endregion
                }

                #endregion
            }
            finally
            {
                #region BrushAndPen

                // This is null when CreateBrushAndPen or an earlier step threw, and then there is
                // nothing to dispose.
                if (brushAndPen != null)
                {
                    brushAndPen.Dispose();
                }

                #endregion
            }
        }

        internal static void DrawRotatedRectFragment(ElementDrawFragmentContextDirect2D1 context, ElementBrushFragmentDirect2D1 brush, ElementPenFragmentDirect2D1 pen, RotatedRect2D rect)
        {
            #region Render

            #region No Caps❓

            // The direct route requires both a safe size and a false CapsDashStyle for the pen. If
            // either test fails, the rectangle is drawn as a polygon.
            if (IsSafeSize(context, rect) && !context.CapsDashStyle(pen))
            {
                DrawingRotatedRect(context, brush, pen, rect); // Caps禁止，かつ有効な描画範囲
            }
            else
            {
                DrawingRotatedRectRotationalEffectiveNotTransformation(context, brush, pen, rect);
            }

            #endregion

            #endregion
        }

        private static void DrawingRotatedRectRotationalEffectiveNotTransformation(ElementDrawFragmentContextDirect2D1 context, ElementBrushFragmentDirect2D1 brush, ElementPenFragmentDirect2D1 pen, RotatedRect2D rect)
        {
            // The fallback ignores the angle branch and draws the corner points in rect.Points
            // through the polygon fragment.
            Polygon2D orientation = new Polygon2D(rect.Points);

            PolygonElementDrawFragmentDirect2D1.DrawPolygon(context, brush, pen, orientation);
        }

        /// <summary>
        /// Only rect.Size is passed to the context. The origin and angle play no part in the check.
        /// </summary>
        private static Boolean IsSafeSize(ElementDrawFragmentContextDirect2D1 context, RotatedRect2D rect)
        {
            #region Render

            #region Size

            Vector2 size = rect.Size;

            #endregion

            return context.IsSafeSize(size);

            #endregion
        }

        #endregion

        #endregion
    }
}
