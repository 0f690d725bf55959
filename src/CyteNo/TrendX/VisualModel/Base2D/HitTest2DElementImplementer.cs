/*
 * Tests whether a 2D element is hit by a point, segment, polyline, rotated-rectangle or polygon
 * query. The element enumerates its transformed primitives, and each one is judged in a callback.
 * Operate builds an EnumerateTransformedPrimitives2DElementOperation whose action is
 * EnumeratePrimitive and whose action data is a HitTestData that wraps the hit-test operation.
 * EnumeratePrimitive reads the query type from that operation's Parameter and picks a family of
 * overloads: HitTestPoint, HitTestLine, HitTestPolyline, the touch and containment tests, and
 * HitTestArea for interiors. Each family has an overload taking the base EnumeratedPrimitive2D
 * that dispatches by runtime type to a per-shape overload, and compound shapes loop over their
 * edges. Segment, polyline and touch queries start unmatched and become matched on the first hit,
 * while containment queries start matched and are cleared by the first primitive that fails.
 */
using System;
using System.Windows;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Framework.Constructions;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Collections.Generic;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Geometry;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public static partial class HitTest2DElementImplementer
    {
        #region Private Static Method

        /// <summary>
        /// Treats a polyline query as a series of segment queries. One LineHitTestParameter is
        /// reused with its Line set to each polyline edge in turn, and the first edge that
        /// HitTestLine reports as crossing the primitive ends the test with true. A query polyline
        /// with no edges yields false without calling HitTestLine.
        /// </summary>
        private static bool HitTestPolyline(PolylineHitTestParameter parameter, EnumeratedPrimitive2D primitive)
        {
            // Point primitives are rejected before the edge loop, so a polyline query never
            // reports a point through this test.
            if (primitive is PointEnumeratedPrimitive2D)
            {
                return false;
            }

            // The accepted types are exactly those that the HitTestLine dispatcher handles past
            // its point case. Any other subtype returns false here before the edge loop runs.
            bool isKnownPrimitive =
                primitive is LineEnumeratedPrimitive2D ||
                primitive is InfiniteLineEnumeratedPrimitive2D ||
                primitive is RectEnumeratedPrimitive2D ||
                primitive is RotatedRectEnumeratedPrimitive2D ||
                primitive is CircleEnumeratedPrimitive2D ||
                primitive is EllipseEnumeratedPrimitive2D ||
                primitive is ArcEnumeratedPrimitive2D ||
                primitive is EllipticalArcEnumeratedPrimitive2D ||
                primitive is BezierEnumeratedPrimitive2D ||
                primitive is PolylineEnumeratedPrimitive2D ||
                primitive is PolyBezierEnumeratedPrimitive2D ||
                primitive is PolyCurveEnumeratedPrimitive2D ||
                primitive is PolygonEnumeratedPrimitive2D ||
                primitive is PolyBezierAreaEnumeratedPrimitive2D ||
                primitive is PolyCurveAreaEnumeratedPrimitive2D;

            if (!isKnownPrimitive)
            {
                return false;
            }

            // A single parameter object is allocated for the whole loop and mutated per edge, so
            // each HitTestLine call sees only the current edge.
            LineHitTestParameter lineParameter = new LineHitTestParameter();
            foreach (Line2D edge in parameter.Polyline.Edges)
            {
                lineParameter.Line = edge;
                // The primitive is passed as its base type, so the HitTestLine dispatcher chooses
                // the per-shape overload for every edge.
                if (HitTestLine(lineParameter, primitive))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true as soon as one query point lies inside the axis-aligned rectangle, checking
        /// the points in array order. An empty array returns false. HitTestArea picks this overload
        /// or one of the sibling overloads below by casting the primitive.
        /// </summary>
        private static bool ContainsAny(Vector2[] points, RectEnumeratedPrimitive2D primitive)
        {
            foreach (Vector2 t in points)
            {
                if (primitive.Rect.Contains(t))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same any-point rule using the rotated rectangle's own Contains test,
        /// stopping at the first point inside.
        /// </summary>
        private static bool ContainsAny(Vector2[] points, RotatedRectEnumeratedPrimitive2D primitive)
        {
            foreach (Vector2 t in points)
            {
                if (primitive.RotatedRect.Contains(t))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same any-point rule against the circle primitive; for example, with points
        /// (0,0) and (5,5), the loop stops at (0,0) if the circle contains it.
        /// </summary>
        private static bool ContainsAny(Vector2[] points, CircleEnumeratedPrimitive2D primitive)
        {
            foreach (Vector2 t in points)
            {
                if (primitive.Circle.Contains(t))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same any-point rule against the ellipse primitive, returning on the first
        /// contained point.
        /// </summary>
        private static bool ContainsAny(Vector2[] points, EllipseEnumeratedPrimitive2D primitive)
        {
            foreach (Vector2 point in points)
            {
                if (primitive.Ellipse.Contains(point))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same any-point rule against the polygon, delegating the inside test to
        /// Polygon.Contains.
        /// </summary>
        private static bool ContainsAny(Vector2[] points, PolygonEnumeratedPrimitive2D primitive)
        {
            foreach (Vector2 t in points)
            {
                if (primitive.Polygon.Contains(t))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same any-point rule against the closed Bézier area; an empty points array
        /// skips the loop and returns false.
        /// </summary>
        private static bool ContainsAny(Vector2[] points, PolyBezierAreaEnumeratedPrimitive2D primitive)
        {
            foreach (var t in points)
                if (primitive.PolyBezierArea.Contains(t))
                    return true;

            return false;
        }

        /// <summary>
        /// Applies the same any-point rule against the closed poly-curve area; an empty points
        /// array skips the loop and returns false.
        /// </summary>
        private static bool ContainsAny(Vector2[] points, PolyCurveAreaEnumeratedPrimitive2D primitive)
        {
            foreach (var t in points)
                if (primitive.PolyCurveArea.Contains(t))
                    return true;

            return false;
        }

        /// <summary>
        /// Decides whether any of the operation's 2D query points lies inside a closed primitive's
        /// interior. The primitive's Area value gates the test: None means there is nothing to hit,
        /// and Fill only counts when the query set TestsFill. Any other Area value goes on to the
        /// shape test. The points come from operation.ParameterPoints2D rather than from the
        /// parameter, so this same array is used whichever query type called in.
        /// </summary>
        private static bool HitTestArea(HitTestElementOperation operation, EnumeratedPrimitive2D primitive)
        {
            HitTestParameter parameter = operation.Parameter;
            Vector2[] parameterPoints2D = operation.ParameterPoints2D;
            EnumeratedPrimitive2DArea area = primitive.Area;

            // With no area, a primitive can only be hit through its outline, which the caller
            // tests after this returns false.
            if (area == EnumeratedPrimitive2DArea.None)
            {
                return false;
            }

            // A filled primitive is skipped unless the query opted into fill testing. For example,
            // with TestsFill false, a point inside a filled rectangle gets false here, and the
            // caller falls back to measuring the distance to the rectangle's edges.
            if (area == EnumeratedPrimitive2DArea.Fill && !parameter.TestsFill)
            {
                return false;
            }

            // ヒットテスト点の数がゼロならfalse
            if (parameterPoints2D == null || parameterPoints2D.Length == 0)
            {
                return false;
            }

            // Only closed shapes have a ContainsAny overload. Points, segments, infinite lines,
            // arcs, elliptical arcs, Béziers, polylines, poly-Béziers and poly-curves fall to the
            // final else and are never hit by area.
            if (primitive is RectEnumeratedPrimitive2D)
            {
                return ContainsAny(parameterPoints2D, (RectEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is RotatedRectEnumeratedPrimitive2D)
            {
                return ContainsAny(parameterPoints2D, (RotatedRectEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is CircleEnumeratedPrimitive2D)
            {
                return ContainsAny(parameterPoints2D, (CircleEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is EllipseEnumeratedPrimitive2D)
            {
                return ContainsAny(parameterPoints2D, (EllipseEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is PolygonEnumeratedPrimitive2D)
            {
                return ContainsAny(parameterPoints2D, (PolygonEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is PolyBezierAreaEnumeratedPrimitive2D)
            {
                return ContainsAny(parameterPoints2D, (PolyBezierAreaEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is PolyCurveAreaEnumeratedPrimitive2D)
            {
                return ContainsAny(parameterPoints2D, (PolyCurveAreaEnumeratedPrimitive2D)primitive);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Callback that the element's enumeration runs for each transformed primitive. It recovers
        /// the hit-test operation from the HitTestData passed as ActionData and records that a
        /// primitive was seen. It then evaluates the primitive against the query and updates
        /// IsMatched and Aborts according to whether the query is a touch, containment or
        /// edge-filtered point test.
        /// </summary>
        private static void EnumeratePrimitive(EnumerateTransformedPrimitives2DElementOperation enumerateOperation, EnumeratedPrimitive2D primitive)
        {
            // The cast relies on Operate having supplied a HitTestData as the action data of this
            // enumeration.
            HitTestData data = (HitTestData)enumerateOperation.ActionData;
            HitTestElementOperation hitTestOperation = data.Operation;
            HitTestParameter parameter = hitTestOperation.Parameter;

            // Set before any test, so Operate can tell an element that yielded no primitives from
            // one whose primitives all passed a containment test.
            data.HasPrimitives = true;

            bool result = true;
            // isContainment and isEdgeHitTest choose which of the three result-handling paths at
            // the end of this method runs.
            bool isContainment = false;
            bool isEdgeHitTest = false;

            if (parameter is PointHitTestParameter)
            {
                PointHitTestParameter pointParameter = (PointHitTestParameter)parameter;

                // Without an edge filter, a point hits a primitive either by lying in its interior
                // or by being within Range of its outline. The || short-circuits, so HitTestPoint,
                // and the SetMatch call inside it, runs only when the interior test failed.
                if (pointParameter.EdgeFilter == HitTestEdgeFilter.None)
                {
                    result = HitTestArea(hitTestOperation, primitive) || HitTestPoint(hitTestOperation, pointParameter, primitive);
                }
                else
                {
                    // With an edge filter, interiors are ignored and only outlines of the filtered
                    // kinds count. Matches are recorded by SetMatch inside HitTestPoint, so result
                    // is not used further on this path.
                    isEdgeHitTest = true;
                    result = HitTestPoint(hitTestOperation, pointParameter, primitive);
                }
            }
            else if (parameter is LineHitTestParameter)
            {
                LineHitTestParameter lineParameter = (LineHitTestParameter)parameter;
                // A segment hits either by having a query point inside a closed interior or by
                // crossing the outline; the crossing test only runs when the interior test fails.
                result = HitTestArea(hitTestOperation, primitive) || HitTestLine(lineParameter, primitive);
            }
            else if (parameter is RotatedRectTouchHitTestParameter)
            {
                RotatedRectTouchHitTestParameter rrt = (RotatedRectTouchHitTestParameter)parameter;
                // Uses the same interior-or-outline pattern with the rotated-rectangle touch test.
                result = HitTestArea(hitTestOperation, primitive) || HitTestRotatedRectTouch(rrt, primitive);
            }
            else if (parameter is RotatedRectInHitTestParameter)
            {
                RotatedRectInHitTestParameter rotatedRectInParameter = (RotatedRectInHitTestParameter)parameter;
                // Containment queries skip HitTestArea and use only the per-shape containment
                // test.
                isContainment = true;
                result = HitTestRotatedRectIn(rotatedRectInParameter, primitive);
            }
            else if (parameter is PolylineHitTestParameter)
            {
                PolylineHitTestParameter pl = (PolylineHitTestParameter)parameter;
                // A polyline hits by an interior point or by any of its edges crossing the
                // primitive, as decided by HitTestPolyline.
                result = HitTestArea(hitTestOperation, primitive) || HitTestPolyline(pl, primitive);
            }
            else if (parameter is PolygonTouchHitTestParameter)
            {
                PolygonTouchHitTestParameter ppt = (PolygonTouchHitTestParameter)parameter;
                // Uses the same interior-or-outline pattern with the polygon touch test.
                result = HitTestArea(hitTestOperation, primitive) || HitTestPolygonTouch(ppt, primitive);
            }
            else if (parameter is PolygonInHitTestParameter)
            {
                PolygonInHitTestParameter polygonInParameter = (PolygonInHitTestParameter)parameter;
                isContainment = true;
                // Polygon containment follows the rotated-rectangle case and uses only the
                // per-shape containment test.
                result = HitTestPolygonIn(polygonInParameter, primitive);
            }

            // Returning here leaves IsMatched and Aborts untouched, so enumeration continues over
            // every primitive and each in-range edge reaches SetMatch.
            if (isEdgeHitTest)
            {
                return;
            }

            // One failing primitive makes the whole element fail containment, and no later
            // primitive can change that, so enumeration is aborted. A passing primitive changes
            // nothing and leaves in place the true that Operate set.
            if (isContainment)
            {
                if (!result)
                {
                    hitTestOperation.IsMatched = false;
                    enumerateOperation.Aborts = true;
                }

                return;
            }

            // ヒットすれば
            if (!result)
            {
                return;
            }

            // For touch-style queries the first hit decides the element, so the match is recorded
            // and enumeration stops. Misses leave the false that Operate seeded.
            hitTestOperation.IsMatched = true;
            enumerateOperation.Aborts = true;
        }

        #endregion

        /// <summary>
        /// Entry point for hit-testing one element in a 2D view. It picks the enumeration purpose
        /// and primitive kinds from the query and seeds IsMatched for the query style. It then runs
        /// the enumeration with EnumeratePrimitive as the per-primitive callback and corrects
        /// containment results for elements that yielded nothing. The return value is whatever
        /// element.Operate returns, not the hit result, which is left in
        /// hitTestOperation.IsMatched.
        /// </summary>
        public static bool Operate(HitTestElementOperation hitTestOperation, OperationElementModifier modifier, Element element)
        {
            // The cast requires the operation's view to be a View2D; any other view type throws
            // InvalidCastException here.
            View2D view = (View2D)hitTestOperation.View;
            HitTestParameter extraParameter = hitTestOperation.Parameter;

            // By default, primitives are enumerated for selection and as strokes only.
            EnumeratePrimitives2DPurpose d = EnumeratePrimitives2DPurpose.Select;
            EnumeratePrimitives2DKind c = EnumeratePrimitives2DKind.Stroke;

            HitTestData data = new HitTestData(hitTestOperation);

            // Edge-filtered point queries ask the element for the EdgeHitTest purpose instead of
            // Select.
            if (extraParameter is PointHitTestParameter)
            {
                PointHitTestParameter pointParameter = extraParameter as PointHitTestParameter;
                if (pointParameter.EdgeFilter != HitTestEdgeFilter.None)
                {
                    d = EnumeratePrimitives2DPurpose.EdgeHitTest;
                }
            }
            else if (extraParameter is RotatedRectInHitTestParameter || extraParameter is PolygonInHitTestParameter)
            {
                // Containment starts out matched, because EnumeratePrimitive only ever clears it,
                // on the first primitive that is not inside.
                hitTestOperation.IsMatched = true;
            }
            else
            {
                // Segment, polyline and touch queries start unmatched and are set to matched by
                // the first hit in EnumeratePrimitive.
                hitTestOperation.IsMatched = false;
            }

            // Adds Fill to the Stroke kind, so filled primitives are also enumerated when the
            // query wants fill tested; HitTestArea checks TestsFill again per primitive.
            if (extraParameter.TestsFill)
            {
                c |= EnumeratePrimitives2DKind.Fill;
            }

            // data is handed over as the action data, which EnumeratePrimitive casts back to
            // HitTestData to reach hitTestOperation and to set HasPrimitives.
            EnumerateTransformedPrimitives2DElementOperation operation = new EnumerateTransformedPrimitives2DElementOperation(view, d, c, null, new EnumerateTransformedPrimitives2DAction(EnumeratePrimitive), data);

            // The element drives the enumeration; EnumeratePrimitive is called for each primitive
            // until it sets Aborts.
            bool result = element.Operate(operation, modifier);

            // Without this check, an element with no primitives would keep the initial true and
            // count as contained. For example, an empty element given a PolygonIn query is set to
            // matched above, the callback never runs, HasPrimitives stays false, and IsMatched
            // ends up false.
            if (extraParameter is RotatedRectInHitTestParameter || extraParameter is PolygonInHitTestParameter)
            {
                if (!data.HasPrimitives)
                {
                    hitTestOperation.IsMatched = false;
                }
            }

            return result;
        }

        #region ヒットテスト条件

        /// <summary>
        /// Segment-against-segment crossing test. The three curve overloads below work the same way
        /// for arcs, elliptical arcs and Béziers, each delegating to that shape's own
        /// IntersectsWith with the query segment.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, Line2D line)
        {
            return line.IntersectsWith(parameter.Line);
        }

        private static bool HitTestLine(LineHitTestParameter parameter, Arc2D arc)
        {
            return arc.IntersectsWith(parameter.Line);
        }

        private static bool HitTestLine(LineHitTestParameter parameter, EllipticalArc2D ellipticalArc)
        {
            return ellipticalArc.IntersectsWith(parameter.Line);
        }

        private static bool HitTestLine(LineHitTestParameter parameter, Bezier2D bezier)
        {
            return bezier.IntersectsWith(parameter.Line);
        }

        /// <summary>
        /// Routes an untyped edge from a poly-curve to its typed overload. An edge of any type
        /// other than these four throws InvalidOperationException, so poly-curve and
        /// poly-curve-area edges must be segments, arcs, elliptical arcs or Béziers.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, object curve)
        {
            if (curve is Line2D)
            {
                return HitTestLine(parameter, (Line2D)curve);
            }
            else if (curve is Arc2D)
            {
                return HitTestLine(parameter, (Arc2D)curve);
            }
            else if (curve is EllipticalArc2D)
            {
                return HitTestLine(parameter, (EllipticalArc2D)curve);
            }
            else if (curve is Bezier2D)
            {
                return HitTestLine(parameter, (Bezier2D)curve);
            }

            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// A point primitive is never reported as crossed by a query segment.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, PointEnumeratedPrimitive2D primitive)
        {
            return false;
        }

        /// <summary>
        /// Unwraps the primitive and reuses the segment-against-segment overload.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, LineEnumeratedPrimitive2D primitive)
        {
            return HitTestLine(parameter, primitive.Line);
        }

        /// <summary>
        /// An infinite line is tested directly with its own IntersectsWith, against the finite
        /// query segment.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, InfiniteLineEnumeratedPrimitive2D primitive)
        {
            return primitive.InfiniteLine.IntersectsWith(parameter.Line);
        }

        /// <summary>
        /// Only the outline counts here: the rectangle's edges are tried in order, and the first
        /// one crossing the query segment returns true. Interior hits are left to HitTestArea in
        /// EnumeratePrimitive.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, RectEnumeratedPrimitive2D primitive)
        {
            Line2D[] lines = primitive.Rect.Edges;
            for (int i = 0; i < lines.Length; i++)
            {
                Line2D line = lines[i];
                if (line.IntersectsWith(parameter.Line))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same edge-by-edge crossing test as the axis-aligned rectangle, using the rotated
        /// rectangle's edges.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, RotatedRectEnumeratedPrimitive2D primitive)
        {
            Line2D[] lines = primitive.RotatedRect.Edges;
            for (int i = 0; i < lines.Length; i++)
            {
                Line2D line = lines[i];
                if (line.IntersectsWith(parameter.Line))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Circle and ellipse are tested on the whole shape with its own IntersectsWith rather than
        /// edge by edge.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, CircleEnumeratedPrimitive2D primitive)
        {
            return primitive.Circle.IntersectsWith(parameter.Line);
        }

        private static bool HitTestLine(LineHitTestParameter parameter, EllipseEnumeratedPrimitive2D primitive)
        {
            return primitive.Ellipse.IntersectsWith(parameter.Line);
        }

        /// <summary>
        /// Arc, elliptical-arc and Bézier primitives unwrap to the matching curve overload above.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, ArcEnumeratedPrimitive2D primitive)
        {
            return HitTestLine(parameter, primitive.Arc);
        }

        private static bool HitTestLine(LineHitTestParameter parameter, EllipticalArcEnumeratedPrimitive2D primitive)
        {
            return HitTestLine(parameter, primitive.EllipticalArc);
        }

        private static bool HitTestLine(LineHitTestParameter parameter, BezierEnumeratedPrimitive2D primitive)
        {
            return HitTestLine(parameter, primitive.Bezier);
        }

        /// <summary>
        /// Tests each polyline edge as a segment and stops at the first crossing; a polyline with
        /// no edges returns false.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, PolylineEnumeratedPrimitive2D primitive)
        {
            foreach (Line2D line in primitive.Polyline.Edges)
            {
                if (HitTestLine(parameter, line))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tests each Bézier segment of the poly-Bézier and stops at the first crossing.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, PolyBezierEnumeratedPrimitive2D primitive)
        {
            foreach (Bezier2D bezier in primitive.PolyBezier.Edges)
            {
                if (HitTestLine(parameter, bezier))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Edges are typed as object and go through the untyped dispatcher, so an edge of an
        /// unsupported type throws there.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, PolyCurveEnumeratedPrimitive2D primitive)
        {
            foreach (object curve in primitive.PolyCurve.Edges)
            {
                if (HitTestLine(parameter, curve))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The polygon is tested on its edges only; a query segment lying wholly inside the polygon
        /// crosses none of them and returns false here.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, PolygonEnumeratedPrimitive2D primitive)
        {
            foreach (Line2D line in primitive.Polygon.Edges)
            {
                if (HitTestLine(parameter, line))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tests each Bézier edge of the closed area and stops at the first one that crosses the
        /// query segment.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, PolyBezierAreaEnumeratedPrimitive2D primitive)
        {
            foreach (Bezier2D bezier in primitive.PolyBezierArea.Edges)
            {
                if (HitTestLine(parameter, bezier))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same loop for a closed poly-curve area, going through the untyped edge dispatcher.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, PolyCurveAreaEnumeratedPrimitive2D primitive)
        {
            foreach (object curve in primitive.PolyCurveArea.Edges)
            {
                if (HitTestLine(parameter, curve))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Routes a primitive to its typed overload by runtime type. Unrecognised subtypes return
        /// false rather than throwing, unlike the untyped edge dispatcher.
        /// </summary>
        private static bool HitTestLine(LineHitTestParameter parameter, EnumeratedPrimitive2D primitive)
        {
            EnumeratedPrimitive2D primitive2D = primitive;

            if (primitive2D is PointEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (PointEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is LineEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (LineEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is InfiniteLineEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (InfiniteLineEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is RectEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (RectEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is RotatedRectEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (RotatedRectEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is CircleEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (CircleEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is EllipseEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (EllipseEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is ArcEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (ArcEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is EllipticalArcEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (EllipticalArcEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is BezierEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (BezierEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolylineEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (PolylineEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolyBezierEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (PolyBezierEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolyCurveEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (PolyCurveEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolygonEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (PolygonEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolyBezierAreaEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (PolyBezierAreaEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolyCurveAreaEnumeratedPrimitive2D)
            {
                return HitTestLine(parameter, (PolyCurveAreaEnumeratedPrimitive2D)primitive2D);
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Point

        /// <summary>
        /// Point-near-segment test. It is filtered out when an edge filter is set without Lines;
        /// otherwise it is a hit when the distance from the query point to the segment is at most
        /// Range, and the segment and distance are then handed to SetMatch. For example, with Range
        /// 3, a distance of 2.5 hits and calls SetMatch(line, 2.5), while a distance of 3.2 returns
        /// false without SetMatch.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, Line2D line)
        {
            // EdgeFilter None means no filtering, so the bit test only applies once some filter is
            // set.
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Lines) == 0)
            {
                return false;
            }

            double distance = line.GetDistance(parameter.Point);
            // Only a distance strictly greater than Range misses; a distance equal to Range counts
            // as a hit.
            if (distance > parameter.Range)
            {
                return false;
            }

            operation.SetMatch(line, distance);

            return true;
        }

        /// <summary>
        /// Same distance-within-Range rule for an arc, gated by the Arcs bit when a filter is set.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, Arc2D arc)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Arcs) == 0)
            {
                return false;
            }

            double distance = arc.GetDistance(parameter.Point);
            if (distance > parameter.Range)
            {
                return false;
            }

            operation.SetMatch(arc, distance);

            return true;
        }

        /// <summary>
        /// Same distance-within-Range rule for an elliptical arc, gated by the EllipticalArcs bit.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, EllipticalArc2D ellipticalArc)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.EllipticalArcs) == 0)
            {
                return false;
            }

            double distance = ellipticalArc.GetDistance(parameter.Point);
            if (distance > parameter.Range)
            {
                return false;
            }

            operation.SetMatch(ellipticalArc, distance);

            return true;
        }

        /// <summary>
        /// Same distance-within-Range rule for a Bézier, gated by the Beziers bit.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, Bezier2D bezier)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Beziers) == 0)
            {
                return false;
            }

            double distance = bezier.GetDistance(parameter.Point);
            if (distance > parameter.Range)
            {
                return false;
            }

            operation.SetMatch(bezier, distance);

            return true;
        }

        /// <summary>
        /// Routes an untyped poly-curve edge to its typed point overload, so each edge is filtered
        /// by its own kind's bit. Any other edge type throws InvalidOperationException.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, object curve)
        {
            if (curve is Line2D)
            {
                return HitTestPoint(operation, parameter, (Line2D)curve);
            }
            else if (curve is Arc2D)
            {
                return HitTestPoint(operation, parameter, (Arc2D)curve);
            }
            else if (curve is EllipticalArc2D)
            {
                return HitTestPoint(operation, parameter, (EllipticalArc2D)curve);
            }
            else if (curve is Bezier2D)
            {
                return HitTestPoint(operation, parameter, (Bezier2D)curve);
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Point primitives use the distance between the two points, gated by the Points bit; for
        /// example, with Range 2, points at (0,0) and (1,1) are about 1.41 apart, which is a hit.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, PointEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Points) == 0)
            {
                return false;
            }

            double distance = primitive.Point.GetDistance(parameter.Point);
            if (distance > parameter.Range)
            {
                return false;
            }

            operation.SetMatch(primitive.Point, distance);

            return true;
        }

        /// <summary>
        /// A segment primitive unwraps to the segment overload, so the Lines bit governs it.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, LineEnumeratedPrimitive2D primitive)
        {
            return HitTestPoint(operation, parameter, primitive.Line);
        }

        /// <summary>
        /// Infinite lines have their own InfiniteLines bit and measure the distance to the whole
        /// line, not to a segment.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, InfiniteLineEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.InfiniteLines) == 0)
            {
                return false;
            }

            double distance = primitive.InfiniteLine.GetDistance(parameter.Point);
            if (distance > parameter.Range)
            {
                return false;
            }

            operation.SetMatch(primitive.InfiniteLine, distance);

            return true;
        }

        /// <summary>
        /// Tests each rectangle edge as a segment, after rejecting the rectangle unless Lines is in
        /// the filter. With no filter the loop stops at the first edge in range; with a filter it
        /// visits every edge, so each in-range edge reaches SetMatch. If the filter also has Rects,
        /// MatchedPrimitive is then set to the whole rectangle. For example, Lines|Rects with a
        /// point near one edge calls SetMatch for that edge, then reports the rectangle. Rects
        /// alone is rejected up front.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, RectEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Lines) == 0)
            {
                return false;
            }

            bool returns = false;
            Line2D[] lines = primitive.Rect.Edges;
            for (int i = 0; i < lines.Length; i++)
            {
                Line2D line = lines[i];
                if (HitTestPoint(operation, parameter, line))
                {
                    returns = true;
                    if (parameter.EdgeFilter == HitTestEdgeFilter.None)
                    {
                        break;
                    }
                }
            }

            if (!returns)
            {
                return false;
            }

            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Rects) != 0)
            {
                operation.MatchedPrimitive = primitive.Rect;
            }

            return true;
        }

        /// <summary>
        /// Same edge scan as the axis-aligned rectangle; the RotatedRects bit makes the whole
        /// rotated rectangle the matched primitive.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, RotatedRectEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Lines) == 0)
            {
                return false;
            }

            bool returns = false;
            Line2D[] lines = primitive.RotatedRect.Edges;
            for (int i = 0; i < lines.Length; i++)
            {
                Line2D line = lines[i];
                if (HitTestPoint(operation, parameter, line))
                {
                    returns = true;
                    if (parameter.EdgeFilter == HitTestEdgeFilter.None)
                    {
                        break;
                    }
                }
            }

            if (!returns)
            {
                return false;
            }

            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.RotatedRects) != 0)
            {
                operation.MatchedPrimitive = primitive.RotatedRect;
            }

            return true;
        }

        /// <summary>
        /// Circles are measured as one outline, gated by the Circles bit, and the circle itself
        /// goes to SetMatch.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, CircleEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Circles) == 0)
            {
                return false;
            }

            double distance = primitive.Circle.GetDistance(parameter.Point);
            if (distance > parameter.Range)
            {
                return false;
            }

            operation.SetMatch(primitive.Circle, distance);

            return true;
        }

        /// <summary>
        /// Ellipses follow the circle rule with the Ellipses bit.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, EllipseEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Ellipses) == 0)
            {
                return false;
            }

            double distance = primitive.Ellipse.GetDistance(parameter.Point);
            if (distance > parameter.Range)
            {
                return false;
            }

            operation.SetMatch(primitive.Ellipse, distance);

            return true;
        }

        /// <summary>
        /// Arc, elliptical-arc and Bézier primitives unwrap to the matching curve overload and its
        /// filter bit.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, ArcEnumeratedPrimitive2D primitive)
        {
            return HitTestPoint(operation, parameter, primitive.Arc);
        }

        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, EllipticalArcEnumeratedPrimitive2D primitive)
        {
            return HitTestPoint(operation, parameter, primitive.EllipticalArc);
        }

        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, BezierEnumeratedPrimitive2D primitive)
        {
            return HitTestPoint(operation, parameter, primitive.Bezier);
        }

        /// <summary>
        /// Same edge scan as the rectangle, over the polyline's segments. The Lines bit gates
        /// entry, and the Polylines bit makes the whole polyline the matched primitive after the
        /// edges.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, PolylineEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Lines) == 0)
            {
                return false;
            }

            bool returns = false;
            foreach (Line2D line in primitive.Polyline.Edges)
            {
                if (HitTestPoint(operation, parameter, line))
                {
                    returns = true;
                    if (parameter.EdgeFilter == HitTestEdgeFilter.None)
                    {
                        break;
                    }
                }
            }

            if (!returns)
            {
                return false;
            }

            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Polylines) != 0)
            {
                operation.MatchedPrimitive = primitive.Polyline;
            }

            return true;
        }

        /// <summary>
        /// Scans the Bézier segments. The Beziers bit gates entry, and the PolyBeziers bit makes
        /// the whole poly-Bézier the matched primitive.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, PolyBezierEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Beziers) == 0)
            {
                return false;
            }

            bool returns = false;
            foreach (Bezier2D bezier in primitive.PolyBezier.Edges)
            {
                if (HitTestPoint(operation, parameter, bezier))
                {
                    returns = true;
                    if (parameter.EdgeFilter == HitTestEdgeFilter.None)
                    {
                        break;
                    }
                }
            }

            if (!returns)
            {
                return false;
            }

            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.PolyBeziers) != 0)
            {
                operation.MatchedPrimitive = primitive.PolyBezier;
            }

            return true;
        }

        /// <summary>
        /// Entry passes if any of the four edge-kind bits is set; each edge is then filtered by its
        /// own overload. For example, with only Lines set, arc edges return false and only the
        /// straight edges can match. The PolyCurves bit makes the whole poly-curve the matched
        /// primitive.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, PolyCurveEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None &&
                (parameter.EdgeFilter & (HitTestEdgeFilter.Lines | HitTestEdgeFilter.Arcs | HitTestEdgeFilter.EllipticalArcs | HitTestEdgeFilter.Beziers)) == 0)
            {
                return false;
            }

            bool returns = false;
            foreach (object curve in primitive.PolyCurve.Edges)
            {
                if (HitTestPoint(operation, parameter, curve))
                {
                    returns = true;
                    if (parameter.EdgeFilter == HitTestEdgeFilter.None)
                    {
                        break;
                    }
                }
            }

            if (!returns)
            {
                return false;
            }

            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.PolyCurves) != 0)
            {
                operation.MatchedPrimitive = primitive.PolyCurve;
            }

            return true;
        }

        /// <summary>
        /// Scans the polygon's edges as segments. The Lines bit gates entry, and the Polygons bit
        /// makes the whole polygon the matched primitive.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, PolygonEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Lines) == 0)
            {
                return false;
            }

            bool returns = false;
            foreach (Line2D line in primitive.Polygon.Edges)
            {
                if (HitTestPoint(operation, parameter, line))
                {
                    returns = true;
                    if (parameter.EdgeFilter == HitTestEdgeFilter.None)
                    {
                        break;
                    }
                }
            }

            if (!returns)
            {
                return false;
            }

            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Polygons) != 0)
            {
                operation.MatchedPrimitive = primitive.Polygon;
            }

            return true;
        }

        /// <summary>
        /// Scans the area's Bézier edges. The Beziers bit gates entry, and the PolyBezierAreas bit
        /// makes the whole area the matched primitive.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, PolyBezierAreaEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.Beziers) == 0)
            {
                return false;
            }

            bool returns = false;
            foreach (Bezier2D bezier in primitive.PolyBezierArea.Edges)
            {
                if (HitTestPoint(operation, parameter, bezier))
                {
                    returns = true;
                    if (parameter.EdgeFilter == HitTestEdgeFilter.None)
                    {
                        break;
                    }
                }
            }

            if (!returns)
            {
                return false;
            }

            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.PolyBezierAreas) != 0)
            {
                operation.MatchedPrimitive = primitive.PolyBezierArea;
            }

            return true;
        }

        /// <summary>
        /// Same as the poly-curve scan, with the PolyCurveAreas bit making the whole area the
        /// matched primitive.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, PolyCurveAreaEnumeratedPrimitive2D primitive)
        {
            if (parameter.EdgeFilter != HitTestEdgeFilter.None &&
                (parameter.EdgeFilter & (HitTestEdgeFilter.Lines | HitTestEdgeFilter.Arcs | HitTestEdgeFilter.EllipticalArcs | HitTestEdgeFilter.Beziers)) == 0)
            {
                return false;
            }

            bool returns = false;
            foreach (object curve in primitive.PolyCurveArea.Edges)
            {
                if (HitTestPoint(operation, parameter, curve))
                {
                    returns = true;
                    if (parameter.EdgeFilter == HitTestEdgeFilter.None)
                    {
                        break;
                    }
                }
            }

            if (!returns)
            {
                return false;
            }

            if (parameter.EdgeFilter != HitTestEdgeFilter.None && (parameter.EdgeFilter & HitTestEdgeFilter.PolyCurveAreas) != 0)
            {
                operation.MatchedPrimitive = primitive.PolyCurveArea;
            }

            return true;
        }

        /// <summary>
        /// Routes a primitive to its typed point overload by runtime type; unrecognised subtypes
        /// return false.
        /// </summary>
        private static bool HitTestPoint(HitTestElementOperation operation, PointHitTestParameter parameter, EnumeratedPrimitive2D primitive)
        {
            if (primitive is PointEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (PointEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is LineEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (LineEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is InfiniteLineEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (InfiniteLineEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is RectEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (RectEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is RotatedRectEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (RotatedRectEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is CircleEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (CircleEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is EllipseEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (EllipseEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is ArcEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (ArcEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is EllipticalArcEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (EllipticalArcEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is BezierEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (BezierEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is PolylineEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (PolylineEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is PolyBezierEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (PolyBezierEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is PolyCurveEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (PolyCurveEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is PolygonEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (PolygonEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is PolyBezierAreaEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (PolyBezierAreaEnumeratedPrimitive2D)primitive);
            }
            else if (primitive is PolyCurveAreaEnumeratedPrimitive2D)
            {
                return HitTestPoint(operation, parameter, (PolyCurveAreaEnumeratedPrimitive2D)primitive);
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region ポリゴンとの面積ヒット

        /// <summary>
        /// Routes an untyped poly-curve edge to the polygon containment overload for its type; any
        /// other edge type throws InvalidOperationException.
        /// </summary>
        private static bool HitTestPolygonIn(PolygonInHitTestParameter parameter, object curve)
        {
            if (curve is Line2D)
            {
                return HitTestPolygonIn(parameter, (Line2D)curve);
            }
            else if (curve is Arc2D)
            {
                return HitTestPolygonIn(parameter, (Arc2D)curve);
            }
            else if (curve is EllipticalArc2D)
            {
                return HitTestPolygonIn(parameter, (EllipticalArc2D)curve);
            }
            else if (curve is Bezier2D)
            {
                return HitTestPolygonIn(parameter, (Bezier2D)curve);
            }

            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Routes a primitive to its polygon containment overload by runtime type. An unrecognised
        /// subtype returns false, which on the containment path in EnumeratePrimitive clears
        /// IsMatched and aborts the enumeration.
        /// </summary>
        private static bool HitTestPolygonIn(PolygonInHitTestParameter parameter, EnumeratedPrimitive2D primitive)
        {
            EnumeratedPrimitive2D p = primitive;

            if (p is PointEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (PointEnumeratedPrimitive2D)p);
            }
            else if (p is LineEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (LineEnumeratedPrimitive2D)p);
            }
            else if (p is InfiniteLineEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (InfiniteLineEnumeratedPrimitive2D)p);
            }
            else if (p is RectEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (RectEnumeratedPrimitive2D)p);
            }
            else if (p is RotatedRectEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (RotatedRectEnumeratedPrimitive2D)p);
            }
            else if (p is CircleEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (CircleEnumeratedPrimitive2D)p);
            }
            else if (p is EllipseEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (EllipseEnumeratedPrimitive2D)p);
            }
            else if (p is ArcEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (ArcEnumeratedPrimitive2D)p);
            }
            else if (p is EllipticalArcEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (EllipticalArcEnumeratedPrimitive2D)p);
            }
            else if (p is BezierEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (BezierEnumeratedPrimitive2D)p);
            }
            else if (p is PolylineEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (PolylineEnumeratedPrimitive2D)p);
            }
            else if (p is PolyBezierEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (PolyBezierEnumeratedPrimitive2D)p);
            }
            else if (p is PolyCurveEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (PolyCurveEnumeratedPrimitive2D)p);
            }
            else if (p is PolygonEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (PolygonEnumeratedPrimitive2D)p);
            }
            else if (p is PolyBezierAreaEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (PolyBezierAreaEnumeratedPrimitive2D)p);
            }
            else if (p is PolyCurveAreaEnumeratedPrimitive2D)
            {
                return HitTestPolygonIn(parameter, (PolyCurveAreaEnumeratedPrimitive2D)p);
            }
            else
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Each rotated-rectangle containment overload asks the primitive's geometry whether it is
        /// contained by the query's rotated rectangle via IsContainedBy.
        /// </summary>
        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, LineEnumeratedPrimitive2D primitive)
        {
            return primitive.Line.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, InfiniteLineEnumeratedPrimitive2D primitive)
        {
            return primitive.InfiniteLine.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, RectEnumeratedPrimitive2D primitive)
        {
            return primitive.Rect.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, RotatedRectEnumeratedPrimitive2D primitive)
        {
            return primitive.RotatedRect.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, CircleEnumeratedPrimitive2D primitive)
        {
            return primitive.Circle.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, EllipseEnumeratedPrimitive2D primitive)
        {
            return primitive.Ellipse.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, ArcEnumeratedPrimitive2D primitive)
        {
            return primitive.Arc.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, EllipticalArcEnumeratedPrimitive2D primitive)
        {
            return primitive.EllipticalArc.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, BezierEnumeratedPrimitive2D primitive)
        {
            return primitive.Bezier.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, PolylineEnumeratedPrimitive2D primitive)
        {
            return primitive.Polyline.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, PolyBezierEnumeratedPrimitive2D primitive)
        {
            return primitive.PolyBezier.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, PolyCurveEnumeratedPrimitive2D primitive)
        {
            return primitive.PolyCurve.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, PolygonEnumeratedPrimitive2D primitive)
        {
            return primitive.Polygon.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, PolyBezierAreaEnumeratedPrimitive2D primitive)
        {
            return primitive.PolyBezierArea.IsContainedBy(parameter.RotatedRect);
        }

        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, PolyCurveAreaEnumeratedPrimitive2D primitive)
        {
            return primitive.PolyCurveArea.IsContainedBy(parameter.RotatedRect);
        }

        /// <summary>
        /// Routes a primitive to its rotated-rectangle containment overload by runtime type. An
        /// unrecognised subtype returns false and so makes the whole element fail containment.
        /// </summary>
        private static bool HitTestRotatedRectIn(RotatedRectInHitTestParameter parameter, EnumeratedPrimitive2D primitive)
        {
            EnumeratedPrimitive2D primitive2D = primitive;

            if (primitive2D is PointEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (PointEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is LineEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (LineEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is InfiniteLineEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (InfiniteLineEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is RectEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (RectEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is RotatedRectEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (RotatedRectEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is CircleEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (CircleEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is EllipseEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (EllipseEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is ArcEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (ArcEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is EllipticalArcEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (EllipticalArcEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is BezierEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (BezierEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolylineEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (PolylineEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolyBezierEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (PolyBezierEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolyCurveEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (PolyCurveEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolygonEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (PolygonEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolyBezierAreaEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (PolyBezierAreaEnumeratedPrimitive2D)primitive2D);
            }
            else if (primitive2D is PolyCurveAreaEnumeratedPrimitive2D)
            {
                return HitTestRotatedRectIn(parameter, (PolyCurveAreaEnumeratedPrimitive2D)primitive2D);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// State shared between Operate and the EnumeratePrimitive callback during one hit test:
        /// the operation being answered, and whether the element yielded any primitive. Operate
        /// creates a new instance per call, so nothing carries over between elements.
        /// </summary>
        private class HitTestData
        {
            /// <summary>
            /// Set once by the constructor; the callback reads the query and writes IsMatched
            /// through it.
            /// </summary>
            public readonly HitTestElementOperation Operation;

            public HitTestData(HitTestElementOperation operation)
            {
                Operation = operation;
            }

            private bool hasPrimitives;
            /// <summary>
            /// Starts false, is set true by EnumeratePrimitive for each primitive, and is read by
            /// Operate after the enumeration to reject empty elements on containment queries.
            /// </summary>
            public bool HasPrimitives
            {
                get
                {
                    return hasPrimitives;
                }
                set
                {
                    hasPrimitives = value;
                }
            }
        }
    }
}
