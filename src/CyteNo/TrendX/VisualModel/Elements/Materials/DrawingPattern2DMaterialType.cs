/*
 * Builds brushes that fill a 2D element with a pattern drawn by up to two pens, each with a
 * colour, thickness and dash style. CreateBrush (for drawing) and CreatePreviewBrush (for a
 * fixed-size preview) resolve the pen settings and return null when neither pen would show.
 * Otherwise they pass to CreateBrush2, which combines direction, scale, origin and a repeat
 * length, then picks a brush class by the runtime type of the brush parameter. Derived types plug
 * in through virtual hooks for scale, direction and the pattern geometry (BrushSource).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;


namespace CyteNo.TrendX.VisualModel.Elements.Materials {
// 2次元図形描画用表示色クラス。
public abstract class DrawingPattern2DMaterialType : Pattern2DMaterialType {
// このクラスは、指定されたインスタンスで初期化します。
protected DrawingPattern2DMaterialType(string name, string label) : base(name, label) {}
// 名前と表示名は Pattern2DMaterialTypes が設定します。
protected DrawingPattern2DMaterialType() {}


// ブラシ作成に使用するスケールを取得します。
internal virtual Vector2 GetBrushScale(Pattern2DMaterial material) {
// Default of no scaling; CreateBrush2 multiplies this by the draw and length scales.
return new Vector2(1, 1);
}
// ブラシ作成に使用する方向を取得します。
internal virtual double GetBrushDirection(Pattern2DMaterial material) {
// Default of no extra turn; CreateBrush2 adds this to the material direction and the parameter's
// angle.
return 0;
}
// 指定された描画パラメータを表すブラシを作成します。
[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
private ElementBrush CreateBrush2(Pattern2DMaterial material, ElementBrushParameter2D parameter, double penThickness0, double[] penDashStyle0, Color penColor0, double penThickness1, double[] penDashStyle1, Color penColor1, Vector2 origin, double? dashStyleOverLength) {
double angle0, boundsScale, drawScale;
parameter.GetDrawParameters2D(material, out angle0, out boundsScale, out drawScale);
double lengthScale = 1.0;
// A length override replaces the parameter's draw scale rather than combining with it. For
// example, an override of 0.5 gives a scale of 0.5 and a repeat length that is doubled.
if (dashStyleOverLength.HasValue) {
lengthScale = dashStyleOverLength.Value;
drawScale = 1.0;
}

double angle = this.GetBrushDirection(material);
Vector2 scale = this.GetBrushScale(material);
angle += material.Direction + angle0;
scale *= drawScale * lengthScale;

// For non-world units the origin is a fraction of the element bounds, measured from their centre.
// For example, bounds 100x50 centred at (50,25), with boundsScale 1 and origin (0.5,0), give the
// point (100,25).
if (material.OriginUnits != MaterialUnits.World) {
Rect2D rectBounds = parameter.GetElementBounds(null);
Vector2 dimen = rectBounds.Size * boundsScale;
origin.X = rectBounds.Center.X + dimen.X * origin.X;
origin.Y = rectBounds.Center.Y + dimen.Y * origin.Y;
}

// Moves the origin into section coordinates when the parameter supplies that matrix.
Matrix2D? matrix = parameter.ElementToSectionMatrix;
if (matrix.HasValue) {
origin.TransformPoint(matrix.Value);
}

// The repeat length is the longer of the two dash patterns in thickness units, times that pen's
// thickness. A result of 0 becomes 1. For example, lengths 4 and 3 with thicknesses 2 and 1 give
// 8; with drawScale 2 the result below becomes 4.
double length0 = PenDashStyleItem.GetDashStyleLength(penDashStyle0);
double length1 = PenDashStyleItem.GetDashStyleLength(penDashStyle1);
length0 *= penThickness0;
length1 *= penThickness1;
double len = System.Math.Max(length0, length1);
if (len == 0.0) {
len = 1.0;
}
len /= drawScale * lengthScale;
uint stateColor = parameter.StateColor;

// The parameter types are tested in this order, and the first match decides the brush class. Any
// other parameter type yields null.
if (parameter is ElementBrushParameterDirect3D112D) {
return new DrawingPattern2DBrush(stateColor, this, penThickness0, penDashStyle0, penColor0, penThickness1, penDashStyle1, penColor1, len, material.Parameter0, material.Parameter1, material.Parameter2, material.Parameter3, origin, scale, angle);
}
if (parameter is ElementBrushParameterDirect2D1) {
return new PatternBrush(stateColor, this, penThickness0, penDashStyle0, penColor0, penThickness1, penDashStyle1, penColor1, len, material.Parameter0, material.Parameter1, material.Parameter2, material.Parameter3, origin, scale, angle);
}
if (parameter is ElementBrushParameterWpf2D) {
return new DrawingPattern2DBrushFragment(stateColor, this, penThickness0, penDashStyle0, penColor0, penThickness1, penDashStyle1, penColor1, len, material.Parameter0, material.Parameter1, material.Parameter2, material.Parameter3, origin, scale, angle);
}
if (parameter is ElementBrushParameterGdi2D) {
return new DashedPatternBrush(stateColor, this, penThickness0, penDashStyle0, penColor0, penThickness1, penDashStyle1, penColor1, len, material.Parameter0, material.Parameter1, material.Parameter2, material.Parameter3, origin, scale, angle);
}
if (parameter is Pattern2DMaterial.Pattern2DBrushParameter) {
// This brush gets only the geometry values; the pen colours, thicknesses and dash styles are not
// passed to it.
return new Pattern2DMaterial.Pattern2DBrush(this, len, origin, scale, angle);
}
return null;
}
// 指定された描画パラメータを表すブラシを作成します。
internal override ElementBrush CreateBrush(Pattern2DMaterial material, ElementBrushParameter2D parameter) {
ElementDrawContext2D context = parameter.Context;
ElementStates states = parameter.States;
// Pen colours depend on element state and include the state's brush opacity.
double opacity = context.GetBrushOpacity(states);
Color penColor0 = context.GetPenColor(states, material.Pen0Color, opacity);
Color penColor1 = context.GetPenColor(states, material.Pen1Color, opacity);
// If both pens are fully transparent, nothing would be drawn, so there is no brush.
if (penColor0.A == 0 && penColor1.A == 0) {
return null;
}

double penThickness0 = context.GetPenThickness(states, material.Pen0Thickness);
double penThickness1 = context.GetPenThickness(states, material.Pen1Thickness);
// Likewise, if both pens have zero thickness, no brush is made.
if (penThickness0 == 0.0 && penThickness1 == 0.0) {
return null;
}

// Dash styles are resolved after thickness because the thickness is passed into the lookup.
double[] penDashStyle0 = context.GetPenDashStyle(states, material.Pen0DashStyle, penThickness0);
double[] penDashStyle1 = context.GetPenDashStyle(states, material.Pen1DashStyle, penThickness1);
Vector2 param01 = material.Origin;
// Passing no length override lets CreateBrush2 keep the parameter's own draw scale.
return this.CreateBrush2(material, parameter, penThickness0, penDashStyle0, penColor0, penThickness1, penDashStyle1, penColor1, param01, null);
}
// プレビュー用のブラシを作成します。
internal override ElementPreviewBrush CreatePreviewBrush(Pattern2DMaterial material, Model model, Size size) {
var boundsHolder = new PreviewBoundsHolder();
var penColor0 = Pattern2DMaterialType.GetActualPreviewPenColor(model, material.Pen0Color);
var penColor1 = Pattern2DMaterialType.GetActualPreviewPenColor(model, material.Pen1Color);
if (penColor0.A == 0 && penColor1.A == 0) {
return null;
}

var penThickness0 = Pattern2DMaterialType.GetActualPreviewPenThickness(model, material.Pen0Thickness);
var penThickness1 = Pattern2DMaterialType.GetActualPreviewPenThickness(model, material.Pen1Thickness);
if (penThickness0 == 0.0 && penThickness1 == 0.0) {
return null;
}

var penDashStyle0 = Pattern2DMaterialType.GetActualPreviewPenDashStyle(model, material.Pen0DashStyle, 0);
var penDashStyle1 = Pattern2DMaterialType.GetActualPreviewPenDashStyle(model, material.Pen1DashStyle, 1);
// The preview bounds start at (0,0) and have the preview size. The holder's callback below returns
// them, transformed when a matrix is given.
boundsHolder.Bounds = new Rect2D(Vector2.Zero, (Vector2)size);
// A WPF parameter with no context, Normal state and state colour 0, so CreateBrush2 takes its WPF
// branch.
var parameter = new ElementBrushParameterWpf2D((ElementDrawContextWpf2D)null, (OperationElementModifier)null, ElementStates.Normal, 0u, new Material.GetElementBounds2D(boundsHolder.GetPreviewBounds));

// The preview dash length is one fifth of the shorter side, clamped to 1..20. For example, 60x40
// gives 8 and 200x300 gives 20.
double penWidth = System.Math.Min(size.Width, size.Height);
double dashStyleLength = penWidth / 5.0;
if (dashStyleLength < 1.0) {
dashStyleLength = 1.0;
}
else if (dashStyleLength > 20.0) {
dashStyleLength = 20.0;
}

double basePitch = this.GetBasePitch(material);
// Used as the length override, this ratio scales the pattern so that one base pitch spans
// dashStyleLength units. For example, a pitch of 4 and a dash length of 8 give 2.
double m1 = dashStyleLength / basePitch;
Vector2 param01 = material.Origin;
// A world-unit origin cannot be mapped onto the preview, so the pattern is centred instead.
// Fractional origins are resolved against the preview bounds in CreateBrush2.
if (material.OriginUnits == MaterialUnits.World) {
param01.X = size.Width / 2.0;
param01.Y = size.Height / 2.0;
}

var brush = this.CreateBrush2(material, parameter, penThickness0, penDashStyle0, penColor0, penThickness1, penDashStyle1, penColor1, param01, m1);
if (brush == null) {
return null;
}
// Because the parameter is WPF, the brush here is a DrawingPattern2DBrushFragment; the cast relies
// on it being an ElementBrushFragmentWpf2D.
var fragment = (ElementBrushFragmentWpf2D)brush;
return fragment.CreatePreviewBrush(model);
}
// 線種長さを基準サイズ以上となる倍数に合わせたサイズを取得します。
protected static double GetSuitableSize(double dashStyleLength, double referenceSize) {
// If the dash length is shorter than the reference, this returns the dash length times
// floor(reference / dash length) + 1. For example, dash 3 and reference 10 give 12; dash 3 and
// reference 9 also give 12.
if (dashStyleLength >= referenceSize) {
return dashStyleLength;
}
int count = (int)System.Math.Floor(referenceSize / dashStyleLength) + 1;
return dashStyleLength * count;
}
// ブラシの元となる図形情報を作成します。
internal virtual BrushSource CreateBrushSource(double dashStyleLength, double param0, double param1, double param2, double param3) {
// The base type supplies no geometry; derived types return their pattern shapes here.
return null;
}

// ブラシの元となる図形情報。
internal sealed class BrushSource {
public readonly bool IsClosed;
public readonly Vector2 FirstOffset;
public readonly Vector2 SecondOffset;
public readonly PenLineCap LineCap;
private readonly object[] firstSegments;
private readonly object[] secondSegments;
/// <summary>
/// Counts of leading segments used when callers do not ask for all of them: the array length minus
/// the excluded entries, or 0 when there is no array.
/// </summary>
private readonly int firstCount;
private readonly int secondCount;

/// <summary>
/// The main constructor; every overload below forwards to it.
/// </summary>
internal BrushSource(bool isClosed, double firstX, double firstY, double secondX, double secondY, PenLineCap lineCap, object[] firstSegments, object[] secondSegments, int firstExcluded, int secondExcluded) {
this.IsClosed = isClosed;
this.FirstOffset = new Vector2(firstX, firstY);
this.SecondOffset = new Vector2(secondX, secondY);
this.LineCap = lineCap;
this.firstSegments = firstSegments;
this.secondSegments = secondSegments;
this.firstCount = firstSegments != null ? firstSegments.Length - firstExcluded : 0;
this.secondCount = secondSegments != null ? secondSegments.Length - secondExcluded : 0;
}
/// <summary>
/// Overloads default the second offset to (0,0), the cap to Flat and the second segment list to
/// null.
/// </summary>
internal BrushSource(bool isClosed, double firstX, double firstY, PenLineCap lineCap, object[] firstSegments, object[] secondSegments, int firstExcluded, int secondExcluded)
: this(isClosed, firstX, firstY, 0.0, 0.0, lineCap, firstSegments, secondSegments, firstExcluded, secondExcluded) {}
internal BrushSource(bool isClosed, double firstX, double firstY, double secondX, double secondY, object[] firstSegments, object[] secondSegments, int firstExcluded, int secondExcluded)
: this(isClosed, firstX, firstY, secondX, secondY, PenLineCap.Flat, firstSegments, secondSegments, firstExcluded, secondExcluded) {}
internal BrushSource(bool isClosed, double firstX, double firstY, object[] firstSegments, object[] secondSegments, int firstExcluded, int secondExcluded)
: this(isClosed, firstX, firstY, 0.0, 0.0, PenLineCap.Flat, firstSegments, secondSegments, firstExcluded, secondExcluded) {}
internal BrushSource(bool isClosed, double firstX, double firstY, double secondX, double secondY, PenLineCap lineCap, object[] firstSegments, int firstExcluded)
: this(isClosed, firstX, firstY, secondX, secondY, lineCap, firstSegments, null, firstExcluded, 0) {}
internal BrushSource(bool isClosed, double firstX, double firstY, PenLineCap lineCap, object[] firstSegments, int firstExcluded)
: this(isClosed, firstX, firstY, 0.0, 0.0, lineCap, firstSegments, null, firstExcluded, 0) {}
internal BrushSource(bool isClosed, double firstX, double firstY, double secondX, double secondY, object[] firstSegments, int firstExcluded)
: this(isClosed, firstX, firstY, secondX, secondY, PenLineCap.Flat, firstSegments, null, firstExcluded, 0) {}
internal BrushSource(bool isClosed, double firstX, double firstY, object[] firstSegments, int firstExcluded)
: this(isClosed, firstX, firstY, 0.0, 0.0, PenLineCap.Flat, firstSegments, null, firstExcluded, 0) {}

/// <summary>
/// A null array stays null, and all returns the whole array. Otherwise only the first count entries
/// are enumerated, lazily, over the stored array.
/// </summary>
private static IEnumerable<object> GetSegments(object[] segments, int count, bool all) {
if (segments == null) {
return null;
}
if (all) {
return segments;
}
return segments.Take(count);
}
public IEnumerable<object> GetFirstSegments(bool all) {
return GetSegments(this.firstSegments, this.firstCount, all);
}
public IEnumerable<object> GetSecondSegments(bool all) {
return GetSegments(this.secondSegments, this.secondCount, all);
}
}

// プレビュー用の範囲を保持します。
private sealed class PreviewBoundsHolder {
/// <summary>
/// Set before the parameter asks for bounds through GetPreviewBounds.
/// </summary>
public Rect2D Bounds;

/// <summary>
/// Serves as the parameter's bounds callback. Without a matrix it returns the stored rectangle;
/// with one, the bounds of the transformed rectangle.
/// </summary>
public Rect2D GetPreviewBounds(Matrix2D? matrix) {
if (!matrix.HasValue) {
return this.Bounds;
}
return this.Bounds.GetTransformedBounds(matrix.Value);
}
}
}
}
