using System.Linq;
using System;
using Geo2D = CyteNo.TrendX.Math.Geometry2D;
using Geo3D = CyteNo.TrendX.Math.Geometry3D;
using Geo = CyteNo.TrendX.Math.Geometry;
using Ws = CyteNo.TrendX.VisualModel;

  sealed partial class RectSet {
    public const int DefaultLimit = 100;
    readonly Geo2D.Rect2D[] rects;
  // **************************************************
  /// <summary>Initializes an instance of this class with multiple Bounds2D objects.</summary>
  // --------------------------------------------------
    public RectSet(Geo2D.Rect2D[] boundss) {
      // Merge is only shown being called here, with a null second argument, so the stored array
      // comes from Merge and not straight from the caller.
      rects = Merge(boundss, null);
      return;
     }
  // **************************************************
  /// <summary>Returns the Bounds2D array stored in this object.</summary>
  // --------------------------------------------------
    public Geo2D.Rect2D[] Rects {
      get {
        return rects;
      }
    }
  // **************************************************
  /// <summary>Returns the union of the stored Bounds2D objects, each transformed by the inverse
  /// rotation and then by the rotation of the specified angle.</summary>
  // --------------------------------------------------
    public Geo2D.Rect2D GetRotatedBounds(Double r) {
      var inverseRotation = Geo.Matrix2D.Rotation(-r);
      var rotation = Geo.Matrix2D.Rotation(r);
      // Each rectangle is turned back by -r and then forward by r, and its axis-aligned bounds are
      // taken after each step, so the result encloses the input.
      var transformed = this.Rects.Select(rect => {
        var result = rect;
        result = result.GetTransformedBounds(inverseRotation);
        result = result.GetTransformedBounds(rotation);
        return result;
      });
      // Aggregate without a seed throws InvalidOperationException when Rects is empty; a set with
      // at least one rectangle is required.
      return transformed.Aggregate(UniteRects);
    }
  // **************************************************
  /// <summary>Clips multiple Bounds2D objects into the bounds of a RotatedRect2D.</summary>
  /// <remarks>
  /// <para>
  /// Each Bounds is intersected with the bounds of the RotatedRect2D. Results that are empty,
  /// a single point, or a line segment are ignored. If none remains after clipping, null is
  /// returned.
  /// </para>
  /// </remarks>
  // --------------------------------------------------
    public static RectSet ClipTo(RectSet Boundss, Geo2D.RotatedRect2D Bounds) {
      if (Boundss == null)
        return null;
      // Clipping uses the axis-aligned bounds of the rotated rectangle, not its rotated outline.
      var clipBounds = Bounds.Bounds;
      var clipped = Boundss.Rects
        .Select(rect => Geo2D.Rect2D.Intersect(rect, clipBounds))
        .Where(IsValidRect)
        .ToArray();
      // An empty result gives null rather than an empty set, so callers can treat null as "nothing
      // to draw".
      if (clipped.Length == 0)
        return null;
      else
        return new RectSet(clipped);
    }
  // **************************************************
  /// <summary>Concatenates specified Bounds2D objects.</summary>
  // --------------------------------------------------
    public static RectSet Union(RectSet first, RectSet second) {
      // A null argument stands for an empty set, so the other argument is returned unchanged.
      if (first == null)
        return second;
      if (second == null)
        return first;
      // When both arguments are the same instance, merging it with itself is skipped.
      if (first == second)
        return first;
      var merged = Merge(first.Rects, second.Rects);
      var result = new RectSet(merged);
      return result;
    }
  // **************************************************
  /// <summary>Unites specified Bounds2D objects.</summary>
  // --------------------------------------------------
    static Geo2D.Rect2D UniteRects(Geo2D.Rect2D result, Geo2D.Rect2D rect) {
      return Geo2D.Rect2D.Unite(result, rect);
    }
  // **************************************************
  /// <summary>Unites specified Bounds2D objects.</summary>
  // --------------------------------------------------
    static Geo2D.Rect2D CombineRects(Geo2D.Rect2D result, Geo2D.Rect2D rect) {
      return Geo2D.Rect2D.Unite(result, rect);
    }
  // **************************************************
  /// <summary>Returns whether the specified Bounds2D is valid.</summary>
  // --------------------------------------------------
    static Boolean IsValidRect(Geo2D.Rect2D rect) {
      if (rect.IsEmpty)
        return false;
      // IsEmpty alone lets zero-width or zero-height results through; these checks also drop
      // slivers that reduce to a point or a line segment.
      if (Geo.RealType.IsTiny(rect.Size.X))
        return false;
      if (Geo.RealType.IsTiny(rect.Size.Y))
        return false;
      return true;
    }
  }
