/*
 * Maps a TerminalType to a cached, frozen WPF geometry for line-end markers, and offers
 * rough-bounds and flip helpers. GetGeometry casts the type to a byte, indexes Shapes, and returns
 * the entry's lazily built geometry along with its clip and fill flags. Each TerminalShape runs
 * its factory once under a spin lock, freezes the result, and serves it afterwards without
 * locking. The shapes share one frame: the tip is at the origin, arrow parts reach back to x = -3,
 * and the height is one unit from y = -0.5 to 0.5. GetFlipped and IsFlippable search FlipPairs for
 * mirrored partners.
 */
namespace CyteNo.TrendX.VisualModel.Base2D
{
    using System;
    using System.Windows.Media;
    using System.Windows;
    using System.ComponentModel.Design;
    using System.Threading;
    using System.Windows.Controls;
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.Animation;
    public static class TerminalUtility
    {
        /// <summary>
        /// Factories use half of this, so arrow barbs end at x = -3.
        /// </summary>
        private const double TerminalLength = 6;

        /// <summary>
        /// The entry at position n serves the TerminalType whose numeric value is n; the null at
        /// position 0 makes GetGeometry return null for that value. The second constructor argument
        /// sets Clips and the third sets Fills.
        /// </summary>
        private static readonly TerminalShape[] Shapes =
            {
                null,
                new TerminalShape(CreateUpperLine, false, false),
                new TerminalShape(CreateLowerLine, false, false),
                new TerminalShape(CreateOpenArrow, false, false),
                new TerminalShape(CreateUpperHalfArrow, false, false),
                new TerminalShape(CreateLowerHalfArrow, false, false),
                new TerminalShape(CreateClosedArrow, false, false),
                new TerminalShape(CreateCircle, false, false),
                new TerminalShape(CreateSquare, false, false),
                new TerminalShape(CreateClosedArrow, true, false),
                new TerminalShape(CreateCircle, true, false),
                new TerminalShape(CreateSquare, true, false),
                new TerminalShape(CreateUpperHalfArrow, false, true),
                new TerminalShape(CreateLowerHalfArrow, false, true),
                new TerminalShape(CreateClosedArrow, false, true),
                new TerminalShape(CreateCircle, false, true),
                new TerminalShape(CreateSquare, false, true),
                new TerminalShape(CreateUpperParallel, false, false),
                new TerminalShape(CreateLowerParallel, false, false),
                new TerminalShape(CreateSlash, false, false),
                new TerminalShape(CreateWave, false, false),
            };

        /// <summary>
        /// The vector (0, 3) has length 3, so the scale is 6; a size of 2 gives a 12 by 12 square.
        /// </summary>
        private static readonly double RoughBoundsScale
            = new Vector2(0.0d, 3.0d).Length * 2.0d;

        public static Rect2D GetRoughBounds(
            this TerminalType type,
            Vector2 point,
            double size)
        {
            // A negative size is mirrored so the square never gets a negative extent.
            if (size < 0.0d)
                size = -size;

            var length = size * RoughBoundsScale;
            return Rect2D.FromCenterSize(
                point,
                new Vector2(length, length));
        }

        /// <summary>
        /// Pairs a geometry factory with its clip and fill flags and builds the geometry at most
        /// once.
        /// </summary>
        private sealed class TerminalShape
        {
            public readonly bool Clips;
            public readonly bool Fills;
            private readonly System.Func<System.Windows.Media.Geometry> factory;
            /// <summary>
            /// Volatile so that a lock-free reader who sees true also sees the geometry assigned
            /// before it.
            /// </summary>
            private volatile bool created;
            private System.Windows.Media.Geometry geometry;
            /// <summary>
            /// Left non-readonly because SpinLock is a struct passed by reference; a readonly field
            /// would hand out a copy. The false argument turns off owner tracking.
            /// </summary>
            private System.Threading.SpinLock spinLock = new System.Threading.SpinLock(false);
            public TerminalShape(System.Func<System.Windows.Media.Geometry> factory, bool clips, bool fills)
            {
                this.factory = factory;
                this.Clips = clips;
                this.Fills = fills;
            }

            /// <summary>
            /// Runs while the lock is held and checks the flag again, so a thread that waited for
            /// the lock reuses the geometry the first thread built.
            /// </summary>
            private Geometry Create()
            {
                if (!this.created)
                {
                    this.geometry = this.factory();
                    geometry.Freeze();
                    // Set only after Freeze, so the fast path in Value never returns an unfrozen
                    // geometry.
                    this.created = true;
                }

                return geometry;
            }

            public System.Windows.Media.Geometry Value
            {
                get
                {
                    // Fast path once the geometry exists; no lock is taken.
                    if (this.created)
                        return geometry;
                    // On first use, goes through LockUtility.Lock with this shape's spin lock and
                    // Create.
                    return CyteNo.TrendX.Framework.LockUtility.Lock<System.Windows.Media.Geometry>(
                        ref spinLock,
                        Create);
                }
            }
        }

        private static Geometry CreateUpperLine()
        {
            var path = new Point(0.0d, 0.0d);
            // A single stroke from the tip back to the upper barb at (-3, 0.5).
            var arrow = new Point(-TerminalUtility.TerminalLength / 2.0d, 0.5d);
            return new LineGeometry(path, arrow);
        }

        private static Geometry CreateLowerLine()
        {
            var path = new Point(0.0d, 0.0d);
            var arrow = new Point(-TerminalUtility.TerminalLength / 2.0d, -0.5d);
            return new LineGeometry(path, arrow);
        }

        private static Geometry CreateOpenArrow()
        {
            var path = new Point(0.0d, 0.0d);
            var arrowU = new Point(-TerminalUtility.TerminalLength / 2.0d, 0.5d);
            var arrowB = new Point(-TerminalUtility.TerminalLength / 2.0d, -0.5d);
            // Two strokes from the tip form an open V.
            var geometry = new GeometryGroup();
            geometry.Children.Add(new LineGeometry(path, arrowU));
            geometry.Children.Add(new LineGeometry(path, arrowB));
            return geometry;
        }

        private static Geometry CreateUpperHalfArrow()
        {
            var path = new Point(0.0d, 0.0d);
            var arrowU = new Point(-TerminalUtility.TerminalLength / 2.0d, 0.5d);
            var arrowB = new Point(-TerminalUtility.TerminalLength / 2.0d, 0.0d);
            var geometry = new StreamGeometry();
            using (var builder = geometry.Open())
            {
                // The figure is filled but not closed, so a fill closes the path from (-3, 0) back
                // to the tip, which gives the upper half of a triangle.
                builder.BeginFigure(path, true, false);
                builder.LineTo(arrowU, true, false);
                builder.LineTo(arrowB, true, false);
            }

            return geometry;
        }

        private static Geometry CreateLowerHalfArrow()
        {
            var path = new Point(0.0d, 0.0d);
            var arrowB = new Point(-TerminalUtility.TerminalLength / 2.0d, -0.5d);
            var arrowU = new Point(-TerminalUtility.TerminalLength / 2.0d, 0.0d);
            var geometry = new StreamGeometry();
            using (var builder = geometry.Open())
            {
                // Mirrors the upper half arrow: tip, lower barb (-3, -0.5), then back to the axis
                // at (-3, 0).
                builder.BeginFigure(path, true, false);
                builder.LineTo(arrowB, true, false);
                builder.LineTo(arrowU, true, false);
            }

            return geometry;
        }

        private static Geometry CreateClosedArrow()
        {
            var path = new Point(0.0d, 0.0d);
            var arrowU = new Point(-TerminalUtility.TerminalLength / 2.0d, 0.5d);
            var arrowB = new Point(-TerminalUtility.TerminalLength / 2.0d, -0.5d);
            var geometry = new StreamGeometry();
            using (var builder = geometry.Open())
            {
                // Starts at the lower barb and runs to the tip and then the upper barb; isClosed
                // true adds the final side, which makes a full triangle.
                builder.BeginFigure(arrowB, true, true);
                builder.LineTo(path, true, true);
                builder.LineTo(arrowU, true, false);
            }

            return geometry;
        }

        private static Geometry CreateCircle()
        {
            // A unit-diameter circle centred on the origin matches the arrow height of one.
            var rect = new Rect(-0.5d, -0.5d, 1.0d, 1.0d);
            return new EllipseGeometry(rect);
        }

        private static Geometry CreateSquare()
        {
            var rect = new Rect(-0.5d, -0.5d, 1.0d, 1.0d);
            return new RectangleGeometry(rect);
        }

        private static Geometry CreateUpperParallel()
        {
            // A stroke parallel to the axis along y = 0.5 from x = 0 back to -3.
            var path = new Point(0.0d, 0.5d);
            var parallel = new Point(-TerminalUtility.TerminalLength / 2.0d, 0.5d);
            return new LineGeometry(path, parallel);
        }

        private static Geometry CreateLowerParallel()
        {
            var path = new Point(0.0d, -0.5d);
            var parallel = new Point(-TerminalUtility.TerminalLength / 2.0d, -0.5d);
            return new LineGeometry(path, parallel);
        }

        private static Geometry CreateSlash()
        {
            // If RealType.Sqrt2 is √2, both endpoints lie at distance 1 from the origin, and the
            // slash is a diagonal of length 2.
            var radius = 1.0d / RealType.Sqrt2;
            var u = new Point(-radius, -radius);
            var v = new Point(radius, radius);
            return new LineGeometry(u, v);
        }

        private static Geometry CreateWave()
        {
            var radius = 1.0d / RealType.Sqrt2;
            var c = new Point(0.0d, 0.0d);
            var u = new Point(-radius, -radius);
            var v = new Point(radius, radius);
            var s = new Size(radius, radius);
            var geometry = new StreamGeometry();
            using (var builder = geometry.Open())
            {
                // Not filled, so only the stroke shows; the figure starts at the lower-left point
                // u.
                builder.BeginFigure(u, false, false);
                // The first arc curves clockwise from u to the centre and the second curves
                // counterclockwise from the centre to v, which gives an S-shaped wave along the
                // diagonal.
                builder.ArcTo(c, s, 0.0d, false, SweepDirection.Clockwise, true, false);
                builder.ArcTo(v, s, 0.0d, false, SweepDirection.Counterclockwise, true, false);
            }

            return geometry;
        }

        /// <summary>
        /// Each row holds two mirrored types; both lookups below scan both columns.
        /// </summary>
        private static readonly TerminalType[,] FlipPairs =
            {
                { TerminalType.OpenLeftArrow, TerminalType.OpenRightArrow },
                { TerminalType.FrameLeftArrow, TerminalType.FrameRightArrow },
                { TerminalType.FilledLeftArrow, TerminalType.FilledRightArrow },
                { TerminalType.LeftParallel, TerminalType.RightParallel },
            };

        public static Geometry GetGeometry(
            this TerminalType type,
            out bool clips,
            out bool fills)
        {
            TerminalShape factory;
            // Both flags are reset before any early return, so an unsupported type yields null
            // with both flags false.
            fills = clips = false;

            var index = (byte)type;
            // Types whose index is past the end of the table have no shape and return null.
            if (Shapes.Length <= index)
                return null;

            factory = Shapes[index];
            if (factory == null)
                return null;

            clips = factory.Clips;
            fills = factory.Fills;

            // Reading Value builds and freezes the geometry on first use.
            return factory.Value;
        }

        public static bool IsFlippable(this TerminalType type)
        {
            // Scans the four rows and returns true if either column matches.
            for (byte i = 0; i < FlipPairs.GetLength(0); i++)
            {
                if (FlipPairs[i, 0] == type)
                    return true;

                if (FlipPairs[i, 1] == type)
                    return true;
            }

            return false;
        }

        public static TerminalType GetFlipped(this TerminalType type)
        {
            // Returns the partner in the other column of the matching row.
            for (byte i = 0; i < FlipPairs.GetLength(0); i++)
            {
                if (FlipPairs[i, 0] == type)
                    return FlipPairs[i, 1];

                if (FlipPairs[i, 1] == type)
                    return FlipPairs[i, 0];
            }

            // Types with no partner come back unchanged.
            return type;
        }
    }
}
