/*
 * Holds up to nine optional axis-aligned rectangles expressed in a frame rotated by Angle, with
 * null marking an empty slot. The static builders never change an existing group: each clones
 * Rects and returns a new group. PlaceInGrid files a rectangle into the slot chosen from two 3x3
 * cell indices. AddRotatedRect clips every slot to a rectangle, and Union merges two groups slot
 * by slot. The properties read only the filled slots, turning them back into rotated rectangles, a
 * total area or an outer bound.
 */
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

/// <summary>
/// 2D rectangle constraint that permits multiple rectangles to be included.
/// </summary>
/// <exclude/>
internal sealed class RotatedRectGroup {
    /// <summary>
    /// Initializes a new instance of the <see cref="RotatedRectGroup" /> class.
    /// </summary>
    /// <param name="angle">Angle of conversion coordinates.</param>
    /// <param name="rects">Rectangle which can be allowd.</param>
    public RotatedRectGroup(double angle, Rect2D?[] rects) {
        this.Angle = angle;
        this.Rects = rects;
    }

    /// <summary>
    /// Gets a angle of conversion coordinates.
    /// </summary>
    public double Angle { get; }

    /// <summary>
    /// Gets a rectangles.
    /// </summary>
    public Rect2D?[] Rects { get; }

    /// <summary>
    /// Null slots are skipped, so positions in this sequence need not match slot indices.
    /// </summary>
    private IEnumerable<Rect2D> AllowedRects {
        get {
            return
                from rect in this.Rects
                where rect.HasValue
                select rect.Value;
        }
    }

    /// <summary>
    /// Gets rectangles which can be allowed.
    /// </summary>
    public IEnumerable<RotatedRect2D> RotatedRects {
        get {
            // With a zero angle no rotation matrix is needed, and each rectangle is wrapped
            // unrotated.
            if (this.Angle == 0) {
                foreach (var rect in this.AllowedRects) {
                    yield return new RotatedRect2D(rect);
                }
                yield break;
            }

            var matrix = Matrix2D.Rotation(this.Angle);
            foreach (var rect in this.AllowedRects) {
                var rotated_rect = new RotatedRect2D(rect, this.Angle);
                rotated_rect.Origin.TransformPoint(matrix);
                yield return rotated_rect;
            }
        }
    }

    /// <summary>
    /// Gets the maximum allowed rectangle.
    /// </summary>
    public Rect2D Bounds {
        get {
            // Aggregate has no seed, so this throws InvalidOperationException when no slot holds a
            // rectangle.
            var united = (from rect in this.AllowedRects select rect)
                .Aggregate((result, rect) => Rect2D.Unite(result, rect));

            var transformed_bounds = new RotatedRect2D(united, this.Angle);
            transformed_bounds.Origin.Rotate(this.Angle);
            return transformed_bounds.Bounds;
        }
    }

    /// <summary>
    /// Gets areas of allowed rectangles.
    /// </summary>
    public double TotalArea {
        get {
            // Overlapping slots are counted twice. For example, slots of 2x3 and 1x1 sum to 7.
            return this.AllowedRects.Sum(rect => rect.Size.X * rect.Size.Y);
        }
    }

    private static Rect2D GetTransformedBounds(RotatedRect2D rect, double original_angle) {
        // When the rectangle already shares the group's angle, its own unrotated rectangle is
        // used. Otherwise the bounding box after rotating by the negative group angle is taken,
        // which can be larger than the rectangle.
        if (original_angle == rect.Angle) {
            var transformed_rect = rect.GetRect();
            transformed_rect.Origin.Rotate(-rect.Angle);
            return transformed_rect;
        }

        var matrix = Matrix2D.Rotation(-original_angle);
        var transformed_bounds = rect.GetTransformedBounds(matrix);
        return transformed_bounds;
    }

    public static RotatedRectGroup AddRotatedRect(RotatedRectGroup mr, RotatedRect2D rect) {
        if (mr == null) {
            return null;
        }

        // A null group yields null above, so clipping never creates a group from nothing.
        var transformed_bounds = GetTransformedBounds(rect, mr.Angle);
        var result = (Rect2D?[])mr.Rects.Clone();
        for (var i = 0; i < result.Length; ++i) {
            var result_rect = result[i];
            if (!result_rect.HasValue) { continue; }

            var added = Rect2D.Intersect(result_rect.Value, transformed_bounds);
            // A slot becomes null when the intersection is empty or tiny in either dimension by
            // RealType.IsTiny, so no sliver slots remain.
            result[i] = (added.IsEmpty || RealType.IsTiny(added.Size.X) || RealType.IsTiny(added.Size.Y)) ? null : (Rect2D?)added;
        }

        // Null is returned once clipping has emptied every slot.
        if (result.All(rect_ => !rect_.HasValue)) {
            return null;
        }

        return new RotatedRectGroup(mr.Angle, result);
    }

    public static RotatedRectGroup PlaceInGrid(RotatedRectGroup mr, RotatedRect2D rect, int before, int after) {
        int before_x = before % 3, before_y = before / 3;
        int after_x = after % 3, after_y = after / 3;
        // Per axis, 0 means the after cell lies below the before cell, 1 the same and 2 above.
        // Before 4 (x1,y1) and after 2 (x2,y0) give index_x 2, index_y 0 and slot 2.
        int index_x = after_x < before_x ? 0 : (after_x == before_x ? 1 : 2);
        int index_y = after_y < before_y ? 0 : (after_y == before_y ? 1 : 2);
        var add_index = index_x + 3 * index_y;

        if (mr == null) {
            // A first placement adopts the rectangle's own angle, so the rectangle is stored
            // without rotation loss.
            var angle = rect.Angle;
            var rects = new Rect2D?[9];
            rects[add_index] = GetTransformedBounds(rect, angle);
            return new RotatedRectGroup(angle, rects);
        }

        var orig_angle = mr.Angle;
        var result = (Rect2D?[])mr.Rects.Clone();
        var transformed_bounds = GetTransformedBounds(rect, orig_angle);
        if (!result[add_index].HasValue) {
            result[add_index] = transformed_bounds;
        } else {
            // An occupied slot grows to the union of its old rectangle and the new one.
            result[add_index] = Rect2D.Unite(result[add_index].Value, transformed_bounds);
        }

        return new RotatedRectGroup(orig_angle, result);
    }

    public static RotatedRectGroup Union(RotatedRectGroup target, RotatedRectGroup additional) {
        if (target == null) {
            return additional;
        }

        if (additional == null) {
            return target;
        }

        // Merging a group with itself would change nothing, so it is returned as is.
        if (ReferenceEquals(target, additional)) {
            return target;
        }

        var target_rects = (Rect2D?[])target.Rects.Clone();
        var additional_rects = additional.Rects;
        for (var i = 0; i < target_rects.Length; ++i) {
            var target_rect = target_rects[i];
            // Slots are paired by index, so an additional array shorter than the target throws
            // IndexOutOfRangeException.
            var additional_rect = additional_rects[i];
            if (!target_rect.HasValue) {
                target_rects[i] = additional_rect;
                continue;
            }

            if (!additional_rect.HasValue) {
                continue;
            }

            target_rects[i] = Rect2D.Unite(target_rect.Value, additional_rect.Value);
        }

        // The result keeps the target's angle, and the additional group's rectangles are merged as
        // given.
        return new RotatedRectGroup(target.Angle, target_rects);
    }
}
