/*
 * Turns 2D shapes into Direct3D vertex arrays for derived drawers. There are two kinds of output.
 * Fill-style arrays are plain Direct3D points, reordered by ConvertPoints. Stroke arrays are
 * StrokeVertex values that also carry a running outline length. Closed shapes repeat their first
 * vertex at the end. Lengths are filled in only when the pen returns a non-null cached stroke
 * style for FragmentContext. Otherwise every Length stays 0. Depending on the shape, lengths are
 * either measured between vertices or computed from the shape's size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;
using D3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using GeometryConverter = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter;

#region Classes: Direct3DPathBuilder : GeometryDrawerBase2
internal abstract class Direct3DPathBuilder : GeometryDrawerBase2
{
    protected struct StrokeVertex
    {
        public D3DVector2 Position;
        /// <summary>
        /// Distance along the outline from the first vertex to this one; it is 0 unless a builder
        /// sets it.
        /// </summary>
        public Single Length;

        static public StrokeVertex From( Vector2 point )
        {
            return new StrokeVertex { Position = GeometryConverter.ToDirect3D( point ) };
        }

        static public StrokeVertex FromWithLength( Vector2 point, Single length )
        {
            return new StrokeVertex { Position = GeometryConverter.ToDirect3D( point ), Length = length };
        }
    };

    #region Constructors
    protected Direct3DPathBuilder( GeometryDrawers source )
        : base( source )
    {
    }
    #endregion

    #region Methods
    /// <summary>
    /// Stores the running length along the outline in each vertex
    /// </summary>
    private static void NormilizeLength( StrokeVertex[] vertexes )
    {
        float length = 0;
        // Expects at least one vertex. vertexes[0] keeps its existing Length, normally 0. For
        // example, positions (0,0),(3,4),(3,10) end with lengths 0, 5 and 11.
        D3DVector2 previous = vertexes[0].Position;
        for ( int i = 1; i < vertexes.Length; ++i )
        {
            D3DVector2 current = vertexes[i].Position;
            length += (float)( current - previous ).Length;
            previous = current;
            vertexes[i].Length = length;
        }
    }

    protected StrokeVertex[] BuildVertices( ElementPenDirect3D112D pen, Vector2[] polygones, bool addAnotherPoint )
    {
        // One extra slot when addAnotherPoint is set, so the outline closes back on its first
        // point.
        StrokeVertex[] vertexes = new StrokeVertex[polygones.Length + ( addAnotherPoint ? 1 : 0 )];
        int index = 0;

        for ( int i = 0; i < polygones.Length; ++i )
            vertexes[index++] = StrokeVertex.From( polygones[i] );

        if ( addAnotherPoint )
            vertexes[index] = vertexes[0];

        if ( pen.GetCachedStrokeStyle( FragmentContext ) != null )
            NormilizeLength( vertexes );

        return vertexes;
    }

    protected static D3DVector2[] ConvertPoints( Vector2[] points )
    {
        int length = points.Length;
        D3DVector2[] result = new D3DVector2[length];
        // i walks forward from the front and j walks back from the end, and their results
        // alternate. For 5 points the output order is 0,4,1,3,2.
        int i = 0;
        int j = length - 1;
        int q = 0;
        while ( q < length )
        {
            result[q++] = GeometryConverter.ToDirect3D( points[i++] );
            // Stops an odd-length input from writing past the array after taking its middle point.
            if ( q >= length )
                break;
            result[q++] = GeometryConverter.ToDirect3D( points[j--] );
        }
        return result;
    }
    #endregion

    #region Functions
    protected static Vector2[] GetRotatedRectPoints( Rect2D rect, double angle )
    {
        // A zero angle skips building the rotated rectangle and returns the rectangle's own
        // corners.
        if ( angle != 0d )
        {
            RotatedRect2D rr2 = new RotatedRect2D( rect, angle );
            return rr2.Points;
        }
        return rect.Points;
    }

    protected static D3DVector2[] ConvertQuad( Vector2[] points )
    {
        // Keeps corners 0 and 1 but swaps 2 and 3, giving the order 0,1,3,2.
        return new D3DVector2[]
                   {
                       GeometryConverter.ToDirect3D( points[0] ),
                       GeometryConverter.ToDirect3D( points[1] ),
                       GeometryConverter.ToDirect3D( points[3] ),
                       GeometryConverter.ToDirect3D( points[2] )
                   };
    }

    protected StrokeVertex[] BuildRectVertices( ElementPenDirect3D112D pen, Rect2D rect, Vector2[] points )
    {
        // Fills exactly indexes 0..4, so it expects four corners; index 4 repeats corner 0 to
        // close the loop.
        StrokeVertex[] vertexes = new StrokeVertex[points.Length + 1];
        vertexes[0] = StrokeVertex.From( points[0] );
        vertexes[1] = StrokeVertex.From( points[1] );
        vertexes[2] = StrokeVertex.From( points[2] );
        vertexes[3] = StrokeVertex.From( points[3] );
        vertexes[4] = vertexes[0];

        if ( pen.GetCachedStrokeStyle( FragmentContext ) != null )
        {
            // Lengths come from the rectangle's size rather than from the corners. This assumes
            // the corners run along a width edge, then a height edge, and so on. A 10×4 rectangle
            // gives 0, 10, 14, 24 and 28.
            float width = (Single)System.Math.Abs( rect.Size.X );
            float height = (Single)System.Math.Abs( rect.Size.Y );
            float position = 0;
            position += width;
            vertexes[1].Length = position;
            position += height;
            vertexes[2].Length = position;
            position += width;
            vertexes[3].Length = position;
            position += height;
            vertexes[4].Length = position;
        }

        return vertexes;
    }

    #region Point convertors
    protected D3DVector2[] ConvertPolyline( Vector2[] points )
    {
        return ConvertPoints( points );
    }

    protected D3DVector2[] ConvertPolygon( Vector2[] points )
    {
        return ConvertPoints( points );
    }

    protected D3DVector2[] GetArcPoints( Arc2D shape )
    {
        Vector2[] points = GetVertices( shape );
        return ConvertPoints( points );
    }

    protected D3DVector2[] GetEllipticalArcPoints( EllipticalArc2D shape )
    {
        Vector2[] points = GetVertices( shape );
        return ConvertPoints( points );
    }

    protected StrokeVertex[] BuildCircleVertices( ElementPenDirect3D112D pen, Circle2D shape, Vector2[] points )
    {
        // Appending points[0] closes the circle, so the result has points.Length + 1 vertices.
        IEnumerable<Vector2> temp = EnumerableUtility.Append<Vector2>( points, points[0] );
        StrokeVertex[] result = temp.Select( point => StrokeVertex.From( point ) ).ToArray();

        if ( pen.GetCachedStrokeStyle( FragmentContext ) == null )
            return result;

        // One step is the circumference divided by the number of points, which assumes the points
        // are evenly spaced. With radius 1 and 8 points the step is about 0.785, and the closing
        // vertex (index 8) gets about 6.283.
        float position = (float)( shape.Radius * AngleType.Pi * 2d / points.Length );
        for ( int index = 0; index < result.Length; ++index )
            result[index].Length = position * index;

        return result;
    }

    protected StrokeVertex[] BuildEllipseVertices( ElementPenDirect3D112D pen, Ellipse2D shape, Vector2[] points )
    {
        IEnumerable<Vector2> temp = EnumerableUtility.Append<Vector2>( points, points[0] );
        StrokeVertex[] result = temp.Select( point => StrokeVertex.From( point ) ).ToArray();

        // Unlike the circle, spacing here is measured segment by segment rather than taken as
        // equal steps.
        if ( pen.GetCachedStrokeStyle( FragmentContext ) != null )
            NormilizeLength( result );

        return result;
    }

    protected StrokeVertex[] BuildArcVertices( ElementPenDirect3D112D pen, Arc2D shape )
    {
        Vector2[] points = GetVertices( shape );
        // No closing vertex is added, because an arc is open.
        StrokeVertex[] result = points.Select( point => StrokeVertex.From( point ) ).ToArray();

        if ( pen.GetCachedStrokeStyle( FragmentContext ) == null )
            return result;

        // The step is radius times Trim.Size split across points.Length − 1 gaps, so the last
        // vertex gets radius × Trim.Size. With radius 2, Trim.Size 1.5 and 4 points, the lengths
        // are 0, 1, 2 and 3.
        float position = (float)( shape.Radius * shape.Trim.Size / ( points.Length - 1 ) );
        for ( int index = 0; index < result.Length; ++index )
            result[index].Length = position * index;

        return result;
    }

    protected StrokeVertex[] BuildEllipticalArcVertices( ElementPenDirect3D112D pen, EllipticalArc2D shape )
    {
        Vector2[] points = GetVertices( shape );
        StrokeVertex[] result = points.Select( point => StrokeVertex.From( point ) ).ToArray();

        if ( pen.GetCachedStrokeStyle( FragmentContext ) != null )
            NormilizeLength( result );

        return result;
    }

    protected D3DVector2[] GetBezierPoints( Bezier2D shape )
    {
        Vector2[] points = GetVertices( shape );
        return ConvertPoints( points );
    }

    protected StrokeVertex[] BuildBezierVertices( ElementPenDirect3D112D pen, Bezier2D shape )
    {
        Vector2[] points = GetVertices( shape );
        StrokeVertex[] vertexes = points.Select( point => StrokeVertex.From( point ) ).ToArray();

        if ( pen.GetCachedStrokeStyle( FragmentContext ) != null )
            NormilizeLength( vertexes );

        return vertexes;
    }

    protected static bool IsConvex( Vector2[] vertexes )
    {
        int count = vertexes.Length;
        // Three or fewer points are reported as convex. More than four are always reported as not
        // convex, so only quads are actually tested.
        if ( count <= 3 )
            return true;
        if ( count > 4 )
            return false;

        bool? positive = null;
        for ( int i = 0; i < count; ++i )
        {
            int previousId = i - 1;
            if ( previousId < 0 )
                previousId = count - 1;
            int nextId = i + 1;
            if ( nextId >= count )
                nextId = 0;

            Vector2 current = vertexes[i];
            // The Z of the cross product of the two edge vectors at each corner gives that
            // corner's turn direction. The shape is convex when all non-zero turns share one sign;
            // zero (collinear) corners are ignored.
            double f = Vector2.CrossProduct( vertexes[previousId] - current, vertexes[nextId] - current ).Z;

            if ( f < 0 )
            {
                if ( positive == true )
                    return false;
                positive = false;
            }
            else if ( f > 0 )
            {
                if ( positive == false )
                    return false;
                positive = true;
            }
        }

        return true;
    }
    #endregion

    protected static Rect2D GetBounds( Vector2[] points )
    {
        // Grows the rectangle point by point from Rect2D.Empty, so an empty input returns
        // Rect2D.Empty.
        return points.Aggregate( Rect2D.Empty, ( bounds, point ) => Rect2D.Unite( bounds, point ) );
    }
    #endregion
}
#endregion
