/*
 * Keeps a table of terminal shapes indexed by the integer value of TerminalType, each slot pairing
 * a geometry factory with AllowsRepeat and IsMirrored flags. The table is built on the first call
 * to Count, GetEntry or GetGeometries, and a slot's geometry only when its Geometry is first read.
 * Slot 0 is null and indices past the end also give null, so the query helpers report those types
 * as absent, with false flags. Geometries are small point lists in a local frame.
 */
using System;
using System.Linq;
using System.Threading;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.VisualModel.Base2D;

static class TerminalShapes
{
    /// <summary>
    /// HalfSqrt2 is sqrt(2)/2, so (HalfSqrt2, HalfSqrt2) is a unit vector at 45 degrees; HalfWidth
    /// is the circle radius and the segment offset.
    /// </summary>
    private const float Sqrt2 = 1.4142135f;
    private const float Pi = 3.1415927f;
    private const float HalfWidth = 0.5f;
    private const float DoubleLength = 6f;
    private const float HalfSqrt2 = 0.70710677f;
    private const float Length = 3f;

    #region static

    internal sealed class ShapeGeometry
    {
        public readonly Vector2[] Primary;
        public readonly Vector2[] Secondary;

        internal ShapeGeometry(Vector2[] primary, Vector2[] secondary = null)
        {
            Primary = primary;
            // Without a secondary list, both fields reference the same array, so a change to one
            // shows in the other.
            Secondary = secondary ?? primary;
        }
    }

    internal sealed class ShapeEntry
    {
        private readonly Func<ShapeGeometry> _geometryGetter;
        private ShapeGeometry _geometry;

        public readonly bool AllowsRepeat;
        public readonly bool IsMirrored;

        public ShapeEntry(Func<ShapeGeometry> geometryGetter, bool allowsRepeat, bool isMirrored)
        {
            _geometryGetter = geometryGetter;
            AllowsRepeat = allowsRepeat;
            IsMirrored = isMirrored;
        }

        /// <summary>
        /// Concurrent first reads may call the getter more than once, but all of them see one
        /// stored value; a getter that returns null makes EnsureInitialized throw.
        /// </summary>
        public ShapeGeometry Geometry { get { return LazyInitializer.EnsureInitialized(ref _geometry, _geometryGetter); } }
    }

    private static ShapeGeometry VectorControlPoint()
    {
        return new ShapeGeometry(
            new[]
            {
                new Vector2(0.0f, 0.0f),
                new Vector2(-3.0f, 0.5f),
            }
        );
    }

    private static ShapeGeometry VectorIndependentPoint()
    {
        return new ShapeGeometry(
            new[]
            {
                new Vector2(0.0f, 0.0f),
                new Vector2(-3.0f, -0.5f),
            }
        );
    }

    private static ShapeGeometry VectorIndependentPointAndControlPoint()
    {
        return new ShapeGeometry(
            new[]
            {
                new Vector2(-3.0f, 0.5f),
                new Vector2(0.0f, 0.0f),
                new Vector2(-3.0f, -0.5f),
            }
        );
    }

    /// <summary>
    /// Primary runs origin, (-3,0.5), (-3,0), origin, closing the triangle; Secondary lists the
    /// three corners once.
    /// </summary>
    private static ShapeGeometry VectorBiDirectionalControlPoint()
    {
        return new ShapeGeometry(
            new[]
            {
                new Vector2(0.0f, 0.0f),
                new Vector2(-3.0f, 0.5f),
                new Vector2(-3.0f, 0.0f),
                new Vector2(0.0f, 0.0f),
            },
            new[]
            {
                new Vector2(0.0f, 0.0f),
                new Vector2(-3.0f, 0.5f),
                new Vector2(-3.0f, 0.0f),
            }
        );
    }

    private static ShapeGeometry VectorBiDirectionalIndependentPoint()
    {
        return new ShapeGeometry(
            new[]
            {
                new Vector2(0.0f, 0.0f),
                new Vector2(-3.0f, -0.5f),
                new Vector2(-3.0f, 0.0f),
                new Vector2(0.0f, 0.0f),
            },
            new[]
            {
                new Vector2(0.0f, 0.0f),
                new Vector2(-3.0f, -0.5f),
                new Vector2(-3.0f, 0.0f),
            }
        );
    }

    private static ShapeGeometry VectorBiDirectionalIndependentPointAndControlPoint()
    {
        return new ShapeGeometry(
            new[]
            {
                new Vector2(0.0f, 0.0f),
                new Vector2(-3.0f, 0.5f),
                new Vector2(-3.0f, -0.5f),
                new Vector2(0.0f, 0.0f),
            },
            new[]
            {
                new Vector2(0.0f, 0.0f),
                new Vector2(-3.0f, 0.5f),
                new Vector2(-3.0f, -0.5f),
            }
        );
    }

    /// <summary>
    /// 丸は正多角形
    /// </summary>
    private static ShapeGeometry VectorCircleControlPoint()
    {
        // Thirty-two points on a circle of radius 0.5: vertex holds them in angle order, closed by
        // repeating its first point at [32], and inner holds them in another order.
        var vertex = new Vector2[33];
        var inner = new Vector2[32];
        var vr = new Vector2((float) Math.Cos(Pi/16), (float) Math.Sin(Pi/16));
        var vHe = new Vector2(HalfWidth, 0.0f);

        vertex[0] = -vHe;
        vertex[16] = vHe;
        inner[0] = -vHe;
        inner[31] = vHe;

        // Each pass turns vHe by Pi/16 (11.25 degrees) with a complex multiply, so vertex runs 180
        // to 348.75 degrees, then 0 to 168.75. Inner goes 180, 168.75, 191.25, 157.5, 202.5 and so
        // on, alternating between points mirrored across the x axis until it reaches (0.5,0) at
        // [31].
        for (var i = 1; i < 16; i++)
        {
            vHe = new Vector2(
                vHe.X*vr.X - vHe.Y*vr.Y,
                vHe.Y*vr.X + vHe.X*vr.Y
            );
            vertex[i] = -vHe;
            vertex[16 + i] = vHe;

            inner[2*i] = -vHe;
            inner[31 - 2*i] = vHe;
        }

        vertex[32] = vertex[0];
        return new ShapeGeometry(vertex, inner);
    }

    private static ShapeGeometry VectorSquareControlPoint()
    {
        // Primary walks (-0.5,-0.5), (0.5,-0.5), (0.5,0.5), (-0.5,0.5) and back; Secondary swaps
        // the top two, which gives a zigzag order.
        var p1 = new Vector2(+0.5f, +0.5f);
        var p2 = new Vector2(-0.5f, +0.5f);
        return new ShapeGeometry(
            new[]
            {
                -p1, -p2, p1, p2, -p1
            },
            new[]
            {
                -p1, -p2, p2, p1
            }
        );
    }

    private static ShapeGeometry VectorWithArrowControlPoint()
    {
        // A segment from x 0 to -3, shifted up by HalfWidth; the independent-point version below
        // shifts it down.
        var p0 = new Vector2(0.0f, HalfWidth);
        var p1 = new Vector2(-3.0f, HalfWidth);
        return new ShapeGeometry(
            new[]
            {
                p0, p1,
            }
        );
    }

    private static ShapeGeometry VectorWithArrowIndependentPoint()
    {
        var p0 = new Vector2(0.0f, -HalfWidth);
        var p1 = new Vector2(-3.0f, -HalfWidth);
        return new ShapeGeometry(
            new[]
            {
                p0, p1,
            }
        );
    }

    private static ShapeGeometry VectorArrowOrthogonalControlPoint()
    {
        // The segment runs from -p1 to p1 through the origin, each end one unit out at 45 degrees,
        // so its length is 2.
        var p1 = new Vector2(HalfSqrt2, HalfSqrt2);
        return new ShapeGeometry(
            new[]
            {
                -p1, p1,
            }
        );
    }

    private static ShapeGeometry VectorTriangleControlPoint()
    {
        // Points 0 to 7 lie on an arc of radius HalfSqrt2 centred at -p0, and points 8 to 15 on
        // the mirrored arc centred at p0. For example, outer[0] is (-0.707,-0.707) and outer[15]
        // is (0.707,0.707), and each pass turns vHe 11.25 degrees from straight up.
        var p0 = new Vector2(HalfSqrt2, 0.0f);
        var p1 = new Vector2(0.0f, HalfSqrt2);
        var outer = new Vector2[17];
        var vr = new Vector2((float) Math.Cos(Pi/16), (float) Math.Sin(Pi/16));
        var vHe = new Vector2(0.0f, HalfSqrt2);

        outer[0] = -p0 - vHe;
        outer[15] = p0 + vHe;

        for (var i = 1; i < 8; i++)
        {
            vHe = new Vector2(
                vHe.X*vr.X - vHe.Y*vr.Y,
                vHe.Y*vr.X + vHe.X*vr.Y
            );
            outer[i] = -p0 - vHe;
            outer[15 - i] = p0 + vHe;
        }

        outer[16] = p0 + p1;
        return new ShapeGeometry(outer);
    }

    /// <summary>
    /// Every accessor calls EnsureEntries before reading this, directly or through GetEntry.
    /// </summary>
    private static ShapeEntry[] entries;

    private static void EnsureEntries()
    {
        LazyInitializer.EnsureInitialized(
            ref entries,
            CreateEntries
        );
    }

    private static ShapeEntry[] CreateEntries()
    {
        // The array position is the integer GetEntry takes from a TerminalType, so the order here
        // sets which shape each type gets. Slot 0 is null. Slots 9 to 11 reuse three factories
        // with AllowsRepeat, and 12 to 16 reuse five with IsMirrored, each slot building its own
        // arrays.
        return new[]
        {
            null,
            new ShapeEntry(VectorControlPoint, false, false),
            new ShapeEntry(VectorIndependentPoint, false, false),
            new ShapeEntry(VectorIndependentPointAndControlPoint, false, false),
            new ShapeEntry(VectorBiDirectionalControlPoint, false, false),
            new ShapeEntry(VectorBiDirectionalIndependentPoint, false, false),
            new ShapeEntry(VectorBiDirectionalIndependentPointAndControlPoint, false, false),
            new ShapeEntry(VectorCircleControlPoint, false, false),
            new ShapeEntry(VectorSquareControlPoint, false, false),
            new ShapeEntry(VectorBiDirectionalIndependentPointAndControlPoint, true, false),
            new ShapeEntry(VectorCircleControlPoint, true, false),
            new ShapeEntry(VectorSquareControlPoint, true, false),
            new ShapeEntry(VectorBiDirectionalControlPoint, false, true),
            new ShapeEntry(VectorBiDirectionalIndependentPoint, false, true),
            new ShapeEntry(VectorBiDirectionalIndependentPointAndControlPoint, false, true),
            new ShapeEntry(VectorCircleControlPoint, false, true),
            new ShapeEntry(VectorSquareControlPoint, false, true),
            new ShapeEntry(VectorWithArrowControlPoint, false, false),
            new ShapeEntry(VectorWithArrowIndependentPoint, false, false),
            new ShapeEntry(VectorArrowOrthogonalControlPoint, false, false),
            new ShapeEntry(VectorTriangleControlPoint, false, false),
        };
    }

    #endregion

    internal static int Count
    {
        get
        {
            // This counts slot 0 too, so it returns 21 although only 20 slots hold shapes.
            EnsureEntries();

            return entries.Length;
        }
    }

    internal static ShapeEntry GetEntry(TerminalType type)
    {
        EnsureEntries();

        int index = (int) type;
        // Only indices past the end are caught here; index 0 reaches the null slot, so both give
        // null.
        if(index >= entries.Length) return null;

        return entries[index];
    }

    internal static bool HasEntry(TerminalType type)
    {
        return null != GetEntry(type);
    }

    internal static bool AllowsRepeatAt(TerminalType type)
    {
        var v = GetEntry(type);
        if(null == v) return false;

        return v.AllowsRepeat;
    }

    internal static bool IsMirroredAt(TerminalType type)
    {
        var v = GetEntry(type);
        if(null == v)
        {
            return false;
        }

        return v.IsMirrored;
    }

    internal static ShapeGeometry[] GetGeometries()
    {
        EnsureEntries();

        // The result lines up with the slot indices, with null at 0, and reading every Geometry
        // forces all shapes to be built.
        return entries.Select(_ => _ == null ? null : _.Geometry).ToArray();
    }
}
