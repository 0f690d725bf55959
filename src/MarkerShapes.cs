/*
 * Holds a fixed table of marker outlines, each a list of line segments in a unit-sized space
 * centred on the origin. The table and each outline are built lazily on first use through
 * LazyInitializer, so every public member calls EnsureTriangleInitializer before touching
 * _rgShapes. A MarkerType is cast to int to index the table. Each mesh pairs a vertex array with
 * an index array read two entries at a time, each pair one segment; a pair whose start equals the
 * previous end continues the same polyline.
 */
using System;
using System.Linq;
using System.Threading;

using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using MarkerType = CyteNo.TrendX.VisualModel.Base2D.MarkerType;

/// <summary>
/// Formes prédéfinies des marqueurs, décrites par des segments de ligne.
/// </summary>
internal static class MarkerShapes
{
    private const float Sqrt2 = 1.4142135f;

    private const float Sqrt3 = 1.7320508f;

    private const float Pi = 3.1415927f;

    private const float Half = 0.5f;

    private const float HalfSqrt2 = 0.70710677f;

    private const float HalfSqrt3 = 0.8660254f;

    /// <summary>
    /// Null until EnsureTriangleInitializer runs; afterwards it holds the seven entries from
    /// TriangleInitializer.
    /// </summary>
    private static LazyMarkerShape[] _rgShapes;

    /// <summary>
    /// Table length, used by callers to size per-type caches so that every valid index fits.
    /// </summary>
    internal static int ShapeCount
    {
        get
        {
            EnsureTriangleInitializer();
            return _rgShapes.Length;
        }
    }

    internal static LazyMarkerShape GetShape(MarkerType markerType)
    {
        EnsureTriangleInitializer();
        int index = (int)markerType;
        // An index at or past the table length yields null rather than an exception.
        if (index >= _rgShapes.Length)
        {
            return null;
        }
        return _rgShapes[index];
    }

    /// <summary>
    /// Reading Mesh on each entry forces every outline to be built; the result follows table order.
    /// </summary>
    internal static MarkerMesh[] GetAllMeshes()
    {
        EnsureTriangleInitializer();
        LazyMarkerShape[] source = _rgShapes;
        System.Collections.Generic.IEnumerable<MarkerMesh> values = from p in source
                                                                   select p.Mesh;
        return values.ToArray();
    }

    /// <summary>
    /// Maps 0..63 to 0,1,1,2,2,3,...,31,32, giving the chained pairs (0,1),(1,2),... used by the
    /// circle.
    /// </summary>
    private static ushort MarkerIndexFromTriangleIndex(int idx)
    {
        return (ushort)((idx + 1) / 2);
    }

    static LazyMarkerShape[] TriangleInitializer()
    {
        LazyMarkerShape[] array = new LazyMarkerShape[7];
        // Entries 0 and 6 both use CreateSquare but are separate LazyMarkerShape objects, so each
        // builds and caches its own mesh.
        array[0] = new LazyMarkerShape(CreateSquare);
        array[1] = new LazyMarkerShape(CreatePlus);
        array[2] = new LazyMarkerShape(CreateCross);
        array[3] = new LazyMarkerShape(CreateAsterisk);
        array[4] = new LazyMarkerShape(CreateCircle);
        array[5] = new LazyMarkerShape(CreateTriangle);
        array[6] = new LazyMarkerShape(CreateSquare);
        return array;
    }

    /// <summary>
    /// Two disjoint segments of length 1 through the origin; since index 2 differs from end index
    /// 1, they form two figures.
    /// </summary>
    private static MarkerMesh CreatePlus()
    {
        Vector2 horizontal = new Vector2(0.5f, 0f);
        Vector2 vertical = new Vector2(0f, 0.5f);
        Vector2[] array;
        ushort[] rgIndices;
        array = new Vector2[4];
        array[0] = -horizontal;
        array[1] = horizontal;
        array[2] = -vertical;
        array[3] = vertical;
        rgIndices = new ushort[4]
        {
             0,
             1,
             2,
             3
         };
        return new MarkerMesh(array, rgIndices);
    }

    private static MarkerMesh CreateCross()
    {
        // Each component is 0.5/√2, so each endpoint lies 0.5 from the centre (0.3536² × 2 =
        // 0.25), matching the plus arms.
        Vector2 diagonal = new Vector2(0.35355338f, 0.35355338f);
        Vector2 antiDiagonal = new Vector2(-0.35355338f, 0.35355338f);
        Vector2[] array;
        ushort[] rgIndices;
        array = new Vector2[4];
        array[0] = -diagonal;
        array[1] = diagonal;
        array[2] = -antiDiagonal;
        array[3] = antiDiagonal;
        rgIndices = new ushort[4]
        {
             0,
             1,
             2,
             3
         };
        return new MarkerMesh(array, rgIndices);
    }

    private static MarkerMesh CreateAsterisk()
    {
        // Three segments 60° apart; each endpoint is 0.5 from the centre, since 0.433² + 0.25² =
        // 0.25.
        Vector2 up = new Vector2(0f, 0.5f);
        Vector2 upLeft = new Vector2(-0.4330127f, 0.25f);
        Vector2 upRight = new Vector2(0.4330127f, 0.25f);
        Vector2[] array;
        ushort[] rgIndices;
        array = new Vector2[6];
        array[0] = -up;
        array[1] = up;
        array[2] = -upLeft;
        array[3] = upLeft;
        array[4] = -upRight;
        array[5] = upRight;
        rgIndices = new ushort[6]
        {
             0,
             1,
             2,
             3,
             4,
             5
         };
        return new MarkerMesh(array, rgIndices);
    }

    private static MarkerMesh CreateCircle()
    {
        // Radius 0.5 circle with 32 points; index 0 sits at angle π and index k at π + kπ/16, so
        // consecutive indices run counter-clockwise around it.
        Vector2[] array = new Vector2[32];
        Vector2 step = new Vector2((float)Math.Cos(0.19634954631328583), (float)Math.Sin(0.19634954631328583));
        Vector2 point = new Vector2(0.5f, 0f);
        array[0] = -point;
        array[16] = point;
        for (int k = 1; k < 16; k++)
        {
            // Complex multiplication by (cos, sin) rotates point a further pi/16; rounding error
            // builds up over 15 steps.
            point = new Vector2(point.X * step.X - point.Y * step.Y, point.Y * step.X + point.X * step.Y);
            array[k] = -point;
            array[k + 16] = point;
        }
        ushort[] rgIndices = Enumerable.Range(0, 64).Select(idx => MarkerIndexFromTriangleIndex(idx)).ToArray();
        // The last pair would end at 32, past the array; setting it to index 0 closes the loop
        // with segment (31,0).
        rgIndices[rgIndices.Length - 1] = rgIndices[0];
        return new MarkerMesh(array, rgIndices);
    }

    private static MarkerMesh CreateTriangle()
    {
        // Vertices lie 2/3 from the origin with their centroid at the origin; side length is 2 ×
        // 0.57735 ≈ 1.155.
        Vector2 top = new Vector2(0f, 0.6666667f);
        Vector2 bottomLeft = new Vector2(-0.57735026f, -0.33333334f);
        Vector2 bottomRight = new Vector2(0.57735026f, -0.33333334f);
        Vector2[] array = new Vector2[3]
        {
             top,
             bottomLeft,
             bottomRight
         };
        ushort[] rgIndices = new ushort[6]
        {
             0,
             1,
             1,
             2,
             2,
             0
         };
        return new MarkerMesh(array, rgIndices);
    }

    private static MarkerMesh CreateSquare()
    {
        Vector2 topRight = new Vector2(0.5f, 0.5f);
        Vector2 topLeft = new Vector2(-0.5f, 0.5f);
        Vector2[] array;
        ushort[] rgIndices;
        array = new Vector2[4];
        // Corners run (-0.5,-0.5), (0.5,-0.5), (0.5,0.5), (-0.5,0.5); the index pairs chain them
        // into one closed outline of side 1.
        array[0] = -topRight;
        array[1] = -topLeft;
        array[2] = topRight;
        array[3] = topLeft;
        rgIndices = new ushort[8]
        {
             0,
             1,
             1,
             2,
             2,
             3,
             3,
             0
         };
        return new MarkerMesh(array, rgIndices);
    }

    static void EnsureTriangleInitializer()
    {
        System.Func<LazyMarkerShape[]> func = TriangleInitializer;
        // If threads race, the factory may run more than once, but only one array is stored and
        // returned to all callers.
        System.Threading.LazyInitializer.EnsureInitialized(ref _rgShapes, func);
    }

    /// <summary>
    /// The fields are readonly, but the arrays they reference can still be altered, and meshes are
    /// shared by every caller.
    /// </summary>
    internal sealed class MarkerMesh
    {
        public readonly Vector2[] Vertices;

        public readonly ushort[] Indices;

        internal MarkerMesh(Vector2[] vertices, ushort[] indices)
        {
            Vertices = vertices;
            Indices = indices;
        }
    }

    internal sealed class LazyMarkerShape
    {
        private readonly Func<MarkerMesh> m_Factory;

        private MarkerMesh m_Mesh;

        public LazyMarkerShape(Func<MarkerMesh> factory)
        {
            m_Factory = factory;
        }

        public MarkerMesh Mesh
        {
            get
            {
                // Builds the mesh on first read and returns the same instance afterwards.
                return LazyInitializer.EnsureInitialized(ref m_Mesh, m_Factory);
            }
        }
    }
}
