/*
 * Fills and strokes a polygon through a WPF drawing context. Draw applies the optional matrix to a
 * copy of the stored polygon and calls DrawPolygon. DrawPolygon asks the context for a safe
 * polyline and its bounds, then takes a translation near the bounds center and pushes the matching
 * transform around drawing. The middle Draw shifts the safe polyline and creates a brush and pen
 * restricted by the bounds size. The innermost Draw then decides how the polygon's fill and
 * outline are drawn.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
#region 多角形

public sealed class PolygonElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D {

#region 欄位

/// <summary>画刷。</summary>
private readonly ElementBrushFragmentWpf2D _brush;

/// <summary>画筆。</summary>
private readonly ElementPenFragmentWpf2D _pen;

/// <summary>矩陣。</summary>
private readonly Matrix2D? _matrix;

/// <summary>多角形。</summary>
private readonly Polygon2D _polygon;
#endregion

#region 建構函式

/// <summary>以指定值初期化本物件內容。</summary>
/// <param name="brush">構成<see cref="ElementDrawFragmentWpf2D"/>物件之<b>ElementBrushFragmentWpf2D</b>物件,
/// 如無則爲null。</param>
/// <param name="pen">構成<see cref="ElementDrawFragmentWpf2D"/>物件之<b>ElementPenFragmentWpf2D</b>物件,
/// 如無則爲null。</param>
/// <param name="matrix">形狀轉換矩陣。</param>
/// <param name="polygon">構成本物件之<b>Polygon2D</b>物件。</param>
public PolygonElementDrawFragmentWpf2D(ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen, Matrix2D?
  matrix, Polygon2D polygon) {
this._brush = brush;
this._pen = pen;
this._matrix = matrix;
// Cloned so that later changes to the caller's instance do not affect this fragment.
this._polygon = polygon.Clone();
}

#endregion

/// <summary>
/// There are three cases. When Edges is null and the dash style needs no special handling, one
/// DrawGeometry call fills and strokes. When Edges is null but the dash style does need handling,
/// the fill is drawn as geometry and the outline through DrawPolyline. When Edges is set, only
/// those edges are stroked and nothing is filled.
/// </summary>
private static void Draw(ElementDrawFragmentContextWpf2D context, ElementBrushAndPenWpf2D brushAndPen,
ElementDrawFragmentContext2D.SafePolyline safePolyline) {
var drawingContext = context.DrawingContext;

//如無添加之邊緣的情況
if (safePolyline.Edges == null) {
//如畫筆之虛線樣式無須特別處理的情況
if (!context.CapsDashStyle(brushAndPen.Pen)) {
//畫多角形
var geometry = safePolyline.Polygon.GetWindowsGeometry();
brushAndPen.Draw(context, (b, p) => drawingContext.DrawGeometry(b, p, geometry));
// This return keeps the separate fill and outline path below from drawing the polygon a second
// time.
return;
}

//如有画刷的情況
if (brushAndPen.Brush != null) {
//塗多角形
var fillGeometry = safePolyline.Polygon.GetWindowsGeometry();
// The fill is drawn with a null pen, so the dashed outline comes only from the DrawPolyline call
// that follows.
brushAndPen.Brush.Draw(context, b => drawingContext.DrawGeometry(b, null, fillGeometry));
}

//如有画筆的情況,畫多角形之邊緣
if (brushAndPen.Pen != null)
brushAndPen.Pen.DrawPolyline(context, safePolyline.Polygon.Points, true, true, null);
} else {
//如無画筆的情況
if (brushAndPen.Pen == null) return;

//添加之邊緣
var additionEdges = safePolyline.Edges;

//添加邊緣順序
var edgeOrder = 0;

//依次處理添加之邊緣順序項目
for (; edgeOrder < additionEdges.Length; edgeOrder++) {
//线段
var line = additionEdges[edgeOrder];

//畫出線段
brushAndPen.Pen.DrawLine(context, line, true, null);
}
}
}

/// <summary>
/// The safe polyline is moved by the translation, while CreateBrushAndPen receives the unshifted
/// bounds center together with the translation itself.
/// </summary>
private static void Draw(ElementDrawFragmentContextWpf2D context, ElementBrushFragmentWpf2D brush,
  ElementPenFragmentWpf2D pen, ElementDrawFragmentContext2D.SafePolyline safePolyline, Vector2 boundsCenter,
  Vector2 boundsSize, Vector2? translation) {
//如有平移值的情況,以安全偏移移動座標
if (translation != null) safePolyline.Translate(translation.Value);

//重心
var center = boundsCenter;

//畫筆之截切矩陣
var penRestriction = context.GetDrawRestriction(boundsSize);

//消除畫筆之渐变,影
penRestriction &= ~DrawRestrictionWpf2D.NullBrush;

//建台新畫刷及畫筆
var brushAndPen = context.CreateBrushAndPen(brush, pen, center, penRestriction, translation);

//如無畫刷及畫筆的情況
if (brushAndPen == null) return;

//畫出
Draw(context, brushAndPen, safePolyline);
}

/// <summary>
/// When GetSafePolyline returns null, nothing is drawn and no transform is pushed.
/// </summary>
internal static void DrawPolygon(ElementDrawFragmentContextWpf2D context, ElementBrushFragmentWpf2D brush,
  ElementPenFragmentWpf2D pen, Polygon2D polygon) {
//多角形之安全偏移
var safePolyline = context.GetSafePolyline(polygon, pen);

//如無範圍的情況
if (safePolyline == null) return; //結束處理

//要素之範圍
var bounds = safePolyline.Bounds;

//重心
var boundsCenter = bounds.Center;

//範圍之大小
var boundsSize = bounds.Size;

//平移值
Vector2 translation;
//適合的轉換矩陣
var matrix = context.GetSuitableTranslation(boundsCenter, out translation);

//如有適合的轉換矩陣的情況
if (matrix != null) {
//矩陣座標系
context.PushTransform(matrix.Value);
// The finally block keeps the transform stack balanced if drawing throws.
try {
Draw(context, brush, pen, safePolyline, boundsCenter, boundsSize, translation);
} finally {
//回復壓入之轉换行列
context.PopTransform();
}
} else Draw(context, brush, pen, safePolyline, boundsCenter, boundsSize, null);
}

#region ElementDrawFragmentWpf2D 成員

/// <summary>畫出要素的片段。</summary>
/// <param name="context"><b>ElementDrawFragmentContextWpf2D</b>物件。</param>
public override void Draw(ElementDrawFragmentContextWpf2D context) {
//多角形
var polygon = this._polygon;

//矩陣
var matrix = this._matrix;

//如有矩陣的情況
if (matrix != null) {
//形狀轉換
polygon = polygon.Clone();
// The polygon is cloned before Transform, so the stored _polygon stays untransformed and every
// call to Draw starts from the same shape.
polygon.Transform(this._matrix.Value);
}

//畫多角形
DrawPolygon(context, _brush, _pen, polygon);
}
#endregion
}

#endregion
}
