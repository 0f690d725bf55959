/*
 * Holds a two-dimensional poly-curve together with a pen given as thickness, dash style and color,
 * and serves it to rendering, persistence, editing and information queries. Public Draw checks the
 * point count and then picks a back-end overload by the runtime type of the context; each overload
 * builds a pen and queues a fragment that carries the curve and the element-to-section matrix.
 * SaveCore and LoadCore map the pen values and the curve's string form to XML attributes, and
 * LoadCore resets every field first so an omitted attribute reads back as zero or default. The
 * general OperateCore casts each incoming operation to one of fifteen concrete types and routes it
 * to a typed overload. The static helpers issue tag-numbered trackers for the point array, turn a
 * dragged tag back into a point index, and move vertices, control points or whole edges in place
 * in that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using System.Xml;
using CyteNo.TrendX.Data.NotationManager;


namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>PolyCurve2D要素を表します。</summary>
    public partial class PolyCurve2DElement : Element
    {

        /// <summary>
        /// Pen thickness, dash style and color are public fields rather than properties because the
        /// SetPen overload passes all three by ref, which C# allows only for fields and locals.
        /// </summary>
        public uint PenThickness;
        public uint PenDashStyle;
        public uint PenColor;
        /// <summary>
        /// The curve shape. Drawing needs Points to hold at least two entries, and the translate,
        /// scale, transform and tracking paths change its point positions in place.
        /// </summary>
        public PolyCurve2D PolyCurve;

        // Direct3D
        private void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            // 有効なペンがなければ帰ります。
            ElementPenFragmentDirect3D112D pen = context.CreatePen(this.States, PenThickness, PenDashStyle, PenColor);
            // A null pen from the context means nothing is queued for this element; no geometry
            // fragment is added without a pen.
            if (pen == null)
                return;

            // 図形エレメント--表示枠変換行列
            Matrix2D? transform = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            // The matrix can be null and is handed on unchanged. The fragment receives the
            // element's current curve value rather than a clone.
            context.AddFragment(new PolyCurveElementDrawFragmentDirect3D112D(pen, transform, this.PolyCurve));
        }

        // GDI2D
        private void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            // 有効なペンがなければ帰ります。
            ElementPenFragmentGdi2D pen = context.CreatePen(this.States, PenThickness, PenDashStyle, PenColor);
            if (pen == null)
                return;

            // 図形エレメント-->表示枠変換行列
            Matrix2D? transform = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            // Same steps as the Direct3D overload, but the pen and the fragment are the GDI
            // versions.
            context.AddFragment(new PolyCurveElementDrawFragmentGdi2D(pen, transform, this.PolyCurve));
        }

        // WPF
        private void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            // 有効なペンがなければ帰ります。
            ElementPenFragmentWpf2D pen = context.CreatePen(this.States, PenThickness, PenDashStyle, PenColor);
            if (pen == null)
                return;

            // 図形エレメント-->表示枠変換行列
            Matrix2D? transform = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            // Same steps again, with the WPF pen and fragment types.
            context.AddFragment(new PolyCurveElementDrawFragmentWpf2D(pen, transform, this.PolyCurve));
        }

        /// <summary>PolyCurve2DElement クラスの新しいインスタンスを初期化します。</summary>
        /// <param name="factory">
        /// エレメントのもとになるエレメントタイプに対応したエレメントファクトリ。
        /// </param>
        /// <param name="states">この要素の状態。</param>
        /// <param name="header">
        /// ヘッダ。座標値に関する部分を除いて初期化された状態でなければなりません。
        /// </param>
        /// <param name="penThickness">ペンの太さ。</param>
        /// <param name="penDashStyle">ペンのダッシュスタイル。</param>
        /// <param name="penColor">ペンの色。</param>
        /// <param name="polyCurve">PolyCurve2D 図形。</param>
        protected PolyCurve2DElement(
            ElementFactory factory, ElementStates states, ElementHeader header, uint penThickness, uint penDashStyle,
            uint penColor, PolyCurve2D polyCurve)
            : base(factory, states, header)
        {
            // The values are stored exactly as given. CloneCore is the caller that passes a cloned
            // curve, so this constructor itself makes no copy.
            this.PenThickness = penThickness;
            this.PenDashStyle = penDashStyle;
            this.PenColor = penColor;
            this.PolyCurve = polyCurve;
        }

        /// <summary>PolyCurve2DElement クラスの新しいインスタンスを初期化します。</summary>
        /// <param name="factory">
        /// エレメントのもとになるエレメントタイプに対応したエレメントファクトリ。
        /// </param>
        protected PolyCurve2DElement(ElementFactory factory) : base(factory) { }

        /// <summary>PolyCurve2DElement クラスの新しいインスタンスを初期化します。</summary>
        public PolyCurve2DElement() : this(PolyCurve2DElementFactory.Instance) { }

        // 複製処理
        protected override Element CloneCore()
        {
            // Factory, States and Header are passed to the new element as they are, the three pen
            // numbers are copied by value, and only the curve goes through Clone.
            return new PolyCurve2DElement(
                this.Factory, this.States, this.Header, this.PenThickness, this.PenDashStyle, this.PenColor,
                this.PolyCurve.Clone());
        }

        // 保存処理
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            
            // Base attributes are written first. A pen value of zero is left out, and LoadCore
            // resets each pen field to zero before it reads, so an omitted attribute and a stored
            // zero load the same way.
            base.SaveCore(storer, element);
            if (this.PenThickness != 0)
                element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 14), this.PenThickness.ToString());
            if (this.PenDashStyle != 0)
                element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 14), this.PenDashStyle.ToString());
            if (this.PenColor != 0)
                element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 14), this.PenColor.ToString());
            // The curve attribute is written unconditionally, as the curve's ToString text.
            // LoadCore reads it back with PolyCurve2D.TryParse, so the two formats have to stay in
            // step.
            element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 14), this.PolyCurve.ToString());
        }

        // 読み込み処理
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            
            // The base attributes load first. The four resets below make sure nothing from an
            // earlier state survives when an attribute is missing or cannot be parsed.
            base.LoadCore(loader, element);
            this.PenThickness = 0;
            this.PenDashStyle = 0;
            this.PenColor = 0;
            this.PolyCurve = default(PolyCurve2D);
            // These are the name objects that the loop below compares against. The comparison uses
            // object.ReferenceEquals, so a match needs the very instance held in attribute.Name;
            // an equal string in a separate instance does not match.
            object o1 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 14));
            object o2 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 14));
            object o3 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 14));
            object o4 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 14));
            // Every attribute is checked against the four names, and attributes with any other
            // name are ignored. If a name appears more than once, the last value that parses wins.
            foreach (XmlAttribute attribute in element.Attributes)
            {
                object key = attribute.Name;
                string value = attribute.Value;
                // ペン太さ属性。
                if (object.ReferenceEquals(key, o3))
                {
                    uint thickness;
                    // A value that is not a valid unsigned integer is skipped, so the field keeps
                    // zero from the reset or the value of an earlier valid attribute.
                    if (!uint.TryParse(value, out thickness))
                        continue;
                    this.PenThickness = thickness;
                    
                }
                // ペンダッシュスタイル属性。
                else if (object.ReferenceEquals(key, o2))
                {
                    uint dashStyle;
                    if (!uint.TryParse(value, out dashStyle))
                        continue;
                    this.PenDashStyle = dashStyle;
                  
                }
                // ペン色属性。
                else if (object.ReferenceEquals(key, o1))
                {
                    uint color;
                    if (!uint.TryParse(value, out color))
                        continue;
                    this.PenColor = color;
                    
                }
                // PolyCurve2D 図形属性。
                else if (object.ReferenceEquals(key, o4))
                {
                    PolyCurve2D polyCurve;
                    // A curve string that fails to parse leaves the curve at default(PolyCurve2D).
                    // Draw then returns early if that default has null Points.
                    if (!PolyCurve2D.TryParse(value, out polyCurve))
                        continue;
                    this.PolyCurve = polyCurve;
                   
                }
            }

           
        }

        /// <summary>
        /// エレメント内容情報を文書に出力します。
        /// このメソッドは、デバック出力にのみ使用されることを想定しています。
        /// </summary>
        /// <param name="documentator">箇条書き文書インターフェース。</param>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            
            base.OutputDebugDocument(documentator);
            // The first paragraph takes the three pen numbers as format arguments and the second
            // takes the curve. This output is meant for debugging only.
            documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 6), this.PenThickness, this.PenDashStyle, this.PenColor);
            documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 6), this.PolyCurve);
        }

        /// <summary>エレメントを描画します。</summary>
        /// <param name="context">描画コンテキスト。</param>
        /// <param name="modifier">ツリー修飾情報。</param>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
           
            // The base class draws first. A curve with null Points or a single point then draws
            // nothing here, because a line needs at least two points.
            base.Draw(context, modifier);
            if (this.PolyCurve.Points == null || this.PolyCurve.Points.Length < 2)
                return;
            // The first matching type check wins, so the order matters if one context type derives
            // from another. A context that matches none of the four gets only the base drawing.
            if (context is ElementDrawContextDirect3D112D)
            {
                this.Draw((ElementDrawContextDirect3D112D)context, modifier);
            }
            else if (context is ElementDrawContextDirect2D1)
            {
                this.Draw((ElementDrawContextDirect2D1)context, modifier);
            }
            else if (context is ElementDrawContextWpf2D)
            {
                this.Draw((ElementDrawContextWpf2D)context, modifier);
            }
            else if (context is ElementDrawContextGdi2D)
            {
                this.Draw((ElementDrawContextGdi2D)context, modifier);
            }
        }

        #region GetBoundsオペを丸投げ

        /// <summary>
        /// エレメントの座標について表示枠の座標系でのバウンドを得ます。
        /// </summary>
        /// <param name="operation">囲み長方形取得を表す図形エレメント修飾操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // RequiresExact picks between the curve's exact bounds and its cheaper rough bounds.
            // With no matrix, the bounds stay in the curve's own coordinates; otherwise the
            // transformed variant is used.
            bool requiresExact = operation.RequiresExact;
            Matrix2D? transform = operation.GetMatrix2D(modifier);
            Rect2D bounds;
            if (!requiresExact)
            {
                if (!transform.HasValue)
                {
                    bounds = this.PolyCurve.RoughBounds;
                }
                else
                {
                    bounds = this.PolyCurve.GetTransformedRoughBounds(transform.Value);
                }
            }
            else
            {
                if (!transform.HasValue)
                {
                    bounds = this.PolyCurve.Bounds;
                }
                else
                {
                    bounds = this.PolyCurve.GetTransformedBounds(transform.Value);
                }
            }
            // The same rectangle is reported for coordinate, size, graphical, geometry and
            // adjustment purposes, and the exact flag is passed on so the caller can tell which of
            // the two kinds it received.
            operation.SetBounds(bounds, ElementBoundsPurpose.Coordinate | ElementBoundsPurpose.Size | ElementBoundsPurpose.Graphical | ElementBoundsPurpose.Geometry | ElementBoundsPurpose.Adjustment, requiresExact, false);
            return true;
        }

        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            // Reports the element's one pen as a single entry made of its three current values.
            operation.Add(this.PenThickness, this.PenDashStyle, this.PenColor);
            return true;
        }

        /// <summary>
        /// エレメントにペン属性情報を設定します。
        /// </summary>
        /// <param name="operation">ペン属性設定を表す図形エレメント修飾操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            // The operation gets the fields by reference and writes any new pen values straight
            // into them.
            operation.Apply(ref this.PenThickness, ref this.PenDashStyle, ref this.PenColor);
            return true;
        }

        /// <summary>図形エレメントが２次元図形を列挙します。</summary>
        /// <param name="operation">
        /// 構成する２次元図形の列挙を表す図形エレメント修飾操作。
        /// </param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            // The curve is offered as this element's only primitive, and the operation's own
            // result is returned.
            return operation.Act(modifier, this.PolyCurve);
        }

        /// <summary>図形エレメントの各点にヒットテストを行います。</summary>
        /// <param name="operation">各点へのヒットテストを表す図形エレメント修飾操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            // Hit testing is handed to the shared 2D implementer together with this element, so
            // the element does no hit geometry of its own.
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }

        /// <summary>図形エレメントを座標系変換します。</summary>
        /// <param name="operation">
        /// 図形エレメント構成図形群の新座標系変換を表す図形エレメント修飾操作。
        /// </param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            // If no actual matrix is available, the method returns false and leaves the curve
            // untouched.
            Matrix2D? actualMatrix = operation.GetActualMatrix(modifier);
            if (!actualMatrix.HasValue)
                return false;
            Matrix2D matrix = actualMatrix.Value;
            this.PolyCurve.Transform(matrix);
            return true;
        }

        /// <summary>図形エレメントを移動させます。</summary>
        /// <param name="operation">図形エレメントの移動を表す操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            // A curve with no point array counts as moved successfully with nothing to do.
            if (this.PolyCurve.Points == null)
                return true;
            Vector2 t = operation.GetTranslationVector2D(modifier);
            // Every entry, control points included, gets the same offset, so the shape shifts as a
            // rigid whole and arcs and Bézier handles keep their form.
            for (int i = 0; i < this.PolyCurve.Points.Length; i++)
                this.PolyCurve.Points[i].Position += t;
            return true;
        }

        /// <summary>図形エレメントに表示倍率を掛けます。</summary>
        /// <param name="operation">表示倍率の定義を表す図形エレメント修飾操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            // As with translation, a null point array returns true without change. Otherwise the
            // scaling is applied as a general matrix transform of the curve.
            if (this.PolyCurve.Points == null)
                return true;
            Matrix2D matrix = operation.GetScalingMatrix2D(modifier);
            this.PolyCurve.Transform(matrix);
            return true;

        }

        /// <summary>図形エレメントを座標変換します。</summary>
        /// <param name="operation">図形エレメントの座標変換を表す操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            // Unlike the coordinate-system change, this matrix is not nullable, so the transform
            // is applied without a presence check.
            Matrix2D matrix = operation.GetActualMatrix(modifier);
            this.PolyCurve.Transform(matrix);
            return true;
        }

        /// <summary>図形エレメントの幾何形状を取得します。</summary>
        /// <param name="operation">型の取得を行う操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            // A clone is added rather than the element's own curve.
            operation.Geometries.Add(this.PolyCurve.Clone());
            return true;
        }

        /// <summary>図形エレメントに図形を設定します。</summary>
        /// <param name="operation">図形エレメントに設定する図形を表す操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            // Expects at least one entry. The first entry is removed from the list even when it
            // turns out not to be a PolyCurve2D, in which case the method returns false and the
            // element keeps its old curve.
            object obj = operation.Geometries[0];
            operation.Geometries.RemoveAt(0);
            if (!(obj is PolyCurve2D))
                return false;
            this.PolyCurve = (PolyCurve2D)obj;
            return true;
        }

        /// <summary>このエレメントの各トラッカーについて追跡機構を追加します。</summary>
        /// <param name="operation">トラッカーの取得を表す操作。</param>
        /// <param name="modifier">操作に基づく処理を行うエレメント修飾情報。</param>
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            // The element's own curve is treated as open, and its tags start at zero. Track at the
            // next overload uses the same two settings, so the tags it decodes match the ones
            // issued here.
            return AddTrackers(operation, modifier, PolyCurve.Points, PolyCurve.Edges, false, 0);
        }

        /// <summary>トラッキングによる図形エレメントへの影響を表す操作。</summary>
        /// <param name="operation">トラッキングによるエレメントへの影響を表す操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            // Passes the same open flag and base tag of zero that AddTrackers used, so the
            // tag-to-index decoding lines up.
            return Track(operation, modifier, PolyCurve.Points, false, 0);
        }

        /// <summary>
        /// エレメントの部品抽出を行います。
        /// </summary>
        /// <param name="operation">部品抽出を表す操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            // Whether the element added is a copy or this very instance depends on the operation's
            // ClonesStandardElement flag.
            Element element = operation.ClonesStandardElement ? Clone() : this;
            operation.AddElement(element);
            return true;
        }

        /// <summary>図効エレメントタイプ固有情報を得ます。</summary>
        /// <param name="operation">図形エレメントタイプ固有情報を表す操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            // All three strings stay null when the curve has no point array, and the two
            // coordinates also stay null for an empty array. The null values are still passed to
            // AddInformation below.
            string numPoints = null, firstX = null, firstY = null;
            OutputNotation notation;
            notation = operation.GetNotation(default(NotationPurpose));
            if (this.PolyCurve.Points != null)
            {
                // The count that is reported is the number of edges the curve enumerates, not the
                // length of the point array.
                int num = PolyCurve.Edges.Count();
                numPoints = num.ToString();
                if (this.PolyCurve.Points.Length > 0)
                {
                    Vector2 firstPoint = PolyCurve.Points[0].Position;
                    // The coordinates of the first point are formatted by the notation the
                    // operation supplies, and are boxed as object for the ToString overload.
                    firstX = notation.ToString((object)firstPoint.X);
                    firstY = notation.ToString((object)firstPoint.Y);
                }
            }

            // Entries are added in a fixed order: type, layer, figure, the three pen values, then
            // the count and the first point's X and Y.
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 12), XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 12));
            operation.AddLayerInformation(this.Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(this.PenThickness);
            operation.AddPenDashStyleInformation(this.PenDashStyle);
            operation.AddPenColorInformation(this.PenColor);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 12), numPoints);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 12), firstX);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 12), firstY);
            return true;
        }
        #endregion

        #region Operate
        #region OperateCore

        /// <summary>
        /// This and the wrappers that follow are hidden, obsolete entry points. Each one only
        /// forwards to the matching OperateCore overload and keeps no logic of its own.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>図形エレメント修飾操作を表します。<br />
        /// 派生クラスではこのメソッドをオーバーライドして、エレメント修飾情報を
        /// 反映します。</summary>
        /// <param name="operation">目的の操作を表す操作。</param>
        /// <param name="modifier">操作に基づく処理を行うためのエレメント修飾情報。</param>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            // These locals hold the result of each as-cast in the dispatch chain below.
            GetBoundsElementOperation op1;
            GetPensElementOperation op2;
            SetPenElementOperation op3;
            EnumeratePrimitives2DElementOperation op4;
            HitTestElementOperation op5;
            ChangeCoordinateSystem2DElementOperation op6;
            TranslateElementOperation op7;
            ScaleElementOperation op8;
            Transform2DElementOperation op9;
            GetGeometriesElementOperation op10;
            SetGeometriesElementOperation op11;
            GetTrackersElementOperation op12;
            TrackElementOperation op13;
            DisassembleElementOperation op14;
            GetInformationElementOperation op15;

            // The casts are tried in a fixed order and the first non-null one handles the
            // operation. An operation type that matches none of them falls through to the base
            // class.
            if ((op1 = operation as GetBoundsElementOperation) != null)
                return OperateCore(op1, modifier);
            if ((op2 = operation as GetPensElementOperation) != null)
                return OperateCore(op2, modifier);
            if ((op3 = operation as SetPenElementOperation) != null)
                return OperateCore(op3, modifier);
            if ((op4 = operation as EnumeratePrimitives2DElementOperation) != null)
                return OperateCore(op4, modifier);
            if ((op5 = operation as HitTestElementOperation) != null)
                return OperateCore(op5, modifier);
            if ((op6 = operation as ChangeCoordinateSystem2DElementOperation) != null)
                return OperateCore(op6, modifier);
            if ((op7 = operation as TranslateElementOperation) != null)
                return OperateCore(op7, modifier);
            if ((op8 = operation as ScaleElementOperation) != null)
                return OperateCore(op8, modifier);
            if ((op9 = operation as Transform2DElementOperation) != null)
                return OperateCore(op9, modifier);
            if ((op10 = operation as GetGeometriesElementOperation) != null)
                return OperateCore(op10, modifier);
            if ((op11 = operation as SetGeometriesElementOperation) != null)
                return OperateCore(op11, modifier);
            if ((op12 = operation as GetTrackersElementOperation) != null)
                return OperateCore(op12, modifier);
            if ((op13 = operation as TrackElementOperation) != null)
                return OperateCore(op13, modifier);
            if ((op14 = operation as DisassembleElementOperation) != null)
                return OperateCore(op14, modifier);
            if ((op15 = operation as GetInformationElementOperation) != null)
                return OperateCore(op15, modifier);
            return base.OperateCore(operation, modifier);
        }

        #endregion

        #endregion


        // UIトラッカーを追加する
        protected internal static bool AddTrackers(
            GetTrackersElementOperation operation, OperationElementModifier modifier,
            PolyCurvePoint2D[] points, System.Collections.Generic.IEnumerable<object> edges, bool isClosed, int baseTag)
        {
            // A null or empty point array issues no trackers and returns false.
            if (points == null)
                return false;
            if (points.Length == 0)
                return false;
            Matrix2D? transform = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            TrackerType trackerType1 = TrackerType.Point;
            TrackerType trackerType2 = TrackerType.Arc;
            TrackerReferenceType referenceType = TrackerReferenceType.Base;
            // The high bit, set on the midpoint tracker of a line edge. Track masks the tag with
            // 2147483647, which clears that bit, so the midpoint decodes to the line's start index
            // while still being a separate tag. With baseTag 0 and a line as the first edge, for
            // example, the start gets tag 0 and the midpoint gets 2147483648, and both decode to
            // index 0.
            uint startTag1 = 2147483648;
            // The running tag. How far it advances for each edge kind mirrors how many point
            // entries that edge takes, so after subtracting baseTag a tag is a point index.
            uint startTag2 = (uint)baseTag;
            // A lone point gets one point tracker. Edges are not enumerated, because there are
            // none.
            if (points.Length == 1)
            {
                Vector2 position = points[0].Position;
                operation.AddTracker(transform, trackerType1, position, startTag2++);
                return true;
            }
            // The edges are copied to an array so that the Bézier branch can look at the
            // neighbours before and after by index.
            object[] array = edges.ToArray();
            bool flag = false;
            for (int num1 = 0; num1 < array.Length; num1++)
            {
                object obj1 = array[num1];
                if (obj1 is Line2D)
                {
                    Line2D line2d = (Line2D)obj1;
                    Vector2 start = line2d.Start;
                    Vector2 center = line2d.Center;
                    // A line yields a point tracker at its start and an Arc-type tracker at its
                    // midpoint. Only one tag is used up, because a line takes a single point
                    // entry.
                    operation.AddTracker(transform, trackerType1, start, startTag2, true);
                    operation.AddTracker(transform, trackerType2, center, startTag2 | startTag1, true);
                    ++startTag2;
                    flag = true;
                }
                else if (obj1 is Arc2D)
                {
                    Arc2D arc2d = (Arc2D)obj1;
                    Vector2 start1;
                    Vector2 pass;
                    Vector2 end;
                    arc2d.GetStartEndPass(out start1, out end, out pass);
                    // A circular arc yields its start as a point tracker and its pass point as an
                    // Arc-type tracker, with tags n and n+1. Those match the arc's vertex entry
                    // and the control entry that follows it.
                    operation.AddTracker(transform, trackerType1, start1, startTag2++, true);
                    operation.AddTracker(transform, trackerType2, pass, startTag2++);
                    flag = true;
                }
                else if (obj1 is EllipticalArc2D)
                {
                    EllipticalArc2D ellipticalArc2d = (EllipticalArc2D)obj1;
                    Vector2 start4;
                    Vector2 pass1;
                    Vector2 end2;
                    ellipticalArc2d.GetStartEndPass(out start4, out end2, out pass1);
                    // Same pattern as the circular arc, but the extra increment advances the tag
                    // by three in total, for the vertex, center and conjugate entries.
                    operation.AddTracker(transform, trackerType1, start4, startTag2++, true);
                    operation.AddTracker(transform, trackerType2, pass1, startTag2++);
                    ++startTag2;
                    flag = true;
                }
                else if (obj1 is Bezier2D)
                {
                    Bezier2D bezier2d = (Bezier2D)obj1;
                    int previousIndex = num1 - 1;
                    int nextIndex = num1 + 1;
                    // At the ends of an open curve there is no neighbour, and -1 marks that; a
                    // closed curve wraps to the other end. With an open curve of two edges, for
                    // example, the first edge gets previousIndex -1, so its first handle is
                    // flagged as having no Bézier neighbour.
                    if (previousIndex < 0)
                        previousIndex = isClosed ? array.Length - 1 : -1;
                    if (nextIndex >= array.Length)
                        nextIndex = isClosed ? 0 : -1;
                    // 隣の辺がベジェかどうか
                    bool previousIsBezier = previousIndex != -1 && array[previousIndex] is Bezier2D;
                    bool nextIsBezier = nextIndex != -1 && array[nextIndex] is Bezier2D;
                    // The two handles use tags n+1 and n+2 and the start vertex uses n, matching
                    // the vertex-control-control layout that TranslateBezier reads. Each handle
                    // also carries the endpoint it belongs to and whether the adjacent edge is
                    // also a Bézier.
                    operation.AddTracker(transform, trackerType2, bezier2d.Control0, startTag2 + 1U, previousIsBezier, bezier2d.Start, bezier2d.Start, referenceType);
                    operation.AddTracker(transform, trackerType2, bezier2d.Control1, startTag2 + 2U, nextIsBezier, bezier2d.End, bezier2d.End, referenceType);
                    operation.AddTracker(transform, trackerType1, bezier2d.Start, startTag2, true);
                    startTag2 += 3U;
                    flag = true;
                }
            }
            // Each edge adds a tracker only for its start, so an open curve needs one more for its
            // final point. A closed curve's last edge ends at the first point, which already has a
            // tracker.
            if (!isClosed)
            {
                Vector2 position = points[points.Length - 1].Position;
                operation.AddTracker(transform, trackerType1, position, startTag2++, true);
                flag = true;
            }
            // An open curve always returns true at this point. A closed curve returns true only if
            // at least one edge had a recognized type.
            return flag;
        }

        // 指定位置から開始方向に制御点でない点を探す。
        private static int SeekVertexBackward(PolyCurvePoint2D[] points, bool isClosed, int index)
        {
            // The last point of an open curve is an end vertex whatever its type, so it is
            // returned without walking back over it.
            if (!isClosed && index == points.Length - 1)
                return index;
            // Walks back over control points to the vertex that owns them. For example, with
            // entries Bézier vertex, control, control, vertex, index 2 resolves to 0. If only
            // controls come before, the result is -1.
            while (index >= 0 && points[index].GeometryType == PolyCurvePointType2D.Control)
                index--;
            return index;
        }

        // 指定位置より前にある制御点でない点を探す。
        private static int SeekPreviousVertex(PolyCurvePoint2D[] points, bool isClosed, int index)
        {
            // Steps back one place, wrapping to the last entry only on a closed curve, then skips
            // control points. On an open curve, index 0 yields -1.
            index--;
            if (isClosed && index < 0)
                index = points.Length - 1;
            while (index >= 0 && points[index].GeometryType == PolyCurvePointType2D.Control)
                index--;
            return index;
        }

        // 指定位置より後にある制御点でない点を探す。見つからなければ -1 を返す。
        private static int SeekNextVertex(PolyCurvePoint2D[] points, bool isClosed, int index)
        {
            int start = index;
            index++;
            // Scans forward past control points. Running off the end wraps to 0 on a closed curve;
            // on an open curve it falls back to the final entry unless the scan started there. For
            // two open line points, for example, index 0 gives 1 and index 1 gives -1.
            while (index < points.Length && points[index].GeometryType == PolyCurvePointType2D.Control)
                index++;
            if (index < points.Length)
                return index;
            if (isClosed)
                return 0;
            if (start != points.Length - 1)
                return points.Length - 1;
            return -1;
        }

        // インデックスを点列の範囲に収める。閉じていない場合に範囲外なら -1 を返す。
        private static int NormalizeIndex(PolyCurvePoint2D[] points, bool isClosed, int index)
        {
            // An index already in range is returned as it is. On an open curve any other index
            // yields -1, and on a closed curve it is wrapped: with length 5, index 6 becomes 1 and
            // -1 becomes 4.
            if (index >= 0 && index < points.Length)
                return index;
            if (!isClosed)
                return -1;
            if (index < 0)
                index += points.Length;
            return index % points.Length;
        }

        // 基準位置からの位置の差を求める。
        private static int GetIndexOffset(PolyCurvePoint2D[] points, int index, int baseIndex)
        {
            // Gives the forward distance from baseIndex, wrapping once for a closed sequence. For
            // example, with length 6, index 1 and base 4, the result is -3 + 6 = 3.
            int offset = index - baseIndex;
            if (offset < 0)
                offset += points.Length;
            return offset;
        }

        // 図形要素を単に移動させる
        private static bool TranslateBezierControl(PolyCurvePoint2D[] points, int index, int referenceIndex, Vector2 t)
        {
            // Moves the entry only when the reference is the segment's own vertex. Any other
            // reference returns false and leaves the points alone.
            if (index != referenceIndex)
                return false;
            points[index].Position += t;
            return true;
        }

        // 図形要素を単に移動させる
        private static bool TranslateShape(PolyCurvePoint2D[] points, int index, int referenceIndex, Vector2 t)
        {
            // A line segment owns only its start vertex, so only a reference equal to that vertex
            // is moved. The line's end belongs to the next segment.
            if (index != referenceIndex)
                return false;
            points[index].Position += t;
            return true;
        }

        // ベジェの点を移動する
        private static bool TranslateBezier(
            PolyCurvePoint2D[] points, bool isClosed, int referenceIndex, int vertexIndex, Vector2 t)
        {
            // Entries 1 and 2 past the vertex are the two handles. On an open curve, a handle
            // index that would run past the end makes the whole move fail.
            int control0 = NormalizeIndex(points, isClosed, vertexIndex + 1);
            int control1 = NormalizeIndex(points, isClosed, vertexIndex + 2);
            if (control0 == -1)
                return false;
            if (control1 == -1)
                return false;
            // Offset 0 moves the start vertex together with its outgoing handle, offsets 1 and 2
            // move a single handle, and offset 3 is the next vertex, for which only the incoming
            // handle moves. The vertex itself is moved by the next segment's own call.
            switch (GetIndexOffset(points, referenceIndex, vertexIndex))
            {
                case 0:
                    points[referenceIndex].Position += t;
                    points[control0].Position += t;
                    return true;
                case 1:
                case 2:
                    points[referenceIndex].Position += t;
                    return true;
                case 3:
                    points[control1].Position += t;
                    return true;
                default:
                    return false;
            }
        }

        // 円弧の点を移動する（頂点、中心の制御点、次の頂点の順）
        private static bool TranslateArc(
            PolyCurvePoint2D[] points, bool isClosed, int referenceIndex, int vertexIndex, Vector2 t)
        {
            // The single entry after the vertex is the arc's control point. Offset 0 moves the
            // vertex and offset 1 moves that control; the arc's end is left to the following
            // segment.
            int center = NormalizeIndex(points, isClosed, vertexIndex + 1);
            if (center == -1)
                return false;
            switch (GetIndexOffset(points, referenceIndex, vertexIndex))
            {
                case 0:
                    points[referenceIndex].Position += t;
                    return true;
                case 1:
                    points[center].Position += t;
                    return true;
                default:
                    return false;
            }
        }

        // 楕円弧の点を移動する（頂点、中心と共役点の制御点、次の頂点の順）
        private static bool TranslateEllipticalArc(
            PolyCurvePoint2D[] points, bool isClosed, int referenceIndex, int vertexIndex, Vector2 t)
        {
            // Moving the center carries the conjugate point with it, so the ellipse keeps its
            // shape. Offset 2 moves the conjugate alone, which reshapes the ellipse.
            int center = NormalizeIndex(points, isClosed, vertexIndex + 1);
            int conjugate = NormalizeIndex(points, isClosed, vertexIndex + 2);
            if (center == -1)
                return false;
            if (conjugate == -1)
                return false;
            switch (GetIndexOffset(points, referenceIndex, vertexIndex))
            {
                case 0:
                    points[referenceIndex].Position += t;
                    return true;
                case 1:
                    points[center].Position += t;
                    points[conjugate].Position += t;
                    return true;
                case 2:
                    points[conjugate].Position += t;
                    return true;
                default:
                    return false;
            }
        }

        // 辺の種類に応じて参照点を移動する
        private static bool TranslateSegment(
            PolyCurvePoint2D[] points, bool isClosed, int vertexIndex, int referenceIndex, Vector2 t)
        {
            // A missing segment, such as the segment before the first point of an open curve, does
            // nothing. The reference is wrapped first so that the offsets computed below are
            // measured on a closed ring.
            if (vertexIndex == -1)
                return false;
            referenceIndex = NormalizeIndex(points, isClosed, referenceIndex);
            // The geometry type of the owning vertex decides which offset rules apply. Any type
            // not listed here, control points included, moves only when the reference is the
            // vertex itself.
            switch (points[vertexIndex].GeometryType)
            {
                case PolyCurvePointType2D.Line:
                    return TranslateShape(points, referenceIndex, vertexIndex, t);
                case PolyCurvePointType2D.Arc:
                case PolyCurvePointType2D.CenterArc:
                    return TranslateArc(points, isClosed, referenceIndex, vertexIndex, t);
                case PolyCurvePointType2D.EllipticalArc:
                case PolyCurvePointType2D.CenterEllipticalArc:
                    return TranslateEllipticalArc(points, isClosed, referenceIndex, vertexIndex, t);
                case PolyCurvePointType2D.Bezier:
                    return TranslateBezier(points, isClosed, referenceIndex, vertexIndex, t);
                default:
                    return TranslateBezierControl(points, referenceIndex, vertexIndex, t);
            }
        }

        // 隣の辺の延長線と直線との交点を求める
        private static Vector2? IntersectAdjacentLine(
            PolyCurvePoint2D[] points, bool isClosed, int index, int otherIndex, InfiniteLine2D line)
        {
            // If the neighbour exists, its edge runs through the two points; otherwise a line
            // perpendicular to the given line is raised through the point. The result is null
            // whenever Intersect gives no point.
            InfiniteLine2D adjacent;
            if (otherIndex >= 0)
                adjacent = InfiniteLine2D.FromStartEnd(points[index].Position, points[otherIndex].Position);
            else
                adjacent = new InfiniteLine2D(points[index].Position, new Vector2(-line.Vector.Y, line.Vector.X));
            return line.Intersect(adjacent);
        }

        // 点を移動する
        private static bool TranslateVertex(PolyCurvePoint2D[] points, bool isClosed, int index, Vector2 t)
        {
            // Both segments that meet at the vertex get the same offset: the previous one handles
            // it as its end, moving an incoming Bézier handle for example, and the vertex's own
            // segment handles it as its start. Using |= instead of || makes sure both calls run.
            int vertex = SeekVertexBackward(points, isClosed, index);
            int previous = SeekPreviousVertex(points, isClosed, vertex);
            bool flag = false;
            flag |= TranslateSegment(points, isClosed, previous, index, t);
            flag |= TranslateSegment(points, isClosed, vertex, index, t);
            return flag;
        }

        // 辺を移動する
        private static bool TranslateEdge(PolyCurvePoint2D[] points, bool isClosed, int index, Vector2 t)
        {
            // A drag on a control entry of an arc, ellipse or Bézier moves only that entry,
            // through the owning segment's offset rules.
            int vertex = SeekVertexBackward(points, isClosed, index);
            bool flag = false;
            if (points[vertex].GeometryType != PolyCurvePointType2D.Line)
            {
                flag |= TranslateSegment(points, isClosed, vertex, index, t);
                return flag;
            }
            // For a line, both endpoints move by t, so the edge shifts as a whole. The start is
            // moved through the previous and own segments, and the end, at index + 1 and wrapped
            // if needed, through the next segment.
            int previous = SeekPreviousVertex(points, isClosed, vertex);
            int next = SeekNextVertex(points, isClosed, vertex);
            flag |= TranslateSegment(points, isClosed, previous, index, t);
            flag |= TranslateSegment(points, isClosed, vertex, index, t);
            flag |= TranslateSegment(points, isClosed, next, index + 1, t);
            return flag;
        }

        // 隣の辺に沿うように点を移動する
        private static bool TranslateVertexAlongEdges(PolyCurvePoint2D[] points, bool isClosed, int index, Vector2 t)
        {
            // In restricted mode, the two edges that meet at the vertex shift parallel by t, and
            // their outer endpoints slide along the edges beyond them. For example, with open
            // points (0,0), (10,0), (10,10), (0,10), dragging (10,0) by (0,2) gives (0,2), (10,2),
            // (10,10): the first edge stays horizontal and the second stays on x = 10. Edges are
            // treated as straight lines between vertex positions.
            int vertex = SeekVertexBackward(points, isClosed, index);
            int previous = SeekPreviousVertex(points, isClosed, vertex);
            int next = SeekNextVertex(points, isClosed, vertex);
            int beforePrevious = -1;
            int afterNext = -1;
            Vector2? previousPosition = null;
            Vector2? nextPosition = null;

            // 前の辺との交点
            if (previous >= 0)
            {
                // The previous edge, shifted by t, is intersected with the edge before it, or with
                // a perpendicular through the previous vertex when no edge comes before it.
                InfiniteLine2D line = InfiniteLine2D.FromStartEnd(points[index].Position, points[previous].Position);
                line.Origin += t;
                beforePrevious = SeekPreviousVertex(points, isClosed, previous);
                previousPosition = IntersectAdjacentLine(points, isClosed, previous, beforePrevious, line);
            }

            // 次の辺との交点
            if (next >= 0)
            {
                InfiniteLine2D line = InfiniteLine2D.FromStartEnd(points[index].Position, points[next].Position);
                line.Origin += t;
                afterNext = SeekNextVertex(points, isClosed, next);
                nextPosition = IntersectAdjacentLine(points, isClosed, next, afterNext, line);
            }

            // With neither intersection found, the method returns false, and Track then falls back
            // to an unrestricted vertex move.
            if (!previousPosition.HasValue && !nextPosition.HasValue)
                return false;

            // If the previous edge is parallel to its neighbour, the vertex instead slides along
            // its unshifted previous edge to where that edge meets the shifted next edge. The
            // offset that results replaces t.
            if (previous >= 0 && !previousPosition.HasValue)
            {
                InfiniteLine2D line1 = InfiniteLine2D.FromStartEnd(points[index].Position, points[previous].Position);
                InfiniteLine2D line2 = InfiniteLine2D.FromStartEnd(points[index].Position + t, nextPosition.Value);
                Vector2? position = line1.Intersect(line2);
                if (!position.HasValue)
                    return false;
                Vector2 delta = position.Value - points[index].Position;
                TranslateSegment(points, isClosed, previous, index, delta);
                TranslateSegment(points, isClosed, vertex, index, delta);
            }
            else if (next >= 0 && !nextPosition.HasValue)
            {
                // This is the mirror case: the vertex slides along its unshifted next edge until
                // it meets the shifted previous edge.
                InfiniteLine2D line1 = InfiniteLine2D.FromStartEnd(points[index].Position, points[next].Position);
                InfiniteLine2D line2 = InfiniteLine2D.FromStartEnd(points[index].Position + t, previousPosition.Value);
                Vector2? position = line1.Intersect(line2);
                if (!position.HasValue)
                    return false;
                Vector2 delta = position.Value - points[index].Position;
                TranslateSegment(points, isClosed, previous, index, delta);
                TranslateSegment(points, isClosed, vertex, index, delta);
            }
            else
            {
                // With both intersections found, the vertex moves by exactly t.
                TranslateSegment(points, isClosed, previous, index, t);
                TranslateSegment(points, isClosed, vertex, index, t);
            }

            // 前の点を交点へ
            if (previousPosition.HasValue)
            {
                // The offset is taken from the previous vertex's current position and applied to
                // both segments that share it, so that an attached handle follows.
                Vector2 delta = previousPosition.Value - points[previous].Position;
                TranslateSegment(points, isClosed, beforePrevious, previous, delta);
                TranslateSegment(points, isClosed, previous, previous, delta);
            }

            // 次の点を交点へ
            if (nextPosition.HasValue)
            {
                // The next vertex is moved in the same way, to the intersection on its outer edge.
                Vector2 delta = nextPosition.Value - points[next].Position;
                TranslateSegment(points, isClosed, vertex, next, delta);
                TranslateSegment(points, isClosed, next, next, delta);
            }
            return true;
        }

        // 辺を平行に移動する
        private static bool TranslateEdgeParallel(PolyCurvePoint2D[] points, bool isClosed, int index, Vector2 t)
        {
            // This is the restricted edge drag. A line edge moves parallel to itself, while Bézier
            // handles are kept mirrored. Any other type returns false, and Track then uses the
            // plain edge move instead.
            int vertex = SeekVertexBackward(points, isClosed, index);
            bool flag = false;
            PolyCurvePointType2D type = points[vertex].GeometryType;
            if (type == PolyCurvePointType2D.Line)
            {
                int previous = SeekPreviousVertex(points, isClosed, vertex);
                int next = SeekNextVertex(points, isClosed, vertex);
                int afterNext = SeekNextVertex(points, isClosed, next);
                // The line is shifted by t, and its two endpoints go to where it meets the
                // neighbouring edges, or perpendiculars when there are none. If either
                // intersection is missing, the method returns false.
                InfiniteLine2D line = InfiniteLine2D.FromStartEnd(points[vertex].Position, points[next].Position);
                line.Origin += t;
                Vector2? startPosition = IntersectAdjacentLine(points, isClosed, vertex, previous, line);
                if (!startPosition.HasValue)
                    return false;
                Vector2? endPosition = IntersectAdjacentLine(points, isClosed, next, afterNext, line);
                if (!endPosition.HasValue)
                    return false;
                Vector2 startDelta = startPosition.Value - points[vertex].Position;
                Vector2 endDelta = endPosition.Value - points[next].Position;
                flag |= TranslateSegment(points, isClosed, previous, index, startDelta);
                flag |= TranslateSegment(points, isClosed, vertex, index, startDelta);
                flag |= TranslateSegment(points, isClosed, next, index + 1, endDelta);
                return flag;
            }
            if (type == PolyCurvePointType2D.Bezier)
            {
                // The dragged handle moves first. Its distance from the vertex, 1 for the outgoing
                // handle and 2 for the incoming one, then decides which neighbouring Bézier handle
                // is mirrored.
                flag |= TranslateSegment(points, isClosed, vertex, index, t);
                switch (index - vertex)
                {
                    case 1:
                        {
                            // 前のベジェの制御点を対称に合わせる
                            int previous = SeekPreviousVertex(points, isClosed, vertex);
                            if (previous < 0 || points[previous].GeometryType != PolyCurvePointType2D.Bezier)
                                break;
                            int control = NormalizeIndex(points, isClosed, previous + 2);
                            Vector2 center = points[vertex].Position;
                            Vector2 moved = points[index].Position;
                            Vector2 other = points[control].Position;
                            // Puts the other handle at the point reflected through the shared
                            // vertex, 2·center − moved. For example, with center (5,5), moved
                            // handle (7,5) and other handle (2,4), the target is (3,5), so the
                            // offset is (1,1).
                            Vector2 delta = center - (moved - center) - other;
                            flag |= TranslateSegment(points, isClosed, previous, control, delta);
                            break;
                        }
                    case 2:
                        {
                            // 次のベジェの制御点を対称に合わせる
                            int next = SeekNextVertex(points, isClosed, vertex);
                            // A missing neighbour on an open curve gives a control index of -1,
                            // and the mirroring step is skipped.
                            int control = NormalizeIndex(points, isClosed, next + 1);
                            if (control == -1 || points[next].GeometryType != PolyCurvePointType2D.Bezier)
                                break;
                            Vector2 center = points[next].Position;
                            Vector2 moved = points[index].Position;
                            Vector2 other = points[control].Position;
                            Vector2 delta = center - (moved - center) - other;
                            flag |= TranslateSegment(points, isClosed, next, control, delta);
                            break;
                        }
                }
            }
            return flag;
        }

        /// <summary>
        /// 図形編集による点の追跡動作をするオペを処理する。
        /// </summary>
        /// <param name="operation">図形編集による点の追跡動作を表す図形エレメントオペ。</param>
        /// <param name="modifier">図形エレメント修飾情報。</param>
        /// <param name="points">対象となる図形の点列。</param>
        /// <param name="isClosed"> PolyCurve へ閾を閉じるかどうか。</param>
        /// <param name="baseTag">
        ///  PolyCurve が追加したトラッカー情報に付ける追加タグ番号の先頭。
        /// </param>
        protected internal static bool Track(TrackElementOperation operation, OperationElementModifier modifier,
            PolyCurvePoint2D[] points, bool isClosed, int baseTag)
        {
            // A null or empty point array returns false before the tag is decoded.
            if (points == null)
                return false;
            if (points.Length == 0)
                return false;

            Tracker tracker = operation.Tracker;
            // Subtracting baseTag and clearing the high bit recovers the point index, so a line's
            // midpoint tag maps to its start index. An index outside the array means the tracker
            // is not one of this curve's, and the method returns false.
            long num = tracker.Tag - baseTag;
            int index = (int)(num & 2147483647L);
            if (index < 0)
                return false;
            if (index >= points.Length)
                return false;

            // The drag vector comes in section coordinates and is turned into element coordinates
            // when a matrix exists, so the offsets are applied in the same space as the points.
            Vector2 vector2 = (Vector2)operation.Vector;
            Matrix2D? transform = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
            if (transform.HasValue)
                vector2.TransformVector(transform.Value);

            // Point trackers move a vertex or handle and Arc-type trackers move an edge. In
            // restricted mode the constrained variant is tried first, and the unconstrained move
            // is used only if that variant returns false.
            switch (tracker.Type)
            {
                case TrackerType.Point:
                    if (operation.Restricts && TranslateVertexAlongEdges(points, isClosed, index, vector2))
                        return true;
                    return TranslateVertex(points, isClosed, index, vector2);
                case TrackerType.Arc:
                    if (operation.Restricts && TranslateEdgeParallel(points, isClosed, index, vector2))
                        return true;
                    return TranslateEdge(points, isClosed, index, vector2);
                default:
                    return false;
            }
        }

        // エレメントを描画する。
        // 描画には、Direct2D1を使う。
        private void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            // 有効なペンがなければ帰ります。
            ElementPenFragmentDirect2D1 pen = context.CreatePen(this.States, PenThickness, PenDashStyle, PenColor);
            // Same pen check as the other back ends, here with the Direct2D1 pen type.
            if (pen == null)
                return;

            // 図形エレメント-->表示枠変換行列
            Matrix2D? transform = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            // The fragment gets the pen, the nullable element-to-section matrix and the current
            // curve, just as in the other three overloads.
            context.AddFragment(new PolyCurveElementDrawFragmentDirect2D1(pen, transform, this.PolyCurve));
        }
    }
}
