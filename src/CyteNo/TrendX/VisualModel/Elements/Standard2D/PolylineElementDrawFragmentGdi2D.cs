/*
 * Draws a polyline, optionally transformed by a stored matrix, through a GDI+ fragment context.
 * Draw transforms a copy of the stored polyline and asks the context for a safe version. When the
 * context offers a translation for the bounds center, Draw pushes that transform and the points
 * are shifted by the matching translation before drawing. DrawPolyline creates a pen suited to the
 * size and brackets drawing with BeginEraser and EndEraser. DrawPolylinePoints draws either the
 * whole point list in one call or each supplied edge separately.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D;

using System.Drawing;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Graphics.Gdi;

// GDI+ 図形要素の描画断片 (ポリライン)
public sealed class PolylineElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
{
    private readonly ElementPenFragmentGdi2D _pen;
    private readonly Matrix2D? _matrix;
    private readonly Polyline2D _polyline;

    public PolylineElementDrawFragmentGdi2D(
        ElementPenFragmentGdi2D pen, Matrix2D? matrix, Polyline2D polyline)
    {
        _pen = pen;
        _matrix = matrix;
        // The stored polyline is a clone, so later changes to the caller's instance do not reach
        // this fragment.
        _polyline = polyline.Clone();
    }

    // ポリラインを描画する
    internal static void DrawPolylinePoints(
        ElementDrawFragmentContextGdi2D context, ElementPenGdi2D pen, ElementDrawFragmentContext2D.SafePolyline safePolyline)
    {
        Graphics g = context.Graphics;
        if (safePolyline.Edges == null)
        {
            // With no edges, every point is converted to a GDI PointF and the list is drawn in a
            // single DrawPolyline call.
            PointF[] points = safePolyline.Polyline.Points.Select(ToPointF).ToArray();
            pen.DrawPolyline(context, points, false, true);
        }
        else
        {
            // When the context supplied edges, each edge is drawn as its own line through the line
            // fragment helper, so the segments are not joined into one path.
            Line2D[] lines = safePolyline.Edges;
            for (int l = 0; l < lines.Length; l++)
            {
                Line2D line = lines[l];
                LineElementDrawFragmentGdi2D.DrawLine(context, pen, line);
            }
        }
    }

    // ポリラインを描画する
    private void DrawPolyline(ElementDrawFragmentContextGdi2D context,
            ElementDrawFragmentContext2D.SafePolyline safePolyline, Vector2 normalizedSize, Vector2? translation)
    {
        // A translation is passed only while Draw has pushed the matching translating transform,
        // so the points are shifted to agree with it.
        if (translation != null)
            safePolyline.Translate(translation.Value);

        // できるだけ DC を使わない
        using ElementPenGdi2D? pen = context.CreatePen(_pen, context.GetDrawRestriction(normalizedSize) & ~DrawRestrictionGdi2D.SolidPen);
        // A null pen ends drawing before BeginEraser, so no eraser state is left open.
        if (pen == null)
            return;

        // The finally block pairs EndEraser with BeginEraser even if drawing throws.
        context.BeginEraser(_pen.IsEraser);
        try
        {
            DrawPolylinePoints(context, pen, safePolyline);
        }
        finally
        {
            context.EndEraser();
        }
    }

    public override void Draw(ElementDrawFragmentContextGdi2D context)
    {
        // The copy is transformed instead of the stored polyline, so repeated Draw calls do not
        // apply the matrix again and again. Without a matrix the stored instance is used as is.
        Polyline2D polyline = _matrix != null ? _polyline.Clone() : _polyline;
        if (_matrix != null)
            polyline.Transform(_matrix.Value);

        ElementDrawFragmentContext2D.SafePolyline safePolyline = context.GetSafePolyline(polyline, _pen);
        // A null safe polyline means nothing is drawn.
        if (safePolyline == null)
            return;

        Rect2D bounds = safePolyline.Bounds;
        Vector2 center = bounds.Center;
        // The bounds size is what GetDrawRestriction later uses to choose how the pen is
        // restricted.
        Vector2 normalizedSize = bounds.Size;

        Matrix2D? translatingMatrix = context.GetSuitableTranslation(center, out Vector2 translation);
        if (translatingMatrix != null)
        {
            // 基準点の座標値が大きすぎる場合は GDI+ のジオメトリ平行移動の性質を
            // 利用して内部での描画操作で発生する誤差を避けようとする
            context.PushTransform(translatingMatrix.Value);
            try
            {
                DrawPolyline(context, safePolyline, normalizedSize, translation);
            }
            finally
            {
                // Popping in finally keeps the context's transform stack balanced when drawing
                // throws.
                context.PopTransform();
            }
        }
        else
        {
            DrawPolyline(context, safePolyline, normalizedSize, null);
        }
    }

    private static PointF ToPointF(Vector2 point)
    {
        return GeometryConverter.ToGdi(point);
    }
}
