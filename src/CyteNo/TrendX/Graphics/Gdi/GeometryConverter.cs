/*
 * Extension methods that turn the library's double-precision geometry types into GDI+ float types.
 * Each value is narrowed with a float cast, so precision is lost and magnitudes beyond float range
 * become infinities. ToGdi is the same as ToGdiPoint. The IEnumerable overloads are deferred
 * through Select and convert again on each enumeration, while the array overloads fill a new array
 * of equal length at once.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.Graphics.Gdi
{
    public static class GeometryConverter
    {
        public static PointF ToGdiPoint(this Vector2 value)
        {
            return new PointF((float)value.X, (float)value.Y);
        }

        public static SizeF ToGdiSize(this Vector2 value)
        {
            return new SizeF((float)value.X, (float)value.Y);
        }

        public static PointF ToGdi(this Vector2 value)
        {
            return ToGdiPoint(value);
        }

        /// <summary>
        /// Nothing is converted until the result is enumerated, and each enumeration reads the
        /// source again.
        /// </summary>
        public static IEnumerable<PointF> ToGdiPoint(this IEnumerable<Vector2> value)
        {
            return value.Select(item => ToGdiPoint(item));
        }

        public static IEnumerable<SizeF> ToGdiSize(this IEnumerable<Vector2> value)
        {
            return value.Select(item => ToGdiSize(item));
        }

        public static IEnumerable<PointF> ToGdi(this IEnumerable<Vector2> value)
        {
            return ToGdiPoint(value);
        }

        /// <summary>
        /// Converts eagerly; an empty input gives an empty array.
        /// </summary>
        public static PointF[] ToGdiPoint(this Vector2[] value)
        {
            var newValue = new PointF[value.Length];
            for (int i = 0; i < value.Length; i++)
                newValue[i] = ToGdiPoint(value[i]);
            return newValue;
        }

        public static SizeF[] ToGdiSize(this Vector2[] value)
        {
            var newValue = new SizeF[value.Length];
            for (int i = 0; i < value.Length; i++)
                newValue[i] = ToGdiSize(value[i]);
            return newValue;
        }

        public static PointF[] ToGdi(this Vector2[] value)
        {
            var newValue = new PointF[value.Length];
            for (int i = 0; i < value.Length; i++)
                newValue[i] = ToGdi(value[i]);
            return newValue;
        }

        public static Matrix ToGdi(this Matrix2D value)
        {
            // M31 and M32 become the GDI+ translation terms (dx, dy), and the 2x2 part keeps its
            // row order.
            return new Matrix((float)value.M11, (float)value.M12, (float)value.M21, (float)value.M22, (float)value.M31, (float)value.M32);
        }

        public static RectangleF ToGdi(this Rect2D value)
        {
            // Origin becomes the top-left corner and Size gives the width and height.
            return new RectangleF((float)value.Origin.X, (float)value.Origin.Y, (float)value.Size.X, (float)value.Size.Y);
        }
    }
}
