/*
 * Draws an elliptical arc element, split into up to two trimmed arc pieces, with a terminal marker
 * at each end. Draw picks a base point and asks the context for a translation. It shifts the
 * ellipse, terminal points and bounds by that translation and pushes the opposite transform. It
 * then draws the clipped terminal geometry and the arc pieces, pops the clip pair, and draws the
 * terminal pens. DrawArc draws the arc directly or through a culled polyline, depending on a
 * safe-size test of the scaled diameter.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class TerminalArcElementDrawFragmentDirect3D112D : TerminalElementDrawFragmentDirect3D112D
    {
        /// <summary>
        /// Pen description used for the safety, restriction and clip queries; Draw creates the
        /// device pen that actually draws from it.
        /// </summary>
        private readonly ElementPenFragmentDirect3D112D                  _pen;
        private readonly Ellipse2D                                       _ellipse;
        /// <summary>
        /// Angular trims of the two arc pieces; every DrawArc overload skips a piece whose trim is
        /// null.
        /// </summary>
        private readonly AngleRange?                                     _arc0Trim;
        private readonly AngleRange?                                     _arc1Trim;
        /// <summary>
        /// Terminal settings for each end (type, position, marker size, angle), passed in pairs to
        /// the base class helpers; Draw shifts the positions by the translation.
        /// </summary>
        private readonly TerminalType                                    _term0Type;
        private readonly TerminalType                                    _term1Type;
        private readonly Vector2                                         _term0Point;
        private readonly Vector2                                         _term1Point;
        private readonly double                                          _term0Size;
        private readonly double                                          _term1Size;
        private readonly double                                          _term0Angle;
        private readonly double                                          _term1Angle;

        public TerminalArcElementDrawFragmentDirect3D112D(ElementPenFragmentDirect3D112D pen, Ellipse2D ellipse, AngleRange? arc0Trim, AngleRange? arc1Trim, TerminalType term0Type, Vector2 term0Point, double term0Size, double term0Angle, TerminalType term1Type, Vector2 term1Point, double term1Size, double term1Angle)
        {
            _pen       = pen;
            _ellipse   = ellipse;
            _arc0Trim  = arc0Trim;
            _arc1Trim  = arc1Trim;
            _term0Type = term0Type;
            _term1Type = term1Type;
            _term0Point = term0Point;
            _term1Point = term1Point;
            _term0Size  = term0Size;
            _term1Size  = term1Size;
            _term0Angle = term0Angle;
            _term1Angle = term1Angle;
        }

        /// <summary>
        /// Direct path: builds one elliptical arc from the ellipse and trim and hands it to the
        /// context as a single curve, with no polyline conversion or culling.
        /// </summary>
        private void DrawArc(ElementDrawFragmentContextDirect3D112D context, ElementPenDirect3D112D pen, Ellipse2D ellipse, AngleRange? arc)
        {
            if (arc == null) {
                return;
            }

            var ellipticalArc = new EllipticalArc2D(ellipse, arc.Value);
            context.DrawEllipticalArc(pen, ellipticalArc);
        }

        /// <summary>
        /// Fallback path: converts the trimmed arc to a polyline and asks the context for a safe
        /// version. A null safe polyline draws nothing, and a null edge array draws the points as
        /// one polyline.
        /// </summary>
        private void DrawArc(ElementDrawFragmentContextDirect3D112D context, ElementPenDirect3D112D pen, Ellipse2D ellipse, AngleRange? arc, Vector2? translation)
        {
            if (arc == null) {
                return;
            }

            var  arc2D = new EllipticalArc2D(ellipse, arc.Value);
            var  polyline = PseudoGeometryExtensions.ToPseudoPolyline(arc2D, context);
            var  safePolyline = context.GetSafePolyline(polyline, _pen);

            if (safePolyline == null) {
                return;
            }

            if (safePolyline.Edges == null) {
                context.DrawPolyline(pen, safePolyline.Polyline.Points, false);
                return;
            }

            // The clip rect is shifted by the same translation as the geometry, so edge bounds and
            // clip rect are compared in one coordinate space.
            Rect2D? viewportClipRect = context.GetViewportClipRect(_pen);

            if (viewportClipRect != null && translation != null) {
                var rect = viewportClipRect.Value;
                rect.Origin = rect.Origin + translation.Value;
                viewportClipRect = rect;
            }

            var polylineBoundEdges = safePolyline.Edges;

            for (var edgeIndex = 0; edgeIndex < polylineBoundEdges.Length; edgeIndex++) {
                var edge = polylineBoundEdges[edgeIndex];

                // Edges whose rough bounds miss the shifted clip rect are skipped; with no clip
                // rect every edge is drawn.
                if (viewportClipRect != null && !edge.RoughBounds.IntersectsWith(viewportClipRect.Value)) {
                    continue;
                }

                context.DrawLine(pen, edge);
            }
        }

        private void DrawArc(ElementDrawFragmentContextDirect3D112D context, ElementPenDirect3D112D pen, Ellipse2D ellipse, AngleRange? arc0, AngleRange? arc1, Vector2? translation)
        {
            // The size test uses ten times the diameter, so a radius of (5, 3) tests (100, 60). If
            // the test passes, both pieces are drawn directly; otherwise they go through the
            // polyline path with the translation.
            Vector2 arcSize = (ellipse.Radius * 2) * 10;

            if (context.IsSafeSize(arcSize)) {
                DrawArc(context, pen, ellipse, arc0);
                DrawArc(context, pen, ellipse, arc1);
                return;
            }

            DrawArc(context, pen, ellipse, arc0, translation);
            DrawArc(context, pen, ellipse, arc1, translation);
        }

        #region **** 描画 ****

        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            var               resource = context.GetElementTypeResource<DrawFragmentResource>();
            var               ellipse = _ellipse;
            var               drawsTerm0 = TerminalElementDrawFragmentDirect3D112D.DrawsTerminal(context, _pen, _term0Type, _term0Point, _term0Size);
            // The second terminal is tested only when the first is not drawn, so at most one
            // terminal serves as the translation base.
            var               drawsTerm1 = !drawsTerm0 && TerminalElementDrawFragmentDirect3D112D.DrawsTerminal(context, _pen, _term1Type, _term1Point, _term1Size);
            var               term0Point = _term0Point;
            var               term1Point = _term1Point;
            // A drawn terminal is preferred as the base so a far-off marker that is drawn is brought
            // near the origin.
            var               basePoint = drawsTerm0 ? term0Point : (drawsTerm1 ? term1Point : ellipse.Center);
            Rect2D?           rect = ellipse.RoughBounds;
            var               penFragment = _pen;
            var               restriction = context.GetDrawRestriction(penFragment);
            var               pen = context.CreatePen(penFragment, restriction);

            // Nothing has been pushed yet, so returning here leaves the context untouched.
            if (pen == null) {
                return;
            }

            try {
                // The geometry is shifted by +center while the pushed transform uses -center,
                // which keeps the two offsets paired; a null result pushes nothing and leaves the
                // coordinates unchanged.
                Vector2? center = context.GetSuitableTranslation(basePoint);

                if (center != null) {
                    context.PushTransform(-center.Value);
                    ellipse.Center = ellipse.Center + center.Value;
                    term0Point += center.Value;
                    term1Point += center.Value;
                    if (rect != null) {
                        var translatedRect = rect.Value;
                        translatedRect.Origin = translatedRect.Origin + center.Value;
                        rect = translatedRect;
                    }
                }

                try {
                    // PopClipPair below receives the same rect and terminal types as this call, so
                    // the two must be kept in step.
                    TerminalElementDrawFragmentDirect3D112D.DrawClippedGeometry(context, resource, rect, _term0Type, term0Point, _term0Size, _term0Angle, _term1Type, term1Point, _term1Size, _term1Angle);

                    try {
                        DrawArc(context, pen, ellipse, _arc0Trim, _arc1Trim, center);
                    }
                    finally {
                        // Runs in finally so the clip pair is popped even if the arc throws.
                        TerminalElementDrawFragmentDirect3D112D.PopClipPair(context, rect, _term0Type, _term1Type);
                    }

                    // Terminal pens are drawn after the clip pair is popped but while the
                    // translation is still pushed, using the shifted points.
                    TerminalElementDrawFragmentDirect3D112D.DrawPenIfVisible(context, resource, pen, _term0Type, term0Point, _term0Size, _term0Angle);
                    TerminalElementDrawFragmentDirect3D112D.DrawPenIfVisible(context, resource, pen, _term1Type, term1Point, _term1Size, _term1Angle);
                }
                finally {
                    // The transform is popped only when one was pushed, which keeps push and pop
                    // balanced.
                    if (center != null) {
                        context.PopTransform();
                    }
                }
            }
            finally {
                if (pen != null) {
                    ((IDisposable)pen).Dispose();
                }
            }
        }

        #endregion
    }
}
