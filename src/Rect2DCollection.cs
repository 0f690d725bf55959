/*
 * Holds a set of 2D rectangles and offers set-level operations on it. ClipToBounds intersects each
 * rectangle with the bounds of a rotated rectangle and keeps only results that are not degenerate.
 * Union merges two collections through Merge. UnionBounds gives one rectangle covering all of
 * them. Both static operations accept null as input and may return null.
 */
using System.Linq;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry;

/// <summary>
/// Menge von <see cref="Rect2D"/> Objekten.
/// </summary>
internal sealed partial class Rect2DCollection
{
	public const int MaxRects = 100;

    private readonly Rect2D[] _rects;


    public Rect2DCollection(Rect2D[] rects)
    {
        // Rects holds what Merge returns for this array with no second set, which is not
        // necessarily the caller's array.
        _rects = Rect2DCollection.Merge(rects, null);
    }

    public Rect2D[] Rects
    {
        get
        {
            return _rects;
        }
    }

    public Rect2D UnionBounds
    {
        get
        {
            // Aggregate folds Rect2D.Unite over the array starting from its first element, and an
            // empty array makes it throw InvalidOperationException.
            return Rects.Aggregate((result, rect) => Rect2D.Unite(result, rect));
        }
    }

    /// <summary>
    /// Beschneidet die Rechtecke der angegebenen <see cref="Rect2DCollection"/> auf die Begrenzung des angegebenen Rechtecks.
    /// </summary>
    public static Rect2DCollection ClipToBounds(Rect2DCollection rectCollection, RotatedRect2D rect2D)
    {
        if (rectCollection != null)
        {
            var acceptedRects = rectCollection.Rects.Select(rr => Rect2D.Intersect(rr, rect2D.Bounds)).Where(rr => ValidateBounds(rr)).ToArray();

            if (acceptedRects.Length > 0)
            {
                return new Rect2DCollection(acceptedRects);
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Kombiniert zwei <see cref="Rect2DCollection"/> Objekte miteinander.
    /// </summary>
    public static Rect2DCollection Union(Rect2DCollection mm1, Rect2DCollection mm2)
    {
        // Equal arguments or a null mm2 return mm1 unchanged, so Union(null, null) is null. A null
        // mm1 alone returns mm2.
        if (mm1 == mm2 || mm2 == null)
        {
            return mm1;
        }

        if (mm1 == null)
        {
            return mm2;
        }

        var m = Merge(mm1.Rects, mm2.Rects);

        return new Rect2DCollection(m);
    }

    /// <summary>
    /// Drops empty rectangles and slivers whose width or height RealType.IsTiny treats as tiny.
    /// </summary>
    private static bool ValidateBounds(Rect2D rect)
    {
        if (rect.IsEmpty) { return false; }
        if (RealType.IsTiny(rect.Size.X)) { return false; }
        if (RealType.IsTiny(rect.Size.Y)) { return false; }
        return true;
    }
}
