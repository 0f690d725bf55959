/*
 * Draws a marker geometry of a given type at a point, with a scale and a rotation. The public Draw
 * asks the context for a suitable translation for the point and pushes the returned transform
 * around drawing, popping it in a finally block. The private Draw shifts the point by that
 * translation, builds a matrix from scaling, rotation and translation, and strokes the transformed
 * marker shape.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {

#region 標記

public sealed class MarkerElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D {

#region 欄位

/// <summary>畫筆。</summary>
private readonly ElementPenFragmentWpf2D _pen;

/// <summary>標記之型态。</summary>
private readonly MarkerType _type;

/// <summary>標記的座標。</summary>
private readonly Vector2 _point;

/// <summary>標記的尺寸。</summary>
private readonly double _size;

/// <summary>標記的角度。</summary>
private readonly double _angle;
#endregion

#region 建構函式

/// <summary>以指定值初期化本物件內容。
///
/// <para>構成值<paramref name="pen"/>會被真正之物件參考到。</para></summary>
/// <param name="pen">構成<see cref="ElementDrawFragmentWpf2D"/>物件之<b>ElementPenFragmentWpf2D</b>物件,
/// 如無則爲null。</param>
/// <param name="type">標記之型态。</param>
/// <param name="point">標記的座標。</param>
/// <param name="size">標記的尺寸。</param>
/// <param name="angle">標記的角度。</param>
public MarkerElementDrawFragmentWpf2D(ElementPenFragmentWpf2D pen, MarkerType type, Vector2 point, double size,
  double angle) {
//畫筆
_pen = pen;
//標記之型态
_type = type;
//標記的座標
_point = point;
//標記的尺寸
_size = size;
//標記的角度
_angle = angle;
}

#endregion

/// <summary>
/// The matrix is multiplied in the order scaling, rotation, translation to the point. Scaling is
/// skipped when the size is 1 and rotation when the angle is 0, since each would be an identity
/// step.
/// </summary>
private void Draw(ElementDrawFragmentContextWpf2D context, Vector2? translation) {
//重心
var point = this._point;

//如有平移座標值的情況
if (translation != null) {
//座標轉換
point += translation.Value;
}

//幾何形狀轉換矩陣
var matrix = Matrix2D.Identity;

//如尺寸不爲1的情況
if (_size != 1d)
//進行座標轉換
matrix *= Matrix2D.Scaling(_size);

//如有角度的情況
if (_angle != 0d)
//座標轉換
matrix *= Matrix2D.Rotation(_angle);

//進行座標轉換
matrix *= Matrix2D.Translation(point);

//標記元素之形狀
var marker = new GeometryGroup();
// The shape comes from MarkerUtility for the marker type and is wrapped in a group so a transform
// can be attached.
marker.Children.Add(MarkerUtility.GetGeometry(_type));

// Setting the transform on the group means marker.Bounds, used for the pen restriction below,
// reflects the scaled, rotated and placed size.
marker.Transform = new MatrixTransform((Matrix)matrix);

//截切矩陣
var drawLineConfiguration = context.GetDrawRestriction((Vector2)marker.Bounds.Size);

//畫筆
var pen = context.CreatePen(_pen, drawLineConfiguration);

//如無畫筆的情況
if (pen == null) return;

var drawingContext = context.DrawingContext;

// The marker is only stroked; the brush argument is null, so it is never filled.
pen.Draw(context, p => drawingContext.DrawGeometry(null, p, marker));
}

#region ElementDrawFragmentWpf2D 成員

/// <summary>畫出要素的片段。</summary>
/// <param name="context"><b>ElementDrawFragmentContextWpf2D</b>物件。</param>
public override void Draw(ElementDrawFragmentContextWpf2D context) {
//平移值
Vector2 translation;

//形狀轉换矩陣
var drawingMatrix = context.GetSuitableTranslation(this._point, out translation);

//如有適合的轉換矩陣的情況
if (drawingMatrix != null) {
//矩陣座標系
context.PushTransform(drawingMatrix.Value);
// The finally block pops the pushed transform even if drawing fails.
try {
//繪圖
Draw(context, translation);
} finally {
//回復壓入之轉换行列
context.PopTransform();
}
} else Draw(context, null); }
#endregion
}

#endregion
}
