/*
 * Draws a polyline that ends in a terminal marker through a Direct3D 11 2D drawing context. Draw
 * turns the stored polyline into a safe polyline and creates a device pen. It may push a
 * translating transform, and then moves the polyline, the marker point and the clip rectangle by
 * the same offset. Inside that transform it sets up an optional clip around the polyline bounds,
 * draws the edges through DrawPolylineEdges, pops the clip, and draws the marker last. The
 * transform is popped in a finally block, and only when it was pushed.
 */
using System;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using ELEMENT_PEN = CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementPenDirect3D112D;
using FLOAT = System.Single;


namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    // 終端付き折れ線フラグメント Direct3D 11 2D 用
    public sealed class TerminalPolylineElementDrawFragmentDirect3D112D : TerminalElementDrawFragmentDirect3D112D
    {
        private readonly ElementPenFragmentDirect3D112D pen;
        private readonly Polyline2D polyline;
        private readonly TerminalType terminalType;
        /// <summary>
        /// Marker position, size and angle, passed to the marker helpers of the base class; the
        /// position is shifted in Draw when a translation applies.
        /// </summary>
        private readonly Vector2 terminalPoint;
        private readonly double terminalSize;
        private readonly double terminalAngle;
        // コンストラクタ
        public TerminalPolylineElementDrawFragmentDirect3D112D(ElementPenFragmentDirect3D112D pen, Polyline2D polyline, TerminalType termType, Vector2 termPoint, double termSize, double termAngle)
        {
            this.pen = pen;
            this.polyline = polyline.Clone();
            terminalType = termType;
            this.terminalPoint = termPoint;
            terminalSize = termSize;
            terminalAngle = termAngle;
        }
        /// <summary>
        /// Draws the edges of a safe polyline. When it carries no edge list, all its points go to
        /// one DrawPolyline call with no culling. Otherwise each edge is drawn as its own line, and
        /// edges whose rough bounds miss the viewport clip rectangle are skipped.
        /// </summary>
        private void DrawPolylineEdges(ElementDrawFragmentContextDirect3D112D context, ELEMENT_PEN elementPen, ElementDrawFragmentContext2D.SafePolyline safePolyline, Vector2? translation)
        {
            Rect2D? clipRect = null;
            if (safePolyline.Edges == null)
            {
                context.DrawPolyline(elementPen, safePolyline.Polyline.Points, false);
                return;
            }
            // The edges were already moved by the translation in Draw, so the viewport clip
            // rectangle is moved by the same offset; without this, edges would be tested against
            // the wrong area and visible ones could be dropped.
            clipRect = context.GetViewportClipRect(pen);
            if (clipRect.HasValue && translation.HasValue)
            {
                Rect2D c = clipRect.Value;
                c.Origin += translation.Value;
                clipRect = c;
            }
            foreach (Line2D line in safePolyline.Edges)
            {
                if (!clipRect.HasValue || line.RoughBounds.IntersectsWith(clipRect.Value))
                {
                    context.DrawLine(elementPen, line);
                }
            }
        }
        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            DrawFragmentResource resource = context.GetElementTypeResource<DrawFragmentResource>();
            Polyline2D polyline = this.polyline;
            // A null safe polyline means nothing is drawn, so the fragment returns before any pen
            // or transform is created.
            ElementDrawFragmentContext2D.SafePolyline safePolyline = context.GetSafePolyline(polyline, pen);
            if (safePolyline == null)
                return;
            // If the marker is drawn, the translation is centred on the marker point rather than the
            // polyline bounds.
            bool drawsTerminal = TerminalElementDrawFragmentDirect3D112D.DrawsTerminal(context, pen, terminalType, this.terminalPoint, terminalSize);
            Vector2 vector2 = this.terminalPoint;
            Vector2 center = drawsTerminal ? vector2 : safePolyline.Bounds.Center;
            // Bounds of the polyline, passed later as the optional clip rectangle; they must be
            // shifted together with the polyline when a translation applies.
            Rect2D? rect2D = new Rect2D?(safePolyline.Bounds);
            DrawRestrictionDirect3D112D restriction = context.GetDrawRestriction(pen);
            using (ELEMENT_PEN elementPen = context.CreatePen(pen, restriction))
            {
                // Without a device pen nothing visible can be drawn; no transform has been pushed
                // yet, so returning here leaves the context's state unchanged.
                if (elementPen == null)
                    return;
                Vector2? suitableTranslation = context.GetSuitableTranslation(center);
                if (suitableTranslation.HasValue)
                {   //描画平行移動
                    // The transform moves by the negative of the offset that is added to the
                    // polyline, the marker point and the clip rectangle, so the two cancel and the
                    // drawn position stays the same.
                    context.PushTransform(-suitableTranslation.Value);
                    safePolyline.Translate(suitableTranslation.Value);
                    vector2 += suitableTranslation.Value;
                    if (rect2D.HasValue)
                    {
                        Rect2D value = rect2D.Value;
                        value.Origin += suitableTranslation.Value;
                        rect2D = new Rect2D?(value);
                    }
                }
                try
                {
                    // The optional clip is set up before the edges are drawn, and PopOptionalClip
                    // in the finally block follows the edges even when drawing fails. The marker
                    // is drawn only after that.
                    TerminalElementDrawFragmentDirect3D112D.DrawWithOptionalClip(context, resource, rect2D, terminalType, vector2, terminalSize, terminalAngle);
                    try
                    {
                        this.DrawPolylineEdges(context, elementPen, safePolyline, suitableTranslation);
                    }
                    finally
                    {
                        TerminalElementDrawFragmentDirect3D112D.PopOptionalClip(context, rect2D, terminalType);
                    }
                    //終端マーカー描画
                    TerminalElementDrawFragmentDirect3D112D.DrawPenIfVisible(context, resource, elementPen, terminalType, vector2, terminalSize, terminalAngle);
                }
                finally
                {
                    // The pop happens only when a transform was pushed, which keeps the context's
                    // transform stack balanced even if drawing throws.
                    if (suitableTranslation.HasValue)
                        context.PopTransform();
                }
            }
        }
    }
}
