/*
 * Draws a line element made of up to two segments, with a terminal marker at each end. Draw first
 * reduces each segment to a safe line through the context. It takes the base point from a drawn
 * terminal or a safe line, and unites the safe lines' bounds into the clip rect. It then follows a
 * fixed order: translate, draw clipped terminal geometry, draw the lines, pop the clip pair, draw
 * terminal pens, pop the transform and dispose the pen.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class TerminalLineElementDrawFragmentDirect3D112D : TerminalElementDrawFragmentDirect3D112D
    {
        private readonly ElementPenFragmentDirect3D112D                  _pen;
        /// <summary>
        /// Optional segments; a null entry is never passed to GetSafeLine.
        /// </summary>
        private readonly Line2D?                                         _line0;
        private readonly Line2D?                                         _line1;
        private readonly TerminalType                                    _term0Type;
        private readonly TerminalType                                    _term1Type;
        private readonly Vector2                                         _term0Point;
        private readonly Vector2                                         _term1Point;
        private readonly double                                          _term0Size;
        private readonly double                                          _term1Size;
        private readonly double                                          _term0Angle;
        private readonly double                                          _term1Angle;

        public TerminalLineElementDrawFragmentDirect3D112D(ElementPenFragmentDirect3D112D pen, Line2D? line0, Line2D? line1, TerminalType term0Type, Vector2 term0Point, double term0Size, double term0Angle, TerminalType term1Type, Vector2 term1Point, double term1Size, double term1Angle)
        {
            _pen       = pen;
            _line0     = line0;
            _line1     = line1;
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
        /// Draws each non-null line with the same pen; a null argument marks a segment that is
        /// absent or was not made safe.
        /// </summary>
        private static void DrawLines(ElementDrawFragmentContextDirect3D112D context, ElementPenDirect3D112D pen, Line2D? line0, Line2D? line1)
        {
            if (line0 != null) {
                context.DrawLine(pen, line0.Value);
            }

            if (line1 != null) {
                context.DrawLine(pen, line1.Value);
            }
        }

        #region **** 描画 ****

        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            var               resource = context.GetElementTypeResource<DrawFragmentResource>();
            // When GetSafeLine returns null, that segment has nothing to draw.
            var               safeLine0 = (_line0 == null) ? null : context.GetSafeLine(_line0.Value, _pen);
            var               safeLine1 = (_line1 == null) ? null : context.GetSafeLine(_line1.Value, _pen);
            // Unwrapped values used for arithmetic. When the safe line is null this holds the
            // default value, which is still shifted later but never drawn, because the nullable
            // checks decide what reaches DrawLines.
            var               line0 = safeLine0.GetValueOrDefault();
            var               line1 = safeLine1.GetValueOrDefault();
            var               drawsTerm0 = TerminalElementDrawFragmentDirect3D112D.DrawsTerminal(context, _pen, _term0Type, _term0Point, _term0Size);
            // The second terminal is tested only when the first is not drawn, so at most one
            // terminal serves as the translation base.
            var               drawsTerm1 = !drawsTerm0 && TerminalElementDrawFragmentDirect3D112D.DrawsTerminal(context, _pen, _term1Type, _term1Point, _term1Size);
            var               term0Point = _term0Point;
            var               term1Point = _term1Point;
            Vector2           basePoint;
            Rect2D?           rect = null;

            // A drawn terminal is preferred as the base; otherwise the center of the first safe
            // line is used.
            if (drawsTerm0) {
                basePoint = term0Point;
            }
            else if (drawsTerm1) {
                basePoint = term1Point;
            }
            else if (safeLine0 != null) {
                basePoint = line0.Center;
            }
            else if (safeLine1 != null) {
                basePoint = line1.Center;
            }
            else {
                // With no drawn terminal and no drawable line there is nothing to draw.
                return;
            }

            // Bounds cover only the safe lines: both united, one alone, or null when neither is
            // safe, which happens only when a drawn terminal supplied the base point.
            if (safeLine0 != null) {
                rect = (safeLine1 != null) ? Rect2D.Unite(line0.RoughBounds, line1.RoughBounds) : line0.RoughBounds;
            }
            else if (safeLine1 != null) {
                rect = line1.RoughBounds;
            }

            var               penFragment = _pen;
            var               restriction = context.GetDrawRestriction(penFragment);
            var               pen = context.CreatePen(penFragment, restriction);

            // Returning before the try means no transform has been pushed and no pen needs
            // disposing.
            if (pen == null) {
                return;
            }

            try {
                // Lines and terminal points are shifted by +center while -center is pushed, so the
                // two offsets stay paired; a null result pushes nothing.
                Vector2? center = context.GetSuitableTranslation(basePoint);

                if (center != null) {
                    context.PushTransform(-center.Value);
                    line0.Origin = line0.Origin + center.Value;
                    line1.Origin = line1.Origin + center.Value;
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
                        DrawLines(context, pen, (safeLine0 == null) ? (Line2D?)null : line0, (safeLine1 == null) ? (Line2D?)null : line1);
                    }
                    finally {
                        // Runs in finally so the clip pair is popped even if line drawing throws.
                        TerminalElementDrawFragmentDirect3D112D.PopClipPair(context, rect, _term0Type, _term1Type);
                    }

                    // Terminal pens are drawn after the clip pair is popped, using the shifted
                    // terminal points.
                    TerminalElementDrawFragmentDirect3D112D.DrawPenIfVisible(context, resource, pen, _term0Type, term0Point, _term0Size, _term0Angle);
                    TerminalElementDrawFragmentDirect3D112D.DrawPenIfVisible(context, resource, pen, _term1Type, term1Point, _term1Size, _term1Angle);
                }
                finally {
                    // The transform is popped only when one was pushed.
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
