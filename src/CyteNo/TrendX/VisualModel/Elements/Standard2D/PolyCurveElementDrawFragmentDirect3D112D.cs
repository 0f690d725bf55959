/*
 * Draws a stored poly-curve through an ElementDrawFragmentContextDirect3D112D. Draw clones the
 * stored curve and applies the optional matrix to the clone. DrawPolyCurve then picks a path. If
 * the context judges the curve's rough bounds to be a safe size, DrawTranslated draws the whole
 * curve with one pen, shifted by a translation the context supplies. Otherwise DrawAsEdges passes
 * each edge to the line, arc, elliptical-arc or Bézier drawers, skipping edges whose rough bounds
 * miss the viewport clip rectangle. DrawEdges is internal, so other code in the assembly can call
 * it with any edge sequence.
 */
using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class PolyCurveElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
    {
        private readonly ElementPenFragmentDirect3D112D _pen;

        /// <summary>
        /// Optional transform applied to a per-call copy of the curve in Draw; null draws the curve
        /// as stored.
        /// </summary>
        private readonly Matrix2D? _matrix;

        private readonly PolyCurve2D _polyCurve;

        public PolyCurveElementDrawFragmentDirect3D112D(ElementPenFragmentDirect3D112D pen, Matrix2D? matrix, PolyCurve2D polyCurve)
        {
            _pen = pen;
            _matrix = matrix;
            // The curve is cloned so later changes by the caller do not reach this fragment; Draw
            // and DrawTranslated change a further copy made for each call.
            _polyCurve = polyCurve.Clone();
        }

        /// <summary>
        /// Draws the curve as one poly-curve with a single pen, and returns without drawing if
        /// CreatePen gives null. When the context offers a translation for the rough-bounds center,
        /// the points are shifted by it and the opposite transform is pushed, so each point ends up
        /// at p + t - t = p. For example, a translation of (-10000, 0) moves a point at (10005, 3)
        /// to (5, 3), and the pushed (10000, 0) restores it.
        /// </summary>
        private static void DrawTranslated(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, PolyCurve2D polyCurve)
        {
            DrawRestrictionDirect3D112D drawRestrictionDirect3D112D = context.GetDrawRestriction(pen);
            ElementPenDirect3D112D elementPen = context.CreatePen(pen, drawRestrictionDirect3D112D);
            if (elementPen == null)
            {
                return;
            }
            using (elementPen)
            {
                Rect2D roughBounds = polyCurve.RoughBounds;
                Vector2 center = roughBounds.Center;
                Vector2? translation = context.GetSuitableTranslation(center);
                if (translation.HasValue)
                {
                    context.PushTransform(-translation.Value);
                    for (int i = 0; i < polyCurve.Points.Length; i++)
                    {
                        // Points are changed in place through a ref, so the curve passed in must
                        // be a copy the caller can spare; Draw passes its own clone.
                        ref PolyCurvePoint2D reference = ref polyCurve.Points[i];
                        reference.Position = reference.Position + translation.Value;
                    }
                }
                try
                {
                    // The finally pops the transform even if drawing throws, so the context's
                    // transform stack stays balanced.
                    context.DrawPolyCurve(elementPen, polyCurve.Points, false);
                }
                finally
                {
                    if (translation.HasValue)
                    {
                        context.PopTransform();
                    }
                }
            }
        }

        /// <summary>
        /// Draws each recognised edge on its own with the given pen. Edges that are not Line2D,
        /// Arc2D, EllipticalArc2D or Bezier2D are skipped without notice.
        /// </summary>
        internal static void DrawEdges(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, IEnumerable<object> edges)
        {
            // A null clip rectangle turns culling off, so every recognised edge is drawn.
            Rect2D? clipRect = context.GetViewportClipRect(pen);
            foreach (object edge in edges)
            {
                if (edge is Line2D)
                {
                    Line2D line = (Line2D)edge;
                    if (!clipRect.HasValue || line.RoughBounds.IntersectsWith(clipRect.Value))
                    {
                        LineElementDrawFragmentDirect3D112D.DrawLine(context, pen, line);
                    }
                }
                else if (edge is Arc2D)
                {
                    Arc2D arc = (Arc2D)edge;
                    if (!clipRect.HasValue || arc.RoughBounds.IntersectsWith(clipRect.Value))
                    {
                        ArcElementDrawFragmentDirect3D112D.DrawArc(context, pen, arc);
                    }
                }
                else if (edge is EllipticalArc2D)
                {
                    EllipticalArc2D ellipticalArc = (EllipticalArc2D)edge;
                    if (!clipRect.HasValue || ellipticalArc.RoughBounds.IntersectsWith(clipRect.Value))
                    {
                        EllipticalArcElementDrawFragmentDirect3D112D.DrawEllipticalArcFragment(context, pen, ellipticalArc);
                    }
                }
                else if (edge is Bezier2D)
                {
                    Bezier2D bezier = (Bezier2D)edge;
                    if (!clipRect.HasValue || bezier.RoughBounds.IntersectsWith(clipRect.Value))
                    {
                        BezierElementDrawFragmentDirect3D112D.DrawBezierElement(context, pen, bezier);
                    }
                }
            }
        }

        private static void DrawAsEdges(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, PolyCurve2D polyCurve)
        {
            DrawEdges(context, pen, (IEnumerable<object>)polyCurve.Edges);
        }

        private static bool IsSafeSize(ElementDrawFragmentContextDirect3D112D context, PolyCurve2D polyCurve)
        {
            return context.IsSafeSize(polyCurve.RoughBounds.Size);
        }

        /// <summary>
        /// The safe-size test decides whether the curve is drawn as one piece with one pen or as
        /// separate per-edge draws.
        /// </summary>
        private static void DrawPolyCurve(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, PolyCurve2D polyCurve)
        {
            if (IsSafeSize(context, polyCurve))
            {
                DrawTranslated(context, pen, polyCurve);
            }
            else
            {
                DrawAsEdges(context, pen, polyCurve);
            }
        }

        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            // A null point array or fewer than two points draws nothing.
            PolyCurvePoint2D[] points = _polyCurve.Points;
            if (points == null || points.Length < 2)
            {
                return;
            }
            // The clone is needed even when there is no matrix, because DrawTranslated shifts the
            // points in place.
            PolyCurve2D polyCurve2D = _polyCurve.Clone();
            if (_matrix.HasValue)
            {
                // Transform changes a copy made for this call, so every call to Draw starts from
                // the stored curve.
                polyCurve2D.Transform(_matrix.Value);
            }
            DrawPolyCurve(context, _pen, polyCurve2D);
        }
    }
}
