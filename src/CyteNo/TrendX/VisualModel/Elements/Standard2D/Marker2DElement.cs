/*
 * Models a 2D marker as one anchor point plus a pen colour, marker type, size in millimetres and
 * angle in radians. Generic element operations arrive at the overriding OperateCore, which picks
 * the matching typed overload by type tests. Every geometric operation moves only Point, so the
 * marker keeps its own size and angle whatever scaling is applied to coordinates. Drawing runs
 * from Draw, which chooses a device-specific DrawMarker. Each DrawMarker creates a thin solid pen
 * and calls GetMarkerParameters to map the point and angle into section space before adding a
 * device fragment. SaveCore and LoadCore store the fields as XML attributes and leave out the
 * default pen colour 0 and marker type Cross.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using System;
    using System.ComponentModel;
    using System.Xml;

    using TrendX.ApplicationFramework;
    using TrendX.Collections.Extended;
    using TrendX.Data.NotationManager;
    using TrendX.Data.NotationManager.UI;
    using TrendX.Framework;
    using TrendX.Math.Geometry;
    using TrendX.Math.Geometry2D;
    using TrendX.VisualModel.Base3D;
    using TrendX.VisualModel.Base2D;
    using TrendX.VisualModel.Devices.Direct2D1;
    using TrendX.VisualModel.Devices.Direct3D11;
    using TrendX.VisualModel.Devices.Direct3D112D;
    using TrendX.VisualModel.Devices.Direct3D9;
    using TrendX.VisualModel.Devices.Gdi2D;
    using TrendX.VisualModel.Devices.Wpf2D;
    using TrendX.VisualModel.Elements.Materials;

    using XamlGeneratedNamespace;

    /// <summary>マーカー2次元要素を表します。</summary>
    /// <remarks>
    ///   <para>マーカー2次元要素はマーカーを描画します。</para>
    ///   <para>マーカー2次元要素の座標は変換行列によって変形することができます。
    /// 一方、マーカーの大きさは通常、変形させずにそのままの大きさとして描画されます。
    /// マーカーを変形させて描画するには、<see cref="MarkerType"/> プロパティに
    /// <see cref="CyteNo.TrendX.VisualModel.Base2D.MarkerType.None"/> を設定し、
    /// マーカーを構成する線分要素や曲線要素を使用して、マーカーを描画します。</para>
    ///   <para>この要素にはマーカーの形が設定されているのみですので、描画過程で必要となるフォントや筆の情報は
    /// 要素の外部から取得されます。</para>
    ///   <para>幾何情報としては、点(<see cref="Point"/> プロパティ)が公開されています。また、その点の座標は
    /// 変換行列によって変形させることが可能です。</para>
    ///   <para>大きさ(<see cref="Size"/> プロパティ)や角度(<see cref="Angle"/> プロパティ)は、全体の
    /// 座標のスケール等の影響は受けずに個々に取得設定されます。</para>
    /// </remarks>
    /// <seealso cref="CyteNo.TrendX.VisualModel.Base2D.LineStrip2DElement"/>
    /// <seealso cref="CyteNo.TrendX.VisualModel.Base2D.Arc2DElement"/>
    /// <seealso cref="CyteNo.TrendX.VisualModel.Base2D.CubicSpline2DElement"/>
    /// <seealso cref="CyteNo.TrendX.VisualModel.Base2D.SpringCoil2DElement"/>
    public class Marker2DElement : Element
    {
        /// <summary>マーカーの線分色を保持します。</summary>
        public uint PenColor;

        /// <summary>マーカーの座標を保持します。</summary>
        public Vector2 Point;

        /// <summary>マーカーのサイズ(mm)を保持します。</summary>
        public double Size;

        /// <summary>マーカーの角度(rad)を保持します。</summary>
        public double Angle;

        /// <summary>
        /// Draws through the Direct3D11-on-2D device. If CreateThinSolidPen returns null, the
        /// method returns before computing any geometry and adds no fragment, so nothing is drawn
        /// for this element on that pass.
        /// </summary>
        void DrawMarker(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            // The pen is built from the element's States and stored PenColor, so state-dependent
            // styling is decided by the context and not here.
            ElementPenFragmentDirect3D112D pen = context.CreateThinSolidPen(this.States, this.PenColor);

            if (pen == null)
            {
                return;
            }

            Vector2 point;
            double size;
            double angle;
            // GetMarkerParameters returns the point and angle already mapped from element space
            // into section space, and the size as resolved by GetSize. These are the values the
            // fragment uses, not the raw fields.
            this.GetMarkerParameters(context, modifier, out point, out size, out angle);

            // The stored MarkerType is passed through unchanged; only the point, size and angle
            // have been adjusted for the current view and transform.
            MarkerElementDrawFragmentDirect3D112D fragment = new MarkerElementDrawFragmentDirect3D112D(pen, this.MarkerType, point, size, angle);
            context.AddFragment(fragment);
        }

        /// <summary>
        /// GDI version of the same steps: a null pen ends the method with no fragment, otherwise a
        /// GDI marker fragment is built from the section-space parameters.
        /// </summary>
        void DrawMarker(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            // Pen creation uses the same States and PenColor inputs as the other device paths, so
            // every device sees the same colour choice.
            ElementPenFragmentGdi2D pen = context.CreateThinSolidPen(this.States, this.PenColor);

            if (pen == null)
            {
                return;
            }

            Vector2 point;
            double size;
            double angle;
            // Shared parameter computation keeps the four device paths consistent; a change to how
            // the point or angle is transformed belongs in GetMarkerParameters, not here.
            this.GetMarkerParameters(context, modifier, out point, out size, out angle);

            MarkerElementDrawFragmentGdi2D fragment = new MarkerElementDrawFragmentGdi2D(pen, this.MarkerType, point, size, angle);
            context.AddFragment(fragment);
        }

        /// <summary>
        /// WPF version of the same steps: a null pen skips drawing, otherwise a WPF marker fragment
        /// is added to the context.
        /// </summary>
        void DrawMarker(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            ElementPenFragmentWpf2D pen = context.CreateThinSolidPen(this.States, this.PenColor);

            if (pen == null)
            {
                return;
            }

            Vector2 point;
            double size;
            double angle;
            // Point and angle come back transformed by the element-to-section matrix when one
            // exists, and the size comes back from GetSize.
            this.GetMarkerParameters(context, modifier, out point, out size, out angle);

            MarkerElementDrawFragmentWpf2D fragment = new MarkerElementDrawFragmentWpf2D(pen, this.MarkerType, point, size, angle);
            context.AddFragment(fragment);
        }

        /// <summary>バウンドを取得する操作を行います。</summary>
        /// <param name="operation">バウンドを取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // Bounds are split by purpose. VariableSize covers the extent that depends on the
            // drawn marker size, and fixedPurposes is every other flag in All.
            const ElementBoundsPurpose variablePurposes = ElementBoundsPurpose.VariableSize;
            // For example, if All held three flags including VariableSize, fixedPurposes would
            // hold the other two, and those get only the bare point.
            const ElementBoundsPurpose fixedPurposes = ElementBoundsPurpose.All & ~variablePurposes;

            Vector2 point = this.Point;
            // When the operation supplies a matrix, the point is moved into that space before
            // bounds are built. When it returns null, element coordinates are used as they are.
            Matrix2D? matrix = operation.GetMatrix2D(modifier);
            if (matrix != null)
            {
                point.TransformPoint(matrix.Value);
            }

            // A zero-size rectangle at the point. Because the marker's drawn size does not follow
            // coordinate scaling, the point alone is the geometric extent for fixed purposes.
            Rect2D bounds = new Rect2D(point, Vector2.Zero);
            operation.SetBounds(bounds, fixedPurposes, true, false);

            // The size-dependent bounds are computed only when the caller asked for at least one
            // variable purpose, which avoids calling GetSize, and needing a Model and View,
            // otherwise.
            if ((operation.RequiredPurpose & variablePurposes) != 0)
            {
                // GetSize divides Size by the model's root scale for ordinary markers. For Dot it
                // uses the view's media-to-section scaling, so this value is already in the
                // operation's drawing units.
                double size = this.GetSize(operation.Model, operation.View);
                // MarkerUtility builds an approximate rectangle around the already transformed
                // point for this marker type and size, so the result is a rough bound rather than
                // an exact outline.
                Rect2D roughBounds = MarkerUtility.GetRoughBounds(this.MarkerType, point, size);
                operation.SetBounds(roughBounds, variablePurposes, true, false);
            }

            return true;
        }

        /// <summary>書筆をすべて取得する操作を行います。</summary>
        /// <param name="operation">書筆をすべて取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            // The marker uses a single colour, so exactly one entry is reported.
            operation.AddColor(this.PenColor);
            return true;
        }

        /// <summary>書筆を設定する操作を行います。</summary>
        /// <param name="operation">書筆を設定する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            // PenColor is passed by reference so the operation can overwrite the field directly
            // with its new colour.
            operation.ApplyColor(ref this.PenColor);
            return true;
        }

        /// <summary>2次元線分を列挙する操作を行います。</summary>
        /// <param name="operation">2次元線分を列挙する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            // Only the anchor point is handed to the operation; the marker's outline is not
            // produced as line segments.
            return operation.Act(modifier, this.Point);
        }

        /// <summary>ヒットテストを行う操作を行います。</summary>
        /// <param name="operation">ヒットテストを行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            // Hit testing is delegated to the shared 2D implementer, which receives this element
            // and the modifier.
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }

        /// <summary>座標系を変換する操作を行います。</summary>
        /// <param name="operation">座標系を変換する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            // A null matrix means the coordinate change cannot be applied. The method then returns
            // false and leaves Point unchanged.
            Matrix2D? matrix = operation.GetActualMatrix(modifier);
            if (matrix == null)
            {
                return false;
            }

            Matrix2D actualMatrix = matrix.Value;
            // Only Point is mapped. Size and Angle are kept as stored, which matches the rule that
            // the marker's size and angle are independent of coordinate scaling.
            this.Point.TransformPoint(actualMatrix);
            return true;
        }

        /// <summary>2次元平行移動を行う操作を行います。</summary>
        /// <param name="operation">2次元平行移動を行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            // The translation vector is resolved through the modifier and added to Point; nothing
            // else changes.
            Vector2 translationVector = operation.GetTranslationVector2D(modifier);
            this.Point += translationVector;
            return true;
        }

        /// <summary>拡大縮小を行う操作を行います。</summary>
        /// <param name="operation">拡大縮小を行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            // The scaling matrix moves the anchor point relative to the scaling origin, while Size
            // in millimetres stays the same. For example, scaling by 2 about the origin moves (1,
            // 3) to (2, 6) but leaves a 3 mm marker at 3 mm.
            Matrix2D scalingMatrix2D = operation.GetScalingMatrix2D(modifier);
            this.Point.TransformPoint(scalingMatrix2D);
            return true;
        }

        /// <summary>2次元変形を行う操作を行います。</summary>
        /// <param name="operation">2次元変形を行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            // The full matrix from the operation is applied to Point only; Angle is not rotated
            // here, unlike the angle mapping done for drawing in GetMarkerParameters.
            Matrix2D actualMatrix = operation.GetActualMatrix(modifier);
            this.Point.TransformPoint(actualMatrix);
            return true;
        }

        /// <summary>足跡を取得する操作を行います。</summary>
        /// <param name="operation">足跡を取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            // Exactly one geometry is contributed, the anchor point, and SetGeometries later reads
            // it back.
            operation.Geometries.Add(this.Point);
            return true;
        }

        /// <summary>足跡を設定する操作を行います。</summary>
        /// <param name="operation">足跡を設定する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            // The first entry is consumed and removed, so the next reader of the same list sees
            // the following entry. Removal happens even when the entry turns out not to be a
            // point.
            object geometry = operation.Geometries[0];
            operation.Geometries.RemoveAt(0);

            // The as conversion yields null for anything that is not a boxed Vector2, and in that
            // case the method returns false without changing Point.
            Vector2? geometryPoint = geometry as Vector2?;
            if (geometryPoint != null)
            {
                Vector2 point = geometryPoint.Value;
                this.Point = point;
                return true;
            }

            return false;
        }

        /// <summary>トラッカーを取得する操作を行います。</summary>
        /// <param name="operation">トラッカーを取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            // The tracker stays in element coordinates, and the element-to-section matrix is
            // passed along so the operation can place it in section space.
            Matrix2D? elementMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            TrackerType trackerType = TrackerType.Circular;
            Vector2 point = this.Point;
            // One circular tracker is registered at the point, with index 0u because the marker
            // has only this one handle.
            operation.AddTracker(elementMatrix, trackerType, point, 0u);
            return true;
        }

        /// <summary>トラックを行う操作を行います。</summary>
        /// <param name="operation">トラックを行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            // The drag vector from the operation is in section space and must be brought back into
            // element space before it is added to Point.
            Vector2 vector = (Vector2)operation.Vector;

            Matrix2D? sectionMatrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
            if (sectionMatrix != null)
            {
                // It is mapped as a direction. For example, if the section-to-element matrix is a
                // uniform scale of 0.5, a drag of (4, 2) becomes (2, 1) and Point moves by that
                // amount. With no matrix, the vector is used unchanged.
                vector.TransformVector(sectionMatrix.Value);
            }

            this.Point += vector;
            return true;
        }

        /// <summary>要素を分解する操作を行います。</summary>
        /// <param name="operation">要素を分解する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            // A marker is already a basic element, so disassembly returns the element itself or a
            // clone of it, depending on ClonesStandardElement, instead of splitting it further.
            Element element = operation.ClonesStandardElement ? this.Clone() : this;
            operation.AddElement(element);
            return true;
        }

        /// <summary>情報を取得する操作を行います。</summary>
        /// <param name="operation">情報を取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            OutputNotation valueNotation = operation.GetNotation(NotationPurpose.ValueText);
            // The size is formatted with the sheet tolerance notation, while the coordinates use
            // the value notation and the angle uses the angle notation, so each value follows its
            // own display rules.
            OutputNotation sizeNotation = operation.GetNotation(NotationSituations.Sheet, NotationPurpose.ToleranceText);
            OutputNotation angleNotation = operation.GetNotation(NotationPurpose.AngleText);

            string pointX = valueNotation.ToString(this.Point.X);
            string pointY = valueNotation.ToString(this.Point.Y);
            string size = sizeNotation.ToString(this.Size);
            string angle = angleNotation.ToString(this.Angle);
            // Entries appear in call order: one leading pair, then layer, figure and pen colour,
            // then point X, point Y, size and angle.
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), GeneratedInternalTypeHelper.DecodeString("", 3));
            operation.AddLayerInformation(this.Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenColorInformation(this.PenColor);
            // The X and Y coordinates are reported separately from the raw element-space Point,
            // without any transform from the modifier.
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), pointX);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), pointY);
            // Size is the stored millimetre value, not the view-dependent result of GetSize.
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), size);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), angle);
            return true;
        }

        /// <summary>マーカーの種別を取得する操作を行います。</summary>
        /// <param name="operation">マーカーの種別を取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(GetMarkerTypeElementOperation operation, OperationElementModifier modifier)
        {
            // Reading the marker type is delegated to the shared implementer, which receives the
            // current value.
            return GetMarkerTypeElementImplementer.Operate(operation, this.MarkerType);
        }

        /// <summary>マーカーの種別を設定する操作を行います。</summary>
        /// <param name="operation">マーカーの種別を設定する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(SetMarkerTypeElementOperation operation, OperationElementModifier modifier)
        {
            // MarkerType is passed by reference so the shared implementer can write the new type
            // straight into the field.
            return SetMarkerTypeElementImplementer.Operate(operation, ref this.MarkerType);
        }

        /// <summary>マーカーの角度と大きさを取得する操作を行います。</summary>
        /// <param name="operation">マーカーの角度と大きさを取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(GetMarkerAngleSizeElementOperation operation, OperationElementModifier modifier)
        {
            // The current Angle and Size are handed to the shared implementer in that order.
            return GetMarkerAngleSizeElementImplementer.Operate(operation, this.Angle, this.Size);
        }

        /// <summary>マーカーの角度と大きさを設定する操作を行います。</summary>
        /// <param name="operation">マーカーの角度と大きさを設定する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected bool OperateCore(SetMarkerAngleSizeElementOperation operation, OperationElementModifier modifier)
        {
            // Both fields are passed by reference in the order Angle, then Size, so the
            // implementer can update either one in place.
            return SetMarkerAngleSizeElementImplementer.Operate(operation, ref this.Angle, ref this.Size);
        }

        /// <summary>バウンドを取得する操作を行います。</summary>
        /// <param name="operation">バウンドを取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // This obsolete overload, like the other Operate overloads below it, only forwards to
            // the matching OperateCore, so any behaviour change belongs in OperateCore.
            return OperateCore(operation, modifier);
        }

        /// <summary>書筆をすべて取得する操作を行います。</summary>
        /// <param name="operation">書筆をすべて取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>書筆を設定する操作を行います。</summary>
        /// <param name="operation">書筆を設定する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>マーカーの種別を取得する操作を行います。</summary>
        /// <param name="operation">マーカーの種別を取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(GetMarkerTypeElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetMarkerTypeElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>マーカーの種別を設定する操作を行います。</summary>
        /// <param name="operation">マーカーの種別を設定する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(SetMarkerTypeElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetMarkerTypeElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>マーカーの角度と大きさを設定する操作を行います。</summary>
        /// <param name="operation">マーカーの角度と大きさを設定する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(SetMarkerAngleSizeElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetMarkerAngleSizeElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>マーカーの角度と大きさを取得する操作を行います。</summary>
        /// <param name="operation">マーカーの角度と大きさを取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(GetMarkerAngleSizeElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetMarkerAngleSizeElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>2次元線分を列挙する操作を行います。</summary>
        /// <param name="operation">2次元線分を列挙する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>ヒットテストを行う操作を行います。</summary>
        /// <param name="operation">ヒットテストを行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>座標系を変換する操作を行います。</summary>
        /// <param name="operation">座標系を変換する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>2次元平行移動を行う操作を行います。</summary>
        /// <param name="operation">2次元平行移動を行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>拡大縮小を行う操作を行います。</summary>
        /// <param name="operation">拡大縮小を行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>2次元変形を行う操作を行います。</summary>
        /// <param name="operation">2次元変形を行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>足跡を取得する操作を行います。</summary>
        /// <param name="operation">足跡を取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>足跡を設定する操作を行います。</summary>
        /// <param name="operation">足跡を設定する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>トラッカーを取得する操作を行います。</summary>
        /// <param name="operation">トラッカーを取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>トラックを行う操作を行います。</summary>
        /// <param name="operation">トラックを行う操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>要素を分解する操作を行います。</summary>
        /// <param name="operation">要素を分解する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>情報を取得する操作を行います。</summary>
        /// <param name="operation">情報を取得する操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>操作を行います。</summary>
        /// <param name="operation">操作。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        /// <returns>操作が成功したら true、失敗した場合は false。</returns>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            {
                // Each block tests the operation against one concrete type with as and hands the
                // first match to its typed overload, returning that result. If one listed type
                // derived from another, the earlier test would catch it first.
                GetBoundsElementOperation typedOperation = operation as GetBoundsElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                GetPensElementOperation typedOperation = operation as GetPensElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                SetPenElementOperation typedOperation = operation as SetPenElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                // Marker type and angle/size operations are routed here before the geometric ones;
                // each handler reads or writes only its own fields.
                GetMarkerTypeElementOperation typedOperation = operation as GetMarkerTypeElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                SetMarkerTypeElementOperation typedOperation = operation as SetMarkerTypeElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                SetMarkerAngleSizeElementOperation typedOperation = operation as SetMarkerAngleSizeElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                GetMarkerAngleSizeElementOperation typedOperation = operation as GetMarkerAngleSizeElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                EnumeratePrimitives2DElementOperation typedOperation = operation as EnumeratePrimitives2DElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                HitTestElementOperation typedOperation = operation as HitTestElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                // The geometric handlers that follow (coordinate change, translate, scale,
                // transform, track) all act on Point alone.
                ChangeCoordinateSystem2DElementOperation typedOperation = operation as ChangeCoordinateSystem2DElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                TranslateElementOperation typedOperation = operation as TranslateElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                ScaleElementOperation typedOperation = operation as ScaleElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                Transform2DElementOperation typedOperation = operation as Transform2DElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                GetGeometriesElementOperation typedOperation = operation as GetGeometriesElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                SetGeometriesElementOperation typedOperation = operation as SetGeometriesElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                GetTrackersElementOperation typedOperation = operation as GetTrackersElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                TrackElementOperation typedOperation = operation as TrackElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                DisassembleElementOperation typedOperation = operation as DisassembleElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }
            {
                GetInformationElementOperation typedOperation = operation as GetInformationElementOperation;
                if (typedOperation != null)
                {
                    return this.OperateCore(typedOperation, modifier);
                }
            }

            // Operations not matched above are passed to the base element, which decides the
            // result for them.
            return base.OperateCore(operation, modifier);
        }

        /// <summary>マーカーの種別を保持します。</summary>
        public MarkerType MarkerType = MarkerType.Cross;

        /// <summary>指定された値で <see cref="Marker2DElement"/> クラスの新しいインスタンスを初期化します。</summary>
        /// <param name="factory">要素のファクトリ。</param>
        /// <param name="states">要素の状態。</param>
        /// <param name="header">この要素を管理する情報。</param>
        /// <param name="penColor">線分色。</param>
        /// <param name="markerType">マーカーの種別。</param>
        /// <param name="point">座標。</param>
        /// <param name="size">大きさ(mm)。</param>
        /// <param name="angle">角度(rad)。</param>
        /// <exception cref="ArgumentNullException">
        ///   <para><paramref name="factory"/> が null の場合にスローされます。</para>
        /// </exception>
        protected Marker2DElement(
            ElementFactory factory,
            ElementStates states,
            ElementHeader header,
            uint penColor,
            MarkerType markerType,
            Vector2 point,
            double size,
            double angle)
            : base(factory, states, header)
        {
            // The parameters are assigned after the base constructor runs, so markerType replaces
            // the Cross default set by the field initializer.
            this.PenColor = penColor;
            this.MarkerType = markerType;
            this.Point = point;
            this.Size = size;
            this.Angle = angle;
        }

        /// <summary>ファクトリを指定して <see cref="Marker2DElement"/> クラスの新しいインスタンスを初期化します。</summary>
        /// <param name="factory">要素のファクトリ。</param>
        /// <exception cref="ArgumentNullException">
        ///   <para><paramref name="factory"/> が null の場合にスローされます。</para>
        /// </exception>
        protected Marker2DElement(ElementFactory factory)
            : base(factory)
        {
        }

        /// <summary>既定の値で <see cref="Marker2DElement"/> クラスの新しいインスタンスを初期化します。</summary>
        public Marker2DElement()
            : this(Marker2DElementFactory.Instance)
        {
        }

        /// <summary>マーカーの大きさを取得します。</summary>
        /// <param name="model">モデル。</param>
        /// <param name="view">表示。</param>
        /// <returns>マーカーの大きさ(mm)。</returns>
        public double GetSize(Model model, View view)
        {
            // Ordinary markers divide the stored size by the model's root scale. For example, Size
            // 4 with RootScale 2 gives 2. The model must not be null on this path.
            if (this.MarkerType != MarkerType.Dot)
            {
                return Size / model.FigureMap.RootScale;
            }
            else
            {
                // A Dot ignores Size and takes half of the view's media-to-section scaling; for
                // example, a scaling of 0.2 gives 0.1.
                View2D view2D = view as View2D;
                if (view2D != null)
                {
                    return 0.5 * view2D.MediaToSectionScaling;
                }
            }

            // Reached only for a Dot whose view is not a View2D, including a null view, so such a
            // dot gets zero size.
            return 0.0;
        }

        /// <summary>
        /// Shared by all four DrawMarker overloads. It turns the stored fields into the
        /// section-space point, resolved size and adjusted angle that the device fragments draw.
        /// </summary>
        void GetMarkerParameters(ElementDrawContext2D context, OperationElementModifier modifier, out Vector2 point, out double size, out double angle)
        {
            Model model = context.Model;
            View2D view2D = context.View;

            point = this.Point;
            // Size comes from GetSize, so it depends on the marker type, the model's root scale
            // and the current view rather than on the element matrix.
            size = GetSize(model, view2D);
            angle = this.Angle;

            // When a modifier supplies an element-to-section matrix, both the point and the angle
            // are mapped through it. When it is null, the raw fields are used.
            Matrix2D? elementMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            if (elementMatrix != null)
            {
                point.TransformPoint(elementMatrix.Value);

                // The angle is mapped by building a unit direction at that angle, transforming it
                // as a vector and reading its angle back. For example, angle 0 under a 90°
                // rotation gives direction (0, 1), so the angle becomes π/2. The size is never
                // scaled by the matrix.
                Vector2 direction = Vector2.PolarVector(1.0, angle);
                direction.TransformVector(elementMatrix.Value);
                angle = direction.Angle;
            }
        }

        /// <summary>要素の複製を作成します。</summary>
        /// <returns>要素の複製。</returns>
        protected override Element CloneCore()
        {
            // The clone receives the same Factory, States and Header values plus copies of the
            // value fields, PenColor, MarkerType, Point, Size and Angle.
            return new Marker2DElement(this.Factory, this.States, this.Header, this.PenColor, this.MarkerType, this.Point, this.Size, this.Angle);
        }

        /// <summary>要素を格納します。</summary>
        /// <param name="storer">文書格納器。</param>
        /// <param name="element">要素。</param>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            // The base attributes are written first, then the marker's own attributes are added to
            // the same XML element.
            base.SaveCore(storer, element);

            // A pen colour of 0 is left out. LoadCore resets PenColor to 0 before reading, so the
            // omitted attribute loads back as the same value.
            if (this.PenColor != 0)
            {
                element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 0), this.PenColor.ToString());
            }

            // Cross is left out because it is both the field's initial value and the value
            // LoadCore falls back to.
            if (this.MarkerType != MarkerType.Cross)
            {
                element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 0), this.MarkerType.ToString());
            }

            // Point, Size and Angle are always written. Size uses DoubleType and Angle uses
            // AngleType, and LoadCore reads them back with the matching TryParse methods.
            element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 0), this.Point.ToString());
            element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 0), DoubleType.ToString(this.Size));
            element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 0), AngleType.ToString(this.Angle));
        }

        /// <summary>要素を復元します。</summary>
        /// <param name="loader">文書読込器。</param>
        /// <param name="element">要素。</param>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            // The base class restores its part first; the marker fields are then rebuilt only from
            // this element's attributes.
            base.LoadCore(loader, element);

            // Every marker field is reset to its save-time default before the attributes are
            // scanned. A missing attribute, or one whose value fails to parse, then leaves the
            // default rather than a value left over from earlier state.
            this.PenColor = 0;
            this.MarkerType = MarkerType.Cross;
            this.Point = Vector2.Zero;
            this.Size = 0;
            this.Angle = 0;

            // The names are fetched as atomized objects so the loop can match attributes by
            // reference. That only matches when the attribute names come from the same name table
            // the loader uses.
            object penColorName = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 3));
            object markerTypeName = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 3));
            object pointName = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 3));
            object sizeName = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 3));
            object angleName = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 3));

            // Attributes that match none of the five names are ignored. If a name appeared twice,
            // the last value that parses would win.
            foreach (XmlAttribute attribute in element.Attributes)
            {
                object name = attribute.Name;
                string value = attribute.Value;

                if (object.ReferenceEquals(name, penColorName))
                {
                    uint penColor;
                    // An unparsable colour is skipped, keeping the 0 set above.
                    if (!uint.TryParse(value, out penColor))
                        continue;

                    this.PenColor = penColor;
                    continue;
                }

                if (object.ReferenceEquals(name, markerTypeName))
                {
                    MarkerType markerType;
                    // An unknown marker type name is skipped, keeping Cross.
                    if (!Enum.TryParse<MarkerType>(value, out markerType))
                        continue;

                    this.MarkerType = markerType;
                    continue;
                }

                if (object.ReferenceEquals(name, pointName))
                {
                    Vector2 point;
                    if (!Vector2.TryParse(value, out point))
                        continue;

                    this.Point = point;
                    continue;
                }

                if (object.ReferenceEquals(name, sizeName))
                {
                    // Initialised because DoubleType.TryParse takes the value by reference; if
                    // parsing fails, the continue leaves Size at the reset value 0.
                    double size = 0;
                    if (!DoubleType.TryParse(value, ref size))
                        continue;

                    this.Size = size;
                    continue;
                }

                if (object.ReferenceEquals(name, angleName))
                {
                    double angle;
                    // An angle that fails to parse is skipped, keeping Angle at 0.
                    if (!AngleType.TryParse(value, out angle))
                        continue;

                    this.Angle = angle;
                    continue;
                }
            }
        }

        /// <summary>デバッグ用の文書を作成します。</summary>
        /// <param name="documentator">デバッグ用の文書作成器。</param>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            // Base debug output comes first, followed by three paragraphs: pen colour, marker
            // type, and then point, size and the formatted angle together.
            base.OutputDebugDocument(documentator);

            documentator.AddParagraph(GeneratedInternalTypeHelper.DecodeString("", 14), this.PenColor);
            documentator.AddParagraph(GeneratedInternalTypeHelper.DecodeString("", 14), this.MarkerType);
            documentator.AddParagraph(GeneratedInternalTypeHelper.DecodeString("", 14), this.Point, this.Size, AngleType.ToString(this.Angle));
        }

        /// <summary>要素を描画します。</summary>
        /// <param name="context">要素を描画するための文脈。</param>
        /// <param name="modifier">この要素を操作するための変形器。</param>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            // The base Draw runs before the marker itself. The context is then tested against each
            // supported device type, the first match draws and returns, and any other context gets
            // no marker fragment.
            base.Draw(context, modifier);

            {
                ElementDrawContextDirect3D112D typedContext = context as ElementDrawContextDirect3D112D;
                if (typedContext != null)
                {
                    this.DrawMarker(typedContext, modifier);
                    return;
                }
            }
            {
                ElementDrawContextWpf2D typedContext = context as ElementDrawContextWpf2D;
                if (typedContext != null)
                {
                    this.DrawMarker(typedContext, modifier);
                    return;
                }
            }
            {
                ElementDrawContextDirect2D1 typedContext = context as ElementDrawContextDirect2D1;
                if (typedContext != null)
                {
                    this.DrawMarker(typedContext, modifier);
                    return;
                }
            }
            {
                ElementDrawContextGdi2D typedContext = context as ElementDrawContextGdi2D;
                if (typedContext != null)
                {
                    this.DrawMarker(typedContext, modifier);
                    return;
                }
            }
        }

        /// <summary>
        /// Direct2D version of the same steps: a null pen skips drawing, otherwise a Direct2D
        /// marker fragment is built from the section-space parameters and added to the context.
        /// </summary>
        void DrawMarker(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            ElementPenFragmentDirect2D1 pen = context.CreateThinSolidPen(this.States, this.PenColor);

            if (pen == null)
            {
                return;
            }

            Vector2 point;
            double size;
            double angle;
            // The parameters are computed by the same shared method as on the other devices, so a
            // marker lines up identically whichever device renders it.
            this.GetMarkerParameters(context, modifier, out point, out size, out angle);

            MarkerElementDrawFragmentDirect2D1 fragment = new MarkerElementDrawFragmentDirect2D1(pen, this.MarkerType, point, size, angle);
            context.AddFragment(fragment);
        }
    }
}
