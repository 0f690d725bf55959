/*
 * Filters 2D geometry handed in by element code and forwards each kept shape, wrapped in a
 * matching EnumeratedPrimitive2D, to a caller-supplied action delegate together with an optional
 * element-to-section matrix. Each typed Act overload applies the Stroke and Fill flags of kind,
 * builds the primitive and calls the common Act(matrix, primitive), returning whether the shape
 * was forwarded. The Material overloads map a material to an area and reuse the area overloads.
 * ActAsAlignedContent emits corner points or a solid rectangle depending on purpose. Within the
 * assembly, the delegate and its data can be replaced between calls.
 */
using System;
using CyteNo.TrendX.Data;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public class EnumeratePrimitives2DElementOperation : ElementOperation
    {
        #region Fields

        /// <summary>
        /// Kept only to be handed out through View; no method here reads it.
        /// </summary>
        readonly View2D view;
        /// <summary>
        /// Read only by ActAsAlignedContent, which chooses between emitting snap points and a
        /// selection rectangle.
        /// </summary>
        readonly EnumeratePrimitives2DPurpose purpose;
        /// <summary>
        /// Flag set tested by IncludeStroke and IncludeFill; a shape is forwarded when either its
        /// stroke or its area passes.
        /// </summary>
        readonly EnumeratePrimitives2DKind kind;
        /// <summary>
        /// Called for each primitive that passes the filters; it receives this operation itself, so
        /// it can read ActionData, View, Purpose and Kind.
        /// </summary>
        EnumeratePrimitives2DAction action;
        /// <summary>
        /// State for the action; this class stores it but never reads it.
        /// </summary>
        object actionData;

        #endregion

        #region Methods

        /// <summary>
        /// Every overload funnels through here, so the matrix and primitive reach the action as
        /// given; a null matrix is passed on as null.
        /// </summary>
        public void Act(Matrix2D? matrix, EnumeratedPrimitive2D primitive)
        {
            action(this, matrix, primitive);
        }

        /// <summary>
        /// A stroke is kept only when the caller says the shape has one and kind contains the
        /// Stroke flag; hasStroke false gives false whatever kind holds.
        /// </summary>
        bool IncludeStroke(bool includeStroke)
        {
            if (!includeStroke)
                return false;

            return ((kind & EnumeratePrimitives2DKind.Stroke) != 0);
        }

        /// <summary>
        /// Solid areas pass regardless of kind, Fill areas need the Fill flag, and every other area
        /// value, None included, is rejected. For example, with kind set to Stroke alone, a Solid
        /// rectangle still passes here while a Fill rectangle does not.
        /// </summary>
        bool IncludeFill(EnumeratedPrimitive2DArea area)
        {
            switch (area)
            {
                case EnumeratedPrimitive2DArea.Solid: 
                    return true;
                case EnumeratedPrimitive2DArea.Fill: 
                    return (kind & EnumeratePrimitives2DKind.Fill) != 0;
                default: 
                    return false;
            }
        }

        /// <summary>
        /// Any non-null material counts as a fill, never as Solid, so material-based shapes depend
        /// on the Fill flag; null means no area at all.
        /// </summary>
        static EnumeratedPrimitive2DArea MaterialToArea(Material material)
        {
            return material == null ? EnumeratedPrimitive2DArea.None : EnumeratedPrimitive2DArea.Fill;
        }


        #region Point

        /// <summary>
        /// Point-like and open-curve overloads have no area, so they are forwarded only when kind
        /// contains Stroke. The return value says whether the action was called; Aborts is not
        /// checked here.
        /// </summary>
        public bool Act(OperationElementModifier modifier, Vector2 point)
        {
            if (!IncludeStroke(true))
                return false;

            // The modifier supplies the element-to-section transform; the point is wrapped as
            // given and the matrix travels with it.
            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new PointEnumeratedPrimitive2D(point);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region Line2D

        public bool Act(OperationElementModifier modifier, Line2D line)
        {
            if (!IncludeStroke(true))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new LineEnumeratedPrimitive2D(line);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region InfiniteLine2D

        public bool Act(OperationElementModifier modifier, InfiniteLine2D infiniteLine)
        {
            if (!IncludeStroke(true))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new InfiniteLineEnumeratedPrimitive2D(infiniteLine);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region Rect2D

        /// <summary>
        /// Closed shapes pass if either the stroke or the area survives filtering, but the
        /// primitive still carries the caller's hasStroke and area unchanged. With kind set to Fill
        /// alone, hasStroke true and area Fill, IncludeStroke gives false and IncludeFill true, so
        /// the rectangle is forwarded with hasStroke still true, and an action that wants only the
        /// fill has to check kind itself.
        /// </summary>
        public bool Act(OperationElementModifier modifier, Rect2D rect, bool hasStroke, EnumeratedPrimitive2DArea area)
        {
            if (!IncludeStroke(hasStroke) && !IncludeFill(area))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new RectEnumeratedPrimitive2D(rect, hasStroke, area);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region RotatedRect2D

        public bool Act(OperationElementModifier modifier, RotatedRect2D rotatedRect, bool hasStroke, EnumeratedPrimitive2DArea area)
        {
            if (!IncludeStroke(hasStroke) && !IncludeFill(area))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new RotatedRectEnumeratedPrimitive2D(rotatedRect, hasStroke, area);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region Circle2D

        public bool Act(OperationElementModifier modifier, Circle2D circle, bool hasStroke, EnumeratedPrimitive2DArea area)
        {
            if (!IncludeStroke(hasStroke) && !IncludeFill(area))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new CircleEnumeratedPrimitive2D(circle, hasStroke, area);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region Ellipse2D

        public bool Act(OperationElementModifier modifier, Ellipse2D ellipse, bool hasStroke, EnumeratedPrimitive2DArea area)
        {
            if (!IncludeStroke(hasStroke) && !IncludeFill(area))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new EllipseEnumeratedPrimitive2D(ellipse, hasStroke, area);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region Arc2D

        public bool Act(OperationElementModifier modifier, Arc2D arc)
        {
            if (!IncludeStroke(true))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new ArcEnumeratedPrimitive2D(arc);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region EllipticalArc2D

        public bool Act(OperationElementModifier modifier, EllipticalArc2D ellipticalArc)
        {
            if (!IncludeStroke(true))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new EllipticalArcEnumeratedPrimitive2D(ellipticalArc);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region Bezier2D

        public bool Act(OperationElementModifier modifier, Bezier2D bezier)
        {
            if (!IncludeStroke(true))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new BezierEnumeratedPrimitive2D(bezier);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region Polyline2D

        public bool Act(OperationElementModifier modifier, Polyline2D polyline)
        {
            if (!IncludeStroke(true))
                return false;
            
            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new PolylineEnumeratedPrimitive2D(polyline);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region PolyBezier2D

        public bool Act(OperationElementModifier modifier, PolyBezier2D polyBezier)
        {
            if (!IncludeStroke(true))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new PolyBezierEnumeratedPrimitive2D(polyBezier);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region PolyCurve2D

        public bool Act(OperationElementModifier modifier, PolyCurve2D polyCurve)
        {
            if (!IncludeStroke(true))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new PolyCurveEnumeratedPrimitive2D(polyCurve);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region Polygon2D

        /// <summary>
        /// Polygon and the two curved-area overloads follow the same stroke-or-area rule as the
        /// rectangle, circle and ellipse overloads.
        /// </summary>
        public bool Act(OperationElementModifier modifier, Polygon2D polygon, bool hasStroke, EnumeratedPrimitive2DArea area)
        {
            if (!IncludeStroke(hasStroke) && !IncludeFill(area))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new PolygonEnumeratedPrimitive2D(polygon, hasStroke, area);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region PolyBezierArea2D

        public bool Act(OperationElementModifier modifier, PolyBezierArea2D polyBezierArea, bool hasStroke, EnumeratedPrimitive2DArea area)
        {
            if (!IncludeStroke(hasStroke) && !IncludeFill(area))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new PolyBezierAreaEnumeratedPrimitive2D(polyBezierArea, hasStroke, area);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region PolyCurveArea2D

        public bool Act(OperationElementModifier modifier, PolyCurveArea2D polyCurveArea, bool hasStroke, EnumeratedPrimitive2DArea area)
        {
            if (!IncludeStroke(hasStroke) && !IncludeFill(area))
                return false;

            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var primitive = new PolyCurveAreaEnumeratedPrimitive2D(polyCurveArea, hasStroke, area);

            Act(matrix, primitive);

            return true;
        }

        #endregion


        #region Material Variants

        /// <summary>
        /// Each material variant only turns the material into an area through MaterialToArea and
        /// delegates, so a shape with hasStroke false and a null material is always rejected.
        /// </summary>
        public bool Act(OperationElementModifier modifier, Rect2D rect, bool hasStroke, Material material)
        {
            return Act(modifier, rect, hasStroke, MaterialToArea(material));
        }

        public bool Act(OperationElementModifier modifier, RotatedRect2D rotatedRect, bool hasStroke, Material material)
        {
            return Act(modifier, rotatedRect, hasStroke, MaterialToArea(material));
        }

        public bool Act(OperationElementModifier modifier, Circle2D circle, bool hasStroke, Material material)
        {
            return Act(modifier, circle, hasStroke, MaterialToArea(material));
        }

        public bool Act(OperationElementModifier modifier, Ellipse2D ellipse, bool hasStroke, Material material)
        {
            return Act(modifier, ellipse, hasStroke, MaterialToArea(material));
        }

        public bool Act(OperationElementModifier modifier, Polygon2D polygon, bool hasStroke, Material material)
        {
            return Act(modifier, polygon, hasStroke, MaterialToArea(material));
        }

        public bool Act(OperationElementModifier modifier, PolyBezierArea2D polyBezierArea, bool hasStroke, Material material)
        {
            return Act(modifier, polyBezierArea, hasStroke, MaterialToArea(material));
        }

        public bool Act(OperationElementModifier modifier, PolyCurveArea2D polyCurveArea, bool hasStroke, Material material)
        {
            return Act(modifier, polyCurveArea, hasStroke, MaterialToArea(material));
        }

        #endregion


        /// <summary>
        /// Emits primitives with a null matrix, so both rectangles must already be in the
        /// coordinates the action expects. It returns false only when purpose is Snap and kind
        /// lacks Stroke; stopping early on Aborts, a Select call and any other purpose all return
        /// true.
        /// </summary>
        public bool ActAsAlignedContent(RotatedRect2D alignmentRect, RotatedRect2D contentRect)
        {
            switch (purpose)
            {
                case EnumeratePrimitives2DPurpose.Snap:
                    {
                        if (!IncludeStroke(true))
                            return false;

                        // The two size vectors span the alignment rectangle from its origin; a
                        // tiny one means the rectangle is degenerate along that side, so the
                        // corners it would add nearly coincide with ones already sent and are
                        // skipped.
                        Vector2 d1, d2;
                        alignmentRect.GetSizeVectors(out d1, out d2);
                        bool hasD1 = !d1.IsTiny, hasD2 = !d2.IsTiny;

                        // One point primitive is reused for every corner and its Point is
                        // overwritten between calls, so an action that keeps the primitive object
                        // will later see a different point.
                        var pd = new PointEnumeratedPrimitive2D();
                        pd.Point = alignmentRect.Origin;
                        Act(null, pd);
                        // Aborts is checked after each corner, so once it is set no further
                        // corners are sent, and the method still returns true.
                        if (Aborts)
                            return true;

                        if (hasD1)
                        {
                            pd.Point = alignmentRect.Origin + d1;
                            Act(null, pd);
                            if (Aborts)
                                return true;
                        }
                        if (hasD2)
                        {
                            pd.Point = alignmentRect.Origin + d2;
                            Act(null, pd);
                            if (Aborts)
                                return true;
                        }
                        // The far corner needs both sides; for example with d1 = (10, 0) and d2
                        // tiny, only the origin and origin + (10, 0) are emitted, two points
                        // instead of four.
                        if (hasD1 && hasD2)
                        {
                            pd.Point = alignmentRect.Origin + d1 + d2;
                            Act(null, pd);
                        }
                    }
                    break;
                case EnumeratePrimitives2DPurpose.Select:
                    // Selection uses the content rectangle, not the alignment one, as a solid area
                    // without stroke, and skips IncludeStroke and IncludeFill entirely.
                    var primitive = new RotatedRectEnumeratedPrimitive2D(contentRect, false, EnumeratedPrimitive2DArea.Solid);
                    Act(null, primitive);
                    break;
            }

            return true;
        }


        #endregion
        #region Construction and Destruction

        /// <summary>
        /// The action is first invoked later, on the first primitive that passes the filters.
        /// </summary>
        public EnumeratePrimitives2DElementOperation(View2D view, EnumeratePrimitives2DPurpose purpose, EnumeratePrimitives2DKind kind, EnumeratePrimitives2DAction action, object actionData)
            : base(true, false, false, false)
        {
            this.view = view;
            this.purpose = purpose;
            this.kind = kind;
            this.action = action;
            this.actionData = actionData;
        }

        #endregion


        #region Properties

        public View2D View
        {
            get
            {
                return view;
            }
        }

        public EnumeratePrimitives2DPurpose Purpose
        {
            get
            {
                return purpose;
            }
        }

        public EnumeratePrimitives2DKind Kind
        {
            get
            {
                return kind;
            }
        }

        /// <summary>
        /// The internal setter lets code in the same assembly swap the delegate after construction;
        /// each later Act call uses whichever delegate is set at that moment.
        /// </summary>
        public EnumeratePrimitives2DAction Action
        {
            get
            {
                return action;
            }
            internal set
            {
                action = value;
            }
        }

        /// <summary>
        /// Replaceable alongside Action, so a swapped delegate can be given matching data.
        /// </summary>
        public object ActionData
        {
            get
            {
                return actionData;
            }
            internal set
            {
                actionData = value;
            }
        }

        #endregion

    }
}
