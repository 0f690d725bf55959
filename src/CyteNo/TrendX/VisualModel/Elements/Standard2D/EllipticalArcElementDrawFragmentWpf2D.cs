/*
 * Draws a stored elliptical arc as a stroke-only outline through a WPF drawing context. Draw
 * applies the optional shape matrix to the arc and passes it to DrawArcWithTransform. That method
 * asks the context for a translation near the arc's center; when one is returned, it pushes the
 * transform, draws with the arc shifted by that translation, and pops the transform again. DrawArc
 * creates a pen restricted by the arc's diameter. It then draws the arc as one WPF geometry, or
 * falls back to DrawArcSegments when the context reports the size as unsafe.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System.Windows;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
#region 橢圓弧

public sealed class EllipticalArcElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D {

#region 欄位

/// <summary>画筆。</summary>
private readonly ElementPenFragmentWpf2D _pen;
/// <summary>矩陣。</summary>
private readonly Matrix2D? _matrix;
/// <summary>橢圓弧。</summary>
private readonly EllipticalArc2D _ellipticalArc;

#endregion

#region 建構函式

/// <summary>以指定值初期化本物件內容。
///
/// <para>構成值<paramref name="ellipticalArc"/>會被真正之物件參考到。</para></summary>
/// <param name="pen">構成<see cref="ElementDrawFragmentWpf2D"/>物件之<b>ElementPenFragmentWpf2D</b>物件,
/// 如無則爲null。</param>
/// <param name="matrix">形狀轉換矩陣。</param>
/// <param name="ellipticalArc">構成本物件之<b>EllipticalArc2D</b>物件,
/// 如無則爲null。</param>
public EllipticalArcElementDrawFragmentWpf2D(ElementPenFragmentWpf2D pen, Matrix2D? matrix, EllipticalArc2D
ellipticalArc) {
//画筆
_pen = pen;
//矩陣
_matrix = matrix;
//橢圓弧
_ellipticalArc = ellipticalArc;
}

#endregion

/// <summary>
/// Approximates the arc by a polyline whose division count comes from pseudoDifference. Each edge
/// is then passed to LineElementDrawFragmentWpf2D.ClipAndDrawLine with the viewport clip rectangle
/// and the translation, so an arc too large for one geometry is still drawn piece by piece.
/// </summary>
internal static void DrawArcSegments(ElementDrawFragmentContextWpf2D context,
        Rect2D? viewportClipRect, double pseudoDifference, ElementPenWpf2D pen,
        EllipticalArc2D ellipticalArc, Vector2? translation) {
//偽圆圈之分割數
var divisionCount = ellipticalArc.GetPseudoDivisionCount(pseudoDifference);

//偽圆圈之折線
var pseudoPolyline = ellipticalArc.GetPseudoPolyline(divisionCount);

//依次畫出折線之各線段
foreach (var line in pseudoPolyline.Edges)
LineElementDrawFragmentWpf2D.ClipAndDrawLine(context, viewportClipRect, pen, line, translation, true);
}

/// <summary>
/// The pen restriction is derived from the diameter, Radius * 2, and NullBrush is cleared from it
/// before the pen is created; if CreatePen yields no pen, nothing is drawn.
/// </summary>
private static void DrawArc(ElementDrawFragmentContextWpf2D context, ElementPenFragmentWpf2D penFragment,
  EllipticalArc2D ellipticalArc, Vector2? translation) {
//範圍之大小
var size = ellipticalArc.Radius * 2d;

//畫筆之截切矩陣
var drawLinePenRestriction = context.GetDrawRestriction(size);

//消除畫筆之渐变,影
drawLinePenRestriction &= ~DrawRestrictionWpf2D.NullBrush;

//建台新畫筆
var pen = context.CreatePen(penFragment, drawLinePenRestriction);

//如無畫筆的情況
if (pen == null) return; //跳過

var drawingContext = context.DrawingContext;

//如範圍之大小不安全的情況,以線段畫出
if (!context.IsSafeSize(size)) {
// The context is cast to its 2D base to get the viewport clip rectangle for this pen and the
// pseudo difference. The translation is handed on to the segments instead of being applied to the
// center.
DrawArcSegments(context,
        ((ElementDrawFragmentContext2D)context).GetViewportClipRect((ElementPenFragment2D)penFragment),
        ((ElementDrawFragmentContext2D)context).PseudoDifference, pen, ellipticalArc, translation);
// Returning here skips the center shift below, because the segment path already received the
// translation.
return;
}

//如有平移值的情況
if (translation.HasValue)
ellipticalArc.Center = ellipticalArc.Center + translation.Value;

// The center has already been shifted by the translation, so this geometry lies in the coordinate
// system of any transform pushed by DrawArcWithTransform.
var geometry = ellipticalArc.GetWindowsGeometry();

// The geometry is stroked with the pen passed to the callback and a null brush, so the arc is
// never filled.
pen.Draw(context, p => drawingContext.DrawGeometry(null, p, geometry));
}

internal static void DrawArcWithTransform(ElementDrawFragmentContextWpf2D context,
        ElementPenFragmentWpf2D pen, EllipticalArc2D ellipticalArc) {
//取得重心位置
var center = ellipticalArc.Center;

//適合的轉换矩陣
Vector2 translation;
// The out translation is only used when a matrix is returned; otherwise the arc is drawn
// untranslated.
var matrix = context.GetSuitableTranslation(center, out translation);

//如取得適合的轉换矩陣之情況
if (matrix.HasValue) {
//矩陣座標系
context.PushTransform(matrix.Value);
// The finally block keeps PushTransform and PopTransform balanced even if drawing throws.
try {
DrawArc(context, pen, ellipticalArc, translation);
} finally {
//回復壓入之轉换行列
context.PopTransform();
}
} else DrawArc(context, pen, ellipticalArc, null);
}

#region ElementDrawFragmentWpf2D 成員

/// <summary>畫出要素的片段。</summary>
/// <param name="context"><b>ElementDrawFragmentContextWpf2D</b>物件。</param>
public override void Draw(ElementDrawFragmentContextWpf2D context) {
//橢圓弧
var ellipticalArc = _ellipticalArc;

//形狀轉換矩陣
var matrix = _matrix;

//如有形狀轉換矩陣的情況
if (matrix != null) {
//形狀轉換
ellipticalArc.Transform(_matrix.Value);
}

// The arc passed here has had the shape matrix applied when one is present.
DrawArcWithTransform(context, _pen, ellipticalArc);
}
#endregion
}

#endregion
}
