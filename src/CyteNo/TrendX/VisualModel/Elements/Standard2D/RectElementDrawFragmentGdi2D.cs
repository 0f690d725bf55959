/*
 * Draws a rectangle with an optional brush and pen. When a matrix is stored, Draw passes it to
 * Rect2D.TransformSuitably, which returns a kind. Kind 0 is drawn here as an axis-aligned
 * rectangle, kind 1 goes to the rotated-rect fragment as a rotated rectangle and kind 2 goes to
 * the polygon fragment as a polygon. The axis-aligned path pushes a translating transform when the
 * context offers one, then creates the brush and pen for the size. It fills and then outlines,
 * opening and closing the eraser once for each step. A rectangle the context does not accept as a
 * safe size is drawn only as pen edges clipped to the viewport.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D;

using System.Drawing;
using System.Drawing.Drawing2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.Graphics.Gdi;

// GDI+ 矩形要素の描画断片 (ブラシ&ペン)
public sealed class RectElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
{
    private readonly ElementBrushFragmentGdi2D? _brush;
    private readonly ElementPenFragmentGdi2D? _pen;
    private readonly Matrix2D? _matrix;
    private readonly Rect2D _rect;

    // GDI+による矩形要素のFragmentDrawを処理するクラスを初期化する
    public RectElementDrawFragmentGdi2D(
        ElementBrushFragmentGdi2D? brush, ElementPenFragmentGdi2D? pen, Matrix2D? matrix,
        Rect2D rect)
    {
        _brush = brush;
        _pen = pen;
        _matrix = matrix;
        _rect = rect;
    }

    // リソースを保持しているかを調べる
    // false: 作り直す必要がある可能性があることを示す
    public override bool KeepResources()
    {
        // With no brush the result stays true; only the brush's answer can turn it false, because
        // the pen is not consulted.
        bool result = true;
        if (_brush != null)
        {
            result &= _brush.KeepResources();
        }
        return result;
    }

    // リソースの保持を解除する
    public override void UnkeepResources()
    {
        if (_brush != null)
        {
            _brush.UnkeepResources();
        }
    }

    // 矩形を描画する
    internal static void DrawRectFragment(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D? brush,
                                  ElementPenFragmentGdi2D? pen, ElementBrushAndPenGdi2D fragmentPair,
                                  Rect2D Rect)
    {
        RectangleF rect = GeometryConverter.ToGdi(Rect);
        Graphics g = context.Graphics;
        // The fill is drawn before the outline, so the pen lands on top of the fill. The brush
        // fragment is dereferenced on the assumption that it is non-null whenever the pair holds a
        // brush.
        if (fragmentPair.Brush != null)
        {
            context.BeginEraser(brush!.IsEraser);
            GraphicsPath? path = null;
            try
            {
                // Brush.Draw receives a factory that builds a rectangle path and a callback that
                // fills with a GDI brush. The path is captured so that the finally block can
                // dispose it.
                fragmentPair.Brush.Draw(context,
                    () =>
                    {
                        path = new GraphicsPath();
                        path.AddRectangle(rect);
                        return path;
                    },
                    brushA =>
                    {
                        g.FillRectangle(brushA, rect);
                    });
            }
            finally
            {
                // path stays null if Brush.Draw never called the factory, so disposal is skipped.
                if (path != null)
                    path.Dispose();
                context.EndEraser();
            }
        }
        if (fragmentPair.Pen != null)
        {
            context.BeginEraser(pen!.IsEraser);
            try
            {
                fragmentPair.Pen.DrawRect(context, rect, true);
            }
            finally
            {
                context.EndEraser();
            }
        }
    }

    // 矩形を描画する
    private void DrawRect(ElementDrawFragmentContextGdi2D context,
        Rect2D Rect, Vector2? translation)
    {
        Vector2 center = Rect.Center, size = Rect.Size;
        DrawRestrictionGdi2D restriction = context.GetDrawRestriction(size) & ~DrawRestrictionGdi2D.SolidPen;
        using ElementBrushAndPenGdi2D? fragmentPair = context.CreateBrushAndPen(_brush, _pen, center, restriction, translation);
        // A null brush-and-pen pair means neither a fill nor an outline is drawn.
        if (fragmentPair == null)
            return;

        // Translation is applied only on this branch. In the clipped-edge branch it is instead
        // passed to DrawClipped.
        if (context.IsSafeSize(size))
        {
            // 画面の原点付近に移動する
            if (translation != null)
                Rect.Origin = Rect.Origin + translation.Value;
            Rect.Regulate();

            DrawRectFragment(context, _brush, _pen, fragmentPair, Rect);
        }
        else
        {
            // 大きすぎる場合はペンで辺だけを表示範囲に切り取って描画する
            if (fragmentPair.Pen == null)
                return;

            // The clip rectangle comes from the context, based on the pen fragment, and each of
            // the four edges is clipped to it and drawn separately.
            Rect2D? clipRect = context.GetViewportClipRect(_pen);
            Line2D[] lines = Rect.Edges;
            for (int l = 0; l < lines.Length; l++)
            {
                Line2D line = lines[l];
                LineElementDrawFragmentGdi2D.DrawClipped(context, clipRect, fragmentPair.Pen, line, translation, false);
            }
        }
    }

    // 矩形を描画する
    private void DrawRect(ElementDrawFragmentContextGdi2D context,
        Rect2D Rect)
    {
        Vector2 center = Rect.Center;
        Matrix2D? translatingMatrix = context.GetSuitableTranslation(center, out Vector2 translation);
        if (translatingMatrix != null)
        {
            // 基準点の座標値が大きすぎる場合は GDI+ のジオメトリ平行移動の性質を
            // 利用して内部での描画操作で発生する誤差を避けようとする
            context.PushTransform(translatingMatrix.Value);
            try
            {
                DrawRect(context, Rect, translation);
            }
            finally
            {
                context.PopTransform();
            }
        }
        else
        {
            DrawRect(context, Rect, null);
        }
    }

    // 図形要素の描画断片を描画する
    public override void Draw(ElementDrawFragmentContextGdi2D context)
    {
        // Without a matrix, kind stays 0 and the untransformed rectangle takes the axis-aligned
        // path.
        int kind = 0;
        Rect2D rect = _rect;
        RotatedRect2D rotatedRect = default;
        Polygon2D polygon = default;
        Matrix2D? nullableMatrix = _matrix;
        if (nullableMatrix != null)
        {
            kind = Rect2D.TransformSuitably(_rect, _matrix!.Value, out rect, out rotatedRect, out polygon);
        }

        // Any kind other than 0, 1 or 2 draws nothing.
        switch (kind)
        {
            case 0:
                DrawRect(context, rect);
                break;
            case 1:
                RotatedRectElementDrawFragmentGdi2D.DrawRotatedRectTranslated(context, _brush, _pen, rotatedRect);
                break;
            case 2:
                PolygonElementDrawFragmentGdi2D.DrawPolygon(context, _brush, _pen, polygon);
                break;
        }
    }
}
