using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public static partial class HitTest2DElementImplementer
    {
        /// <summary>
        /// A primitive touches the rotated rectangle when it lies inside it or one of the
        /// rectangle's sides crosses it. An area that holds the whole rectangle is found by
        /// HitTestArea before this test.
        /// </summary>
        private static bool HitTestRotatedRectTouch(RotatedRectTouchHitTestParameter parameter, EnumeratedPrimitive2D primitive)
        {
            if (HitTestRotatedRectIn(new RotatedRectInHitTestParameter(parameter.RotatedRect), primitive))
            {
                return true;
            }

            return CrossesBoundary(parameter.GetPoints2D(), primitive);
        }

        /// <summary>
        /// A primitive touches the polygon when it lies inside it or one of the polygon's sides
        /// crosses it.
        /// </summary>
        private static bool HitTestPolygonTouch(PolygonTouchHitTestParameter parameter, EnumeratedPrimitive2D primitive)
        {
            if (HitTestPolygonIn(new PolygonInHitTestParameter(parameter.Polygon), primitive))
            {
                return true;
            }

            return CrossesBoundary(parameter.GetPoints2D(), primitive);
        }

        /// <summary>
        /// Tests the closed outline through the given corners against the primitive, side by side.
        /// </summary>
        private static bool CrossesBoundary(Vector2[] corners, EnumeratedPrimitive2D primitive)
        {
            if (corners.Length < 2)
            {
                return false;
            }

            Vector2[] ring = new Vector2[corners.Length + 1];
            corners.CopyTo(ring, 0);
            ring[corners.Length] = corners[0];
            return HitTestPolyline(new PolylineHitTestParameter(new Polyline2D(ring)), primitive);
        }
    }
}
