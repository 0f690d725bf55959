/*
 * Combines two optional parts, a RectSet of rectangles and a RectGrid of rotated rectangles, into
 * one shape that static factories and combinators create and derive. Factories return null for
 * null or empty input rather than an empty shape; only Empty() builds a shape with neither part.
 * GetBounds merges both parts' bounds and remembers the result for the last angle. Rotate,
 * TransformRange and Union pass each part through the matching RectSet or RectGrid operation.
 */
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

internal sealed class CompositeShape
{
    public const int DefaultCapacity = 100;

    private readonly RectSet rectSet;
    private readonly RectGrid grid;
    /// <summary>
    /// Only these two fields change after construction; they hold the bounds for cachedAngle and
    /// are null until the first GetBounds call.
    /// </summary>
    private Rect2D? cachedBounds;
    private double cachedAngle;

    private CompositeShape(RectSet rectSet, RectGrid grid)
    {
        this.rectSet = rectSet;
        this.grid = grid;
    }

    public static CompositeShape Empty() { return new CompositeShape(null, null); }
    public static CompositeShape FromRect(Rect2D rect) { return new CompositeShape(new RectSet(new[] { rect }), null); }
    /// <summary>
    /// Each Rect3D is cast to Rect2D; a null or empty sequence yields null, so callers must check
    /// the result.
    /// </summary>
    public static CompositeShape FromRects3D(IEnumerable<Rect3D> rects3D)
    {
        if (rects3D == null)
            return null;
        var rects = rects3D.Select(rect => (Rect2D)rect).ToArray();
        if (rects.Length == 0)
            return null;
        var sllObj = new RectSet(rects);
        return new CompositeShape(sllObj, null);
    }
    public static CompositeShape FromBounds(RectGrid bounds) { return bounds == null ? null : new CompositeShape(null, bounds); }
    public static CompositeShape FromRects3DWithBounds(IEnumerable<Rect3D> rects3D, RectGrid bounds)
    {
        if (rects3D == null || bounds == null)
            return null;
        var rects = rects3D.Select(rect => (Rect2D)rect).ToArray();
        if (rects.Length == 0)
            return null;
        var sllObj = new RectSet(rects);
        return new CompositeShape(sllObj, bounds);
    }

    public RectSet RectangleSet { get { return rectSet; } }
    public RectGrid Grid { get { return grid; } }

    public IEnumerable<RotatedRect2D> RotatedRects
    {
        get
        {
            if (RectangleSet != null)
                foreach (var rect in RectangleSet.Rects)
                {
                    Rect2D rect2d = rect;
                    yield return new RotatedRect2D(rect2d);
                }
            if (Grid != null)
                foreach (var rotatedRect in Grid.RotatedRects)
                    yield return rotatedRect;
        }
    }

    /// <summary>
    /// For example, GetBounds(30) computes and stores the bounds, and a second GetBounds(30)
    /// returns them; GetBounds(45) recomputes and overwrites them, so alternating angles recompute
    /// every time.
    /// </summary>
    public Rect2D GetBounds(double angle)
    {
        if (cachedBounds.HasValue && cachedAngle == angle)
            return cachedBounds.Value;
        if (RectangleSet == null && Grid == null)
            cachedBounds = Rect2D.Empty;
        else
        {
            // Starts empty and widens for each present part: the rect set is measured at the given
            // angle, the grid by its own Bounds, which do not take the angle.
            var rect2d = Rect2D.Empty;
            var circleObj = RectangleSet;
            if (circleObj != null)
                rect2d.Unite(circleObj.GetRotatedBounds(angle));
            var istackObj = Grid;
            if (istackObj != null)
                rect2d.Unite(istackObj.Bounds);
            cachedBounds = rect2d;
        }
        cachedAngle = angle;
        return cachedBounds.Value;
    }

    /// <summary>
    /// Counts only the grid, so rectangles in the rect set add nothing and a shape without a grid
    /// reports 0.
    /// </summary>
    public double TotalArea
    {
        get
        {
            var circleObj = Grid;
            return circleObj == null ? 0.0 : circleObj.TotalArea;
        }
    }

    /// <summary>
    /// Clips the rect set to rotatedRect and inserts rotatedRect into the grid; gives null when
    /// both resulting parts are null.
    /// </summary>
    public static CompositeShape Rotate(CompositeShape shape, RotatedRect2D rotatedRect)
    {
        if (shape == null)
            return null;
        var sllObj = shape.RectangleSet;
        var istackObj = shape.Grid;
        sllObj = RectSet.ClipTo(sllObj, rotatedRect);
        istackObj = RectGrid.Insert(istackObj, rotatedRect);
        return sllObj == null && istackObj == null ? null : new CompositeShape(sllObj, istackObj);
    }

    /// <summary>
    /// Keeps the rect set and places rotatedRect in the grid at column and row; unlike Rotate, it
    /// always returns a new shape.
    /// </summary>
    public static CompositeShape TransformRange(CompositeShape shape, RotatedRect2D rotatedRect, int column, int row)
    {
        if (shape == null)
            return null;
        var sllObj = shape.RectangleSet;
        var istackObj = shape.Grid;
        istackObj = RectGrid.PlaceAt(istackObj, rotatedRect, column, row);
        return new CompositeShape(sllObj, istackObj);
    }

    /// <summary>
    /// A null side returns the other, and one instance passed twice returns itself. Grids whose
    /// Angle values differ under exact comparison cannot merge and give null; otherwise each part
    /// is merged with its counterpart.
    /// </summary>
    public static CompositeShape Union(CompositeShape first, CompositeShape second)
    {
        if (first == null)
            return second;
        if (second == null)
            return first;
        if (ReferenceEquals(first, second))
            return first;
        var sllObj = first.RectangleSet;
        var istackObj = first.Grid;
        var rectArray = second.RectangleSet;
        var circleObj = second.Grid;
        if (istackObj != null && circleObj != null && istackObj.Angle != circleObj.Angle)
            return null;
        sllObj = RectSet.Union(sllObj, rectArray);
        istackObj = RectGrid.Union(istackObj, circleObj);
        return new CompositeShape(sllObj, istackObj);
    }
}
