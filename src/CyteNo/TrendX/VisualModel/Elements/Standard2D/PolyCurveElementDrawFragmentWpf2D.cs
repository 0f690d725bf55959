/*
 * Draws a stored poly-curve made of lines, arcs, elliptical arcs and Bezier pieces onto a WPF
 * drawing context, using a pen built from a pen fragment. Draw clones the stored curve and applies
 * the optional matrix. It then uses the curve's rough bounds to ask the context for a translation
 * and a transform to push, and DrawWithPen builds the pen before DrawPolyCurve chooses a path. If
 * the context calls the curve's size unsafe, the curve goes piece by piece through
 * DrawSegmentsClipped, which culls against the viewport clip. Otherwise the curve is drawn per
 * edge through DrawSegments when the context reports dash caps for the pen fragment, and as one
 * WPF geometry when it does not.
 */
using System.Collections.Generic;

using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using System.Windows.Media;
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class PolyCurveElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
    {
        /// <summary>
        /// Pen description handed to the context to build the WPF pen, to find the viewport clip
        /// rectangle and to check for dash caps.
        /// </summary>
        private readonly ElementPenFragmentWpf2D penFragment;

        /// <summary>
        /// Optional matrix applied to the cloned curve at the start of each Draw; null leaves the
        /// stored coordinates as they are.
        /// </summary>
        private readonly Matrix2D? matrix;

        private readonly PolyCurve2D polyCurve;

        public PolyCurveElementDrawFragmentWpf2D(ElementPenFragmentWpf2D pen, Matrix2D? matrix, PolyCurve2D polyCurve)
        {
            // The curve is cloned so later changes to the caller's instance do not reach this
            // fragment; Draw transforms and shifts a further copy made for each call.
            this.penFragment = pen; this.matrix = matrix; this.polyCurve = polyCurve.Clone(); 
        }


        /// <summary>
        /// Draws each segment separately, first shifting it when a translation is given. Lines go
        /// through the pen's line drawing. Arcs, elliptical arcs and Beziers become WPF geometries
        /// stroked through the pen's callback. Objects of any other type are passed over and not
        /// drawn. The shift is written into the segment objects themselves, not into copies made
        /// here.
        /// </summary>
        internal static void DrawSegments(
            ElementDrawFragmentContextWpf2D context, 
            ElementPenFragmentWpf2D penFragment, 
            ElementPenWpf2D pen, 
            IEnumerable<object> segments, 
            Vector2? translation)
        { 
            var drawingContext = context.DrawingContext; 
            foreach (object segment in segments) { 
                if (segment is Line2D) { 
                    var line = (Line2D)segment; 
                    _ = line.RoughBounds; 
                    if (translation.HasValue) {
                        line.Origin = line.Origin + translation.Value; }
                    pen.DrawLine(context, line, true, (DrawingContext)null); 
                } else 
                if (segment is Arc2D) { 
                    var arc = (Arc2D)segment; 
                    _ = arc.RoughBounds; 
                    if (translation.HasValue) {
                        arc.Center = arc.Center + translation.Value; }
                    var arcGeometry = arc.GetWindowsGeometry();
                    // The callback receives the WPF pen that the pen object supplies, and the null
                    // brush means the geometry is stroked but never filled.
                    pen.Draw(context, new ElementPenWpf2D.DrawGeometry(wpfPen => drawingContext.DrawGeometry(null, wpfPen, arcGeometry))); 
                } else 
                if (segment is EllipticalArc2D) { 
                    var ellipticalArc = (EllipticalArc2D)segment; 
                    _ = ellipticalArc.RoughBounds; 
                    if (translation.HasValue) {
                        ellipticalArc.Center = ellipticalArc.Center + translation.Value; }
                    var ellipticalArcGeometry = ellipticalArc.GetWindowsGeometry();
                    pen.Draw(context, new ElementPenWpf2D.DrawGeometry(wpfPen => drawingContext.DrawGeometry(null, wpfPen, ellipticalArcGeometry))); 
                } else 
                if (segment is Bezier2D) { 
                    var bezier = (Bezier2D)segment; 
                    _ = bezier.RoughBounds; 
                    if (translation.HasValue) {
                        bezier.Origin = bezier.Origin + translation.Value; }
                    var bezierGeometry = bezier.GetWindowsGeometry();
                    pen.Draw(context, new ElementPenWpf2D.DrawGeometry(wpfPen => drawingContext.DrawGeometry(null, wpfPen, bezierGeometry))); }}} 
        /// <summary>
        /// Draws each segment separately for curves whose overall size is unsafe. A segment whose
        /// rough bounds miss the clip rectangle is skipped, and nothing is skipped when there is no
        /// clip rectangle. A segment whose own bounds are still an unsafe size goes to the matching
        /// single-shape helper with the translation still pending. Any other segment is shifted and
        /// drawn whole, as in DrawSegments.
        /// </summary>
        internal static void DrawSegmentsClipped(
            ElementDrawFragmentContextWpf2D context, 
            ElementPenFragmentWpf2D penFragment, 
            ElementPenWpf2D pen, 
            IEnumerable<object> segments, 
            Vector2? translation)
        { 
            var drawingContext = context.DrawingContext; 
            // Null when the context gives no clip for this pen fragment, which switches off the
            // culling tests below.
            var clipRect = context.GetViewportClipRect(penFragment);
            // Read once for the loop; only the elliptical arc helper uses it.
            var pseudoDifference = context.PseudoDifference;
            foreach (object segment in segments) { 
                if (segment is Line2D) { 
                    var line = (Line2D)segment; 
                    // Bounds are read before any translation is added, so both the intersection
                    // test and the size check use the unshifted segment.
                    var lineBounds = line.RoughBounds; 
                    if (clipRect.HasValue) { 
                        if (!clipRect.Value.IntersectsWith(lineBounds)) {
                            continue;
                            }}
                    if (!context.IsSafeSize(lineBounds.Size)) {
                        // The line is passed unshifted, and the helper receives the translation
                        // separately.
                        LineElementDrawFragmentWpf2D.ClipAndDrawLine(context, clipRect, pen, line, translation, false);
                    } else {
                        if (translation.HasValue) {
                            line.Origin = line.Origin + translation.Value; }
                        pen.DrawLine(context, line, true, (DrawingContext)null); }} else 
                if (segment is Bezier2D) { 
                    var bezier = (Bezier2D)segment; 
                    var bezierBounds = bezier.RoughBounds; 
                    if (clipRect.HasValue) { 
                        if (!clipRect.Value.IntersectsWith(bezierBounds)) {
                            continue;
                            }}
                    if (!context.IsSafeSize(bezierBounds.Size)) {
                        BezierElementDrawFragmentWpf2D.DrawFlattenedBezier(context, clipRect, pen, bezier, translation);
                    } else {
                        if (translation.HasValue) {
                            bezier.Origin = bezier.Origin + translation.Value; }
                        var bezierGeometry = bezier.GetWindowsGeometry();
                        pen.Draw(context, new ElementPenWpf2D.DrawGeometry(wpfPen => drawingContext.DrawGeometry(null, wpfPen, bezierGeometry))); }} else 
                if (segment is Arc2D) { 
                    var arc = (Arc2D)segment; 
                    var arcBounds = arc.RoughBounds; 
                    if (clipRect.HasValue) { 
                        if (!clipRect.Value.IntersectsWith(arcBounds)) {
                            continue;
                            }}
                    if (!context.IsSafeSize(arcBounds.Size)) {
                        ArcElementDrawFragmentWpf2D.DrawClipped(context, clipRect, pen, arc, translation); 
                    } else {
                        if (translation.HasValue) {
                            arc.Center = arc.Center + translation.Value; }
                        var arcGeometry = arc.GetWindowsGeometry();
                        pen.Draw(context, new ElementPenWpf2D.DrawGeometry(wpfPen => drawingContext.DrawGeometry(null, wpfPen, arcGeometry))); }} else 
                if (segment is EllipticalArc2D) { 
                    var ellipticalArc = (EllipticalArc2D)segment; 
                    var ellipticalArcBounds = ellipticalArc.RoughBounds; 
                    if (clipRect.HasValue) { 
                        if (!clipRect.Value.IntersectsWith(ellipticalArcBounds)) {
                            continue;
                            }}
                    if (!context.IsSafeSize(ellipticalArcBounds.Size)) {
                        EllipticalArcElementDrawFragmentWpf2D.DrawArcSegments(context, clipRect, pseudoDifference, pen, ellipticalArc, translation);
                    } else {
                        if (translation.HasValue) {
                            ellipticalArc.Center = ellipticalArc.Center + translation.Value; }
                        var ellipticalArcGeometry = ellipticalArc.GetWindowsGeometry();
                        pen.Draw(context, new ElementPenWpf2D.DrawGeometry(wpfPen => drawingContext.DrawGeometry(null, wpfPen, ellipticalArcGeometry)));}}}} 
        /// <summary>
        /// Draws one curve with a pen that is already built. An unsafe overall size sends the edges
        /// to DrawSegmentsClipped with the translation still pending. Otherwise the translation is
        /// added to every point in place before the curve is drawn per edge or as one geometry.
        /// </summary>
        private static void DrawPolyCurve(
            ElementDrawFragmentContextWpf2D context, 
            ElementPenFragmentWpf2D penFragment, 
            ElementPenWpf2D pen, 
            PolyCurve2D curve, 
            Vector2 size, 
            Vector2? translation)
        { 
            var drawingContext = context.DrawingContext;
            if (!context.IsSafeSize(size)) { 
                DrawSegmentsClipped(context, penFragment, pen, curve.Edges, translation);
                return; }
            if (translation.HasValue) { 
                var points = curve.Points;
                var index = 0; 
                while (index < points.Length) { 
                    // For example, a position of (1005, 2010) with a translation of (-1000, -2000)
                    // becomes (5, 10).
                    ref PolyCurvePoint2D point = ref points[index++];
                    point.Position = point.Position + translation.Value; }}
            if (context.CapsDashStyle(penFragment)) {
                // No translation is passed here, because the points were already shifted above.
                DrawSegments(context, penFragment, pen, curve.Edges, null);
            } else {
                // One geometry for the whole curve, stroked without fill.
                var geometry = curve.GetWindowsGeometry();
                pen.Draw(context, new ElementPenWpf2D.DrawGeometry(wpfPen => drawingContext.DrawGeometry(null, wpfPen, geometry)));}} 
        /// <summary>
        /// Builds the WPF pen under the restriction the context gives for the curve's size. Nothing
        /// is drawn when the context returns no pen.
        /// </summary>
        private void DrawWithPen(
            ElementDrawFragmentContextWpf2D context, 
            PolyCurve2D curve, 
            Vector2 size, 
            Vector2? translation)
        { 
            // The no-draw flag is cleared so the size-based restriction never suppresses the pen
            // itself. Other restrictions still apply.
            var restriction = context.GetDrawRestriction(size);
            restriction &= ~DrawRestrictionWpf2D.NoDraw;
            var pen = context.CreatePen(this.penFragment, restriction);
            if (pen == null) {
                return;}
            DrawPolyCurve(context, this.penFragment, pen, curve, size, translation); }
        /// <summary>
        /// Returns without drawing when the stored point array is null or has fewer than two
        /// points.
        /// </summary>
        public override void Draw(ElementDrawFragmentContextWpf2D context)
        { 
            var points = this.polyCurve.Points;
            if (points == null) {
                return;}
            if (points.Length < 2) {
                return;}
            var curve = this.polyCurve.Clone();
            if (this.matrix.HasValue) {
                curve.Transform(this.matrix.Value);}
            // Bounds are taken after the matrix, so they describe the coordinates actually drawn.
            // Their center chooses the translation, and their size chooses both the pen
            // restriction and the clipped or direct path.
            var bounds = curve.RoughBounds;
            var center = bounds.Center;
            var size = bounds.Size; 
            Vector2 translation;
            // The translation filled in here is used only when a transform comes back. Without
            // one, null is passed on and the curve is drawn at its own coordinates.
            var transform = context.GetSuitableTranslation(center, out translation);
            if (transform.HasValue) {
                context.PushTransform(transform.Value);
                try { 
                    this.DrawWithPen(context, curve, size, translation);
                }
                finally {
                    // The finally block keeps the push and the pop paired even if drawing throws,
                    // so later drawing on the context does not inherit this transform.
                    context.PopTransform(); }
            } else {
                this.DrawWithPen(context, curve, size, null); }}} }
