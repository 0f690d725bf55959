/*
 * Builds and draws a filled arrow polygon along a 2D line segment, sized from a thickness value.
 * GetTriangle turns Line, Thickness and the view's media-to-section scaling into either a
 * seven-point shaft-and-head outline or a three-point head, and the same polygon feeds both
 * drawing and bounds queries. Draw picks one of four backend-specific Draw2D overloads by the
 * context's runtime type, and each draws the polygon with a pen and a brush made from Color at two
 * fixed alpha levels. The WPF and GDI+ paths first give a render-update pass the polygon's rough
 * bounds instead of drawing. Cloning, saving and loading all throw NotSupportedException.
 */
using System;
using System.Windows.Media;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Rendering;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// サポート矢印の要素を表すクラスです。
    /// </summary>
    public class AssistantArrow2DElement: Element
    {
        /// <summary>
        /// サポート矢印の太さ(値の単位を持たない)を参照,設定します。
        /// </summary>
        public double Thickness = 0;


        /// <summary>
        /// サポート矢印の線分を参照,設定します。
        /// </summary>
        public CyteNo.TrendX.Math.Geometry2D.Line2D Line;


        /// <summary>
        ///サポート矢印の線分の色を参照，設定します。
        /// </summary>
        public uint Color = 0xFF000000;


        /// <summary>
        /// 初期化を行わずに、
        /// <see cref="AssistantArrow2DElement"/>クラスの
        /// 新しいインスタンスを初期化します。
        /// </summary>
        protected AssistantArrow2DElement(ElementFactory factory) : base(factory) { }


        /// <summary>
        /// 既定値を用いて、
        /// <see cref="AssistantArrow2DElement"/>クラスの
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public AssistantArrow2DElement() : this(AssistantArrow2DElementFactory.Instance) { }

       
        //サポート矢印の三角形の三点座標を求める
        private Polygon2D GetTriangle(View2D view)
        {
            // Every size below is a multiple of the scaled thickness θ: dist = 4θ, head length w =
            // 6θ, short head length d = 0.7·w = 4.2θ, and the head's half-width (four times the
            // θ/2 offset) is 2θ. With Thickness 0, all of these sizes are zero.
            double thickness = Thickness * view.MediaToSectionScaling;
            double dist = thickness * 4;
            double arrowBaseWidthFactor = 1.5;
            double w = dist * arrowBaseWidthFactor;
            double d = w * 0.7;
            // The length selects one of four shapes: negligible per IsTiny, longer than w, between
            // d and w, or at most d.
            var length = Line.Vector.Length;
            Vector2[] vals;
            //3点が重なってしまう場合のみ直線部分を用いる
            if (RealType.IsTiny(length))
            {
                // A negligible line has no direction, so the head is laid along +X. With θ = 1 the
                // points are Origin+(-1.8,-2), Origin+(4.2,0) and Origin+(-1.8,2): the base sits
                // at d - w = -1.8θ and the tip at d.
                var t = -Vector2.UnitY * thickness / 2;
                var unit = Vector2.UnitX;
                var unitScaled = unit * w;
                var side = unit * d;
                var center = side - unitScaled;

                vals = new Vector2[3] {
                Line.Origin + t * 4 + center ,
                Line.Origin+side ,
                Line.Origin - t * 4 + center };
            }
            else
            {
                //三角形の中点から伸びるベクトルを求める
                var outerVecter = new Vector2(Line.Vector.Y,-Line.Vector.X) / length * thickness / 2;
                // outerVecter is the line direction turned a quarter turn and scaled to θ/2, so
                // ±outerVecter gives the shaft edges (width θ) and ±4·outerVecter the head base
                // (width 4θ). Dividing by length here cannot hit zero, because the negligible case
                // was handled first.
                var vectorOurterUnit = Line.Vector / length;
                var vectorInner = vectorOurterUnit * w;
                // Full arrow: the shaft runs from Origin to the head base at Origin + (length -
                // w)·unit, and the tip is Line.End. Example θ = 1, Origin (0,0), Vector (10,0):
                // vectorRemain = (4,0) and outerVecter = (0,-0.5), giving (0,-0.5), (4,-0.5),
                // (4,-2), Line.End, (4,2), (4,0.5), (0,0.5).
                if (length > w)
                {
                    //引数の直線の長さが矢印の大きさより大きい

                    //直線部分も求める
                    var vectorRemain = Line.Vector - vectorInner;

                    //各座標を求める
                    //直線部分
                    var linePoint1 = Line.Origin + outerVecter;
                    var linePoint2 = Line.Origin + outerVecter + vectorRemain;
                    var arrowtPoint1 = Line.Origin + outerVecter * 4 + vectorRemain;
                    var arrowtPoint2 = Line.End;
                    var arrowtPoint3 = Line.Origin - outerVecter * 4 + vectorRemain;
                    var lineTpoint1 = Line.Origin - outerVecter + vectorRemain;
                    var lineTpoint2 = Line.Origin - outerVecter;

                    // The points go out along one shaft edge, around the head and back along the
                    // other edge, so they trace one closed outline.
                    vals = new Vector2[7] {
                        linePoint1,
                        linePoint2,
                        arrowtPoint1,
                        arrowtPoint2,
                        arrowtPoint3,
                        lineTpoint1,
                        lineTpoint2
                };
                }
                else if (length > d)
                {
                    //長さが矢印の大きさ以下

                    var vectorRemain = Line.Vector - vectorInner;

                    //各座標を求める
                    //矢印部分
                    var arrowPoint1 = Line.Origin + outerVecter * 4 + vectorRemain;
                    // Here d < length ≤ w, so vectorRemain is zero or points backward. The head's
                    // base sits at or behind Origin, the tip stays at Line.End, and the head keeps
                    // its full length w. Example: with θ = 1 and length 5, the base lies 1 unit
                    // behind Origin.
                    var arrowPoint2 = Line.End;
                    var arrowPoint3 = Line.Origin - outerVecter * 4 + vectorRemain;

                    vals = new Vector2[3] {
                        arrowPoint1,
                        arrowPoint2,
                        arrowPoint3
                };
                }
                else
                {
                    //長さが矢印の三角形頂点距離以下

                    //三角形の各座標を求める
                    var innerVectorEndContain = vectorOurterUnit * d;
                    // For length ≤ d, the tip is placed at Origin + d·unit, past Line.End, and the
                    // base at Origin + (d - w)·unit, which is -1.8θ along the line. This is the
                    // zero-length shape turned to the line's direction.
                    var innerEndcenter = innerVectorEndContain - vectorInner;
                    
                    vals = new Vector2[3] {       
                Line.Origin +outerVecter * 4+  innerEndcenter ,
                Line.Origin+innerVectorEndContain,
                Line.Origin -outerVecter * 4+  innerEndcenter};
                }
            }

            // The polygon is in the element's own coordinates; the drawing and bounds code apply
            // the modifier's matrix separately.
            return new Polygon2D(vals);
        }


        //ファクトリで作られた色
        private void GetColors(out Color colorUpper, out Color colorLower)
        {
            // Color is converted by ArgbToColor and then its alpha is replaced: the outline
            // (upper) gets 192 and the fill (lower) 64, so the alpha byte of Color has no effect
            // on drawing. Because Color is a struct, the two copies change independently; with the
            // default 0xFF000000, both are black.
            colorUpper = colorLower = ColorType.ArgbToColor(this.Color);

            colorUpper.A = 192;
            colorLower.A = 64;
        }

       

        #region 各種継承メソッド Protected methods of an inheritance

        //コピー処理
        protected override Element CloneCore()
        {
            // Cloning throws, as do SaveCore and LoadCore below, so this element cannot be copied
            // or persisted through these base-class paths.
            throw new NotSupportedException();
        }

        //保存処理
        protected override void SaveCore(DocumentStorer storer, System.Xml.XmlElement element)
        {
            throw new NotSupportedException();
        }

        //ロード処理
        protected override void LoadCore(DocumentLoader loader, System.Xml.XmlElement element)
        {
            throw new NotSupportedException();
        }


        //デバッグ用のドキュメント出力を行います。(アイテムビューのプロパティ部分に情報を追加できます)
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);

            // After the base information, the color, thickness and line are added as three
            // paragraphs. The color goes through FromArgb, not through the alpha-replaced colors
            // used for drawing.
            documentator.AddParagraph("",ColorType.FromArgb(this.Color));
            documentator.AddParagraph("",this.Thickness);
            documentator.AddParagraph("",this.Line);
        }
        #endregion


        #region 描画操作

        // 描画用

        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            //継承先のメソッドへ
            base.Draw(context, modifier);

            // The context's runtime type selects the backend, and each cast is guarded by the
            // preceding is test. A context of any other type gets only the base drawing.
            if (context is ElementDrawContextWpf2D)
            {
                this.Draw2D((ElementDrawContextWpf2D)context, modifier);
            }
            else if (context is ElementDrawContextGdi2D)
            {
                this.Draw2D((ElementDrawContextGdi2D)context, modifier);
            }
            else if (context is ElementDrawContextDirect2D1)
            {
                this.Draw2D((ElementDrawContextDirect2D1)context, modifier);
            }
            else if (context is ElementDrawContextDirect3D112D)
            {
                this.Draw2D((ElementDrawContextDirect3D112D)context, modifier);
            }
        }

        //WPF2D版の描画範囲の更新
        private bool UpdateRender(ElementDrawContextWpf2D context, OperationElementModifier modifier, Polygon2D polygon)
        {
            // During a render-update pass, this reports rough bounds (requiresExact false, no
            // override matrix) and returns true so Draw2D adds no fragment. Outside that pass it
            // returns false, and drawing proceeds.
            if (!context.NeedsUpdateRender())
            {
                return false;
            }

            Rect2D bounds = GetBoundsCore(polygon, false, modifier, null);
            context.UpdateRender(bounds);
            return true;
        }

        //GDI+2D版の描画範囲の更新
        private bool UpdateRender(ElementDrawContextGdi2D context, OperationElementModifier modifier, Polygon2D polygon)
        {
            // Same as the WPF version, for GDI+ contexts.
            if (!context.NeedsUpdateRender())
            {
                return false;
            }

            Rect2D bounds = GetBoundsCore(polygon, false, modifier, null);
            context.UpdateRender(bounds);
            return true;
        }

        //WPF2D版の描画
        private void Draw2D(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            View2D view = context.View;
            // The polygon is built before the update check because both the bounds and the
            // fragment need it.
            Polygon2D polygon = GetTriangle(view);

            if (!this.UpdateRender(context, modifier, polygon))
            {
                //塗りつぶし用のキャッシュ
                Color colorUpper, colorLower;
                this.GetColors(out colorUpper, out colorLower);

                //キャッシュ(描画でC#オブジェクトを直接生成しない方法)取得
                ElementPenFragmentWpf2D pen = context.CreateSystemPen(colorUpper);
                // The pen takes the 192-alpha color and the brush the 64-alpha color, giving a
                // stronger outline over a fainter fill.
                SolidElementBrushFragmentWpf2D brush = context.CreateSolidBrush(colorLower);

                // The fragment is added when at least one of pen and brush exists, so it may
                // receive the other as null.
                if (pen != null || brush != null)
                {
                    //変形行列生成
                    var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

                    //直線の描画を描画項目に追加
                    PolygonElementDrawFragmentWpf2D cacheline = new PolygonElementDrawFragmentWpf2D(
                        brush,
                        pen,
                        elementToSectionMatrix,
                        polygon);

                    // The polygon is passed untransformed, together with the element-to-section
                    // matrix taken from the modifier.
                    context.AddFragment(cacheline);
                }
            }
        }

        //GDI+2D版の描画
        private void Draw2D(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            // Mirrors the WPF path, using the GDI+ fragment types.
            View2D view = context.View;

            //基本的な計算処理を代表部分によって実行する
            Polygon2D polygon = GetTriangle(view);

            if (!this.UpdateRender(context, modifier, polygon))
            {
                //塗りつぶし用のキャッシュ
                Color colorUpper, colorLower;
                this.GetColors(out colorUpper, out colorLower);

                //キャッシュ(描画でC#オブジェクトを直接生成しない方法)取得
                ElementPenFragmentGdi2D pen = context.CreateSystemPen(colorUpper);
                SolidElementBrushFragmentGdi2D brush = context.CreateSolidBrush(colorLower);

                if (pen != null || brush != null)
                {
                    //変形行列生成
                    var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

                    //直線の描画を描画項目に追加
                    PolygonElementDrawFragmentGdi2D cacheline = new PolygonElementDrawFragmentGdi2D(
                        brush,
                        pen,
                        elementToSectionMatrix,
                        polygon);

                    context.AddFragment(cacheline);
                }
            }
        }

        //Direct2D1版の描画
        private void Draw2D(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            // Unlike the WPF and GDI+ paths, there is no render-update check here: the fragment is
            // added whenever a pen or brush exists.
            View2D view = context.View;

            //基本的な計算処理を代表部分によって実行する
            Polygon2D polygon = GetTriangle(view);

            //塗りつぶし用のキャッシュ
            Color colorUpper, colorLower;
            this.GetColors(out colorUpper, out colorLower);

            //キャッシュ(描画でC#オブジェクトを直接生成しない方法)取得
            ElementPenFragmentDirect2D1 pen = context.CreateSystemPen(colorUpper);
            SolidElementBrushFragmentDirect2D1 brush = context.CreateSolidBrush(colorLower);

            if (pen != null || brush != null)
            {
                //変形行列生成
                var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

                //直線の描画を描画項目に追加
                PolygonElementDrawFragmentDirect2D1 cacheline = new PolygonElementDrawFragmentDirect2D1(
                    brush,
                    pen,
                    elementToSectionMatrix,
                    polygon);

                context.AddFragment(cacheline);
            }
        }

        //Direct3D112D版の描画
        private void Draw2D(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            // Same flow as the Direct2D1 version, also with no render-update check, using the
            // Direct3D112D fragment types.
            View2D view = context.View;

            //基本的な計算処理を代表部分によって実行する
            Polygon2D polygon = GetTriangle(view);

            //色取得
            Color colorUpper, colorLower;
            this.GetColors(out colorUpper, out colorLower);

            //キャッシュ(描画でC#オブジェクトを直接生成しない方法)取得
            ElementPenFragmentDirect3D112D pen = context.CreateSystemPen(colorUpper);
            SolidElementBrushFragmentDirect3D112D brush = context.CreateSolidBrush(colorLower);

            if (pen != null || brush != null)
            {
                //変形行列生成
                var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

                //直線の描画を描画項目に追加
                PolygonElementDrawFragmentDirect3D112D cacheline = new PolygonElementDrawFragmentDirect3D112D(
                    brush,
                    pen,
                    elementToSectionMatrix,
                    polygon);

                context.AddFragment(cacheline);
            }
        }
        #endregion

        #region 描画操作の基本処理 Element operation

        //要素の描画サイズの取得処理
        protected override bool OperateCore(
                ElementOperation operation,
                OperationElementModifier modifier)
        {
            // Only bounds queries are handled here; every other operation goes to the base class.
            GetBoundsElementOperation getSizeOp = operation as GetBoundsElementOperation;
            if (getSizeOp != null)
            {
                return this.OperateCore(getSizeOp, modifier);
            }

            //継承先のメソッドへ
            return base.OperateCore(operation, modifier);
        }


        //描画サイズの取得処理
        private static Rect2D GetBoundsCore(
        Polygon2D polygon,
        bool requiresExact,
        OperationElementModifier modifier,
        Matrix2D? matrixOverride)
        {
            // GetMatrix2D derives the matrix to apply from modifier and matrixOverride, or null
            // when there is none. requiresExact then chooses between exact and rough bounds, each
            // in transformed or untransformed form.
            Matrix2D? inputMatrix = GetBoundsElementOperation.GetMatrix2D(modifier, matrixOverride);

            if (requiresExact)
            {
                if (inputMatrix != null)
                {
                    return polygon.GetTransformedBounds(inputMatrix.Value);
                }
                else
                {
                    return polygon.Bounds;
                }
            }
            else if (inputMatrix != null)
            {
                return polygon.GetTransformedRoughBounds(inputMatrix.Value);
            }
            else
            {
                return polygon.RoughBounds;
            }
        }

        //描画サイズの取得処理
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // A non-2D view cannot size the arrow, since GetTriangle needs View2D's scaling, so
            // the operation is reported as not handled.
            View2D view = operation.View as View2D;
            if (view == null)
            {
                return false;
            }

            Polygon2D polygon = GetTriangle(view);

            bool requiresExact = operation.RequiresExact;
            Rect2D bounds = GetBoundsCore(polygon, requiresExact, modifier, operation.Matrix2D);
            // The bounds are stored as drawing bounds, marked exact or rough to match what was
            // computed.
            operation.SetBounds(bounds, ElementBoundsPurpose.DrawingBounds, requiresExact, false);

            return true;

        }

        //描画サイズの取得処理(旧形式)
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // Obsolete entry point that forwards to OperateCore with the same arguments.
            return this.OperateCore(operation, modifier);
        }
        #endregion
    }
}
