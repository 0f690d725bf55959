/*
 * Fills and outlines one rectangle on the Direct3D 11 2D device. It builds a brush-and-pen for the
 * rectangle's center and may push a negated translation while shifting the rectangle by the same
 * amount. It then draws through the context, pops the transform and disposes the brush-and-pen in
 * nested finally blocks.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

#region 矩形描画フラグメント

internal sealed class RectBrushPenFragmentDirect3D11 :
    ElementDrawFragmentDirect3D112D {

    private readonly ElementBrushFragmentDirect3D112D brushFragment;
    private readonly ElementPenFragmentDirect3D112D penFragment;
    private readonly Rect2D rect;

    public RectBrushPenFragmentDirect3D11(
        ElementBrushFragmentDirect3D112D _brushFragment,
        ElementPenFragmentDirect3D112D _penFragment,
        Rect2D _rect) {
        this.brushFragment = _brushFragment;
        this.penFragment = _penFragment;
        this.rect = _rect;
    }

    public override void Draw(ElementDrawFragmentContextDirect3D112D _context) {

        Rect2D rect = this.rect;
        Vector2 center = rect.Center;
        Vector2? translation = _context.GetSuitableTranslation(center);

        ElementBrushAndPenDirect3D112D brushAndPen =
            _context.CreateBrushAndPen(
                this.brushFragment,
                this.penFragment,
                center,
                translation);

        // Returning here leaves the transform stack untouched, because nothing has been pushed
        // yet.
        if (brushAndPen == null) {
            return;
        }

        try {

            if (translation != null) {
                _context.PushTransform(-(translation.Value));

                Vector2 translation2 = translation.Value;
                rect.Origin += translation2;
            }

            // Popping only when a translation was pushed keeps the transform stack balanced, even
            // if DrawRect throws.
            try {
                _context.DrawRect(brushAndPen, rect);

            } finally {
                if (translation != null) {
                    _context.PopTransform();
                }
            }

        } finally {
            ((IDisposable)brushAndPen)?.Dispose();
        }
    }
}

#endregion
