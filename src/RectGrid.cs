using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

internal sealed class RectGrid
{
    private readonly double angle;
    private readonly Rect2D?[] boxList;

    public RectGrid( double angle, Rect2D?[] boxList )
    {
        this.angle = angle;
        this.boxList = boxList;
    }

    public double Angle
    {
        get
        {
            return angle;
        }
    }

    /// <summary>
    /// An array of values that store bounding rectangles for all contained content.
    /// This array represents a grid where each position corresponds to a section
    /// of the underlying rendered content.
    /// </summary>
    public Rect2D?[] Cells
    {
        get
        {
            return boxList;
        }
    }

    /// <summary>
    /// An enumerable of all boxes that contain rendered content.
    /// </summary>
    private IEnumerable<Rect2D> BoxEnumerable
    {
        get
        {
            return Cells.Where( rect => rect.HasValue ).Select( rect => rect.Value );
        }
    }

    /// <summary>
    /// Gets an enumerable that yields the rotated versions of each box that contains
    /// rendered content.
    /// </summary>
    public IEnumerable<RotatedRect2D> RotatedRects
    {
        get
        {
            if ( Angle == 0d )
            {
                foreach ( Rect2D sourceRect in BoxEnumerable )
                    yield return new RotatedRect2D( sourceRect );
            }
            else
            {
                var rotation = Matrix2D.Rotation( Angle );
                foreach ( Rect2D rect in BoxEnumerable )
                {
                    var rotatedRect = new RotatedRect2D( rect, Angle );
                    // The stored boxes sit in the unrotated frame, so each origin is rotated
                    // forward by the grid angle before it is yielded.
                    rotatedRect.Origin.TransformPoint( rotation );
                    yield return rotatedRect;
                }
            }
        }
    }

    /// <summary>
    /// Gets a rectangle that bounds all of the contained rendered content. Row and
    /// column associations of individual bounds elements are ignored.
    /// </summary>
    public Rect2D Bounds
    {
        get
        {
            // Aggregate without a seed throws when no cell has a value. Bounds needs at least one
            // filled cell.
            var aggregateRotatedBounds = BoxEnumerable.Aggregate( ( result, rect ) => Rect2D.Unite( result, rect ) );
            var bounds = new RotatedRect2D( aggregateRotatedBounds, Angle );
            bounds.Origin.Rotate( Angle );
            return bounds.Bounds;
        }
    }

    /// <summary>
    /// Gets the combined area of all bounding rectangles that bound rendered content.
    /// </summary>
    public double TotalArea
    {
        get
        {
            // Overlapping boxes are counted twice, so this sum can exceed the area actually
            // covered.
            return BoxEnumerable.Sum( rect => rect.Size.X * rect.Size.Y );
        }
    }

    private static Rect2D Transform( RotatedRect2D rect, double angle )
    {
        Rect2D result;

        if ( rect.Angle == angle )
        {
            result = rect.GetRect();
            // When the angles match, the origin is rotated back into the grid's unrotated frame.
            // With a different angle only the axis-aligned bounds of the rotated shape can be
            // used.
            result.Origin.Rotate( -rect.Angle );
        }
        else
            result = rect.GetTransformedBounds( Matrix2D.Rotation( -rect.Angle ) );

        return result;
    }

    /// <summary>
    /// Creates a new grid whose boxes are intersected with a rectangle.
    /// </summary>
    /// <param name="left">The grid to intersect with a rectangle.</param>
    /// <param name="right">The rectangle to intersect with the grid.</param>
    /// <returns>A new grid that is intersected with a rectangle.</returns>
    public static RectGrid Insert( RectGrid left, RotatedRect2D right )
    {
        if ( left == null )
            return null;

        Rect2D rightRect;
        if ( right.Angle == left.Angle )
        {
            rightRect = right.GetRect();
            rightRect.Origin.Rotate( -right.Angle );
        }
        else
        {
            var matrix = Matrix2D.Rotation( -right.Angle );
            rightRect = right.GetTransformedBounds( matrix );
        }

        // The cells are cloned so the source grid is never changed. Grids can be shared, since
        // Union may return one of its inputs as it is.
        var result = left.Cells.Clone() as Rect2D?[];

        for ( int i = 0; i < result.Length; i++ )
        {
            Rect2D? leftRect = result[i];

            if ( leftRect.HasValue )
            {
                Rect2D intersection = Rect2D.Intersect( leftRect.Value, rightRect );
                // Slivers with a tiny width or height are dropped along with empty intersections,
                // so a cell is either cleared or keeps real area.
                result[i] = ( intersection.IsEmpty || RealType.IsTiny( intersection.Size.X ) || RealType.IsTiny( intersection.Size.Y ) )
                                ? (Rect2D?) null
                                : (Rect2D?) intersection;
            }
        }

        // A grid with no remaining content is returned as null, so null means "nothing visible" in
        // Insert, PlaceAt and Union.
        if ( result.All( rect => !rect.HasValue ) )
            return null;

        return new RectGrid( left.Angle, result );
    }

    public static RectGrid PlaceAt( RectGrid left, RotatedRect2D right, int originCell, int targetCell )
    {
        // Cells are numbered row-major in a 3x3 grid: column is cell % 3, row is cell / 3. For
        // example, cell 5 is column 2, row 1.
        int originColumn = originCell % 3;
        int targetColumn = targetCell % 3;
        int originRow = originCell / 3;
        int targetRow = targetCell / 3;

        // Only the direction of the target from the origin is kept, never the distance. Left, same
        // or right becomes column 0, 1 or 2. For example, origin 4 and target 0 give column 0, row
        // 0, so index 0.
        int column = targetColumn < originColumn ? 0 : ( targetColumn == originColumn ? 1 : 2 );
        int row = targetRow < originRow ? 0 : ( targetRow == originRow ? 1 : 2 );
        int index = column + 3 * row;

        if ( left == null )
        {
            double angle = right.Angle;
            var result = new Rect2D?[9];
            // A new grid takes its angle from the first rectangle placed, so Transform takes its
            // unrotated path.
            result[index] = Transform( right, angle );
            return new RectGrid( angle, result );
        }
        else
        {
            double angle = left.Angle;
            var result = left.Cells.Clone() as Rect2D?[];
            Rect2D rect = Transform( right, angle );
            // A cell that already has a box grows to enclose the new one instead of being
            // replaced.
            if ( result[index].HasValue )
                result[index] = Rect2D.Unite( result[index].Value, rect );
            else
                result[index] = rect;
            return new RectGrid( angle, result );
        }
    }

    public static RectGrid Union( RectGrid left, RectGrid right )
    {
        if ( left == null && right == null )
            return null;
        if ( left == null )
            return right;
        if ( right == null )
        {
            return left;
        }
        if ( object.ReferenceEquals( left, right ) )
        {
            return left;
        }

        var leftBoxes = left.Cells.Clone() as Rect2D?[];
        Rect2D?[] rightBoxes = right.Cells;

        // Both grids are assumed to have the same cell count and angle; the left grid's angle is
        // kept without checking.
        for ( int i = 0; i < leftBoxes.Length; i++ )
        {
            Rect2D? leftBox = leftBoxes[i];
            Rect2D? rightBox = rightBoxes[i];

            if ( leftBox.HasValue )
            {
                if ( rightBox.HasValue )
                    leftBox = Rect2D.Unite( leftBox.Value, rightBox.Value );
            }
            else
                leftBox = rightBox;

            leftBoxes[i] = leftBox;
        }

        return new RectGrid( left.Angle, leftBoxes );
    }
}
