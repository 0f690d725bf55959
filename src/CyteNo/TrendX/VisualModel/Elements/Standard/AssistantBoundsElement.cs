/*
 * Draws an assistant rectangle that marks a region, with a translucent fill and an outline, on
 * several rendering backends. Draw picks a backend-specific DrawCore overload from the concrete
 * type of the draw context. The 2D backends clip the rectangle against a slightly enlarged
 * viewport before building a fragment. The 3D backends pass the whole 3D rectangle and the
 * element-to-world matrix to a fragment instead. Bounds, primitive-enumeration and hit-test
 * operations go through a type switch in OperateCore, and cloning, loading and saving all throw
 * NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{

    /// <summary>
    /// <para>物件描画表面の範囲を示す要素です。</para>
    /// </summary>
    public class AssistantBoundsElement : Element
    {
        #region コンストラクタ
        /// <summary>
        /// <see cref="AssistantBoundsElement"/>
        /// クラスの新しいインスタンスを、指定したファクトリを使用して初期化します。
        /// </summary>
        /// <param name="factory">このインスタンスが属するファクトリ。</param>
        protected AssistantBoundsElement(ElementFactory factory) :
            base(factory)
        { }

        /// <summary>
        /// 既定のファクトリを使用して初期化します。
        /// </summary>
        public AssistantBoundsElement()
            : this(AssistantBoundsElementFactory.Instance)
        { }
        #endregion
        #region プロパティ
        /// <summary>
        /// 描画範囲を取得または設定します。
        /// </summary>
        public CyteNo.TrendX.Math.Geometry3D.Rect3D Rect;

        /// <summary>
        /// ペンの色を取得または設定します。
        /// </summary>
        public uint Color = 0xff000000;
        #endregion
        #region メソッド

        #region 描画
        /// <summary>
        /// 要素を描画します。
        /// </summary>
        /// <param name="context">描画内容。</param>
        /// <param name="modifier">要素修飾子。</param>
        public override void Draw(
            ElementDrawContext context, OperationElementModifier modifier)
        {
            // Base drawing always runs first. The assistant rectangle itself is drawn only when
            // the view's behavior lacks the SkipAssistants flag.
            base.Draw(context, modifier);
            if (!context.View.Behavior.HasFlag(ViewBehavior.SkipAssistants))
            {
                #region 物件関連描画
                // The first matching type wins, so if any of these context types derives from
                // another, the more specific check must stay earlier. A context that matches none
                // of them draws no rectangle.
                if (context is CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementDrawContextDirect3D112D)
                {
                    DrawCore((CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementDrawContextDirect3D112D)context, modifier);
                }
                else if (context is CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementDrawContextDirect2D1)
                {
                    DrawCore((CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementDrawContextDirect2D1)context, modifier);
                }
                else if (context is CyteNo.TrendX.VisualModel.Devices.Direct3D11.ElementDrawContextDirect3D11)
                {
                    DrawCore((CyteNo.TrendX.VisualModel.Devices.Direct3D11.ElementDrawContextDirect3D11)context, modifier);
                }
                else if (context is ElementDrawContextWpf2D)
                {
                    DrawCore((ElementDrawContextWpf2D)context, modifier);
                }
                else if (context is ElementDrawContextGdi2D)
                {
                    DrawCore((ElementDrawContextGdi2D)context, modifier);
                }
                else if (context is ElementDrawContextDirect3D9)
                {
                    DrawCore((ElementDrawContextDirect3D9)context, modifier);
                }

                #endregion
            }
        }

        #region 描画範囲
        /// <summary>
        /// Clips the element's rectangle to the viewport, after growing the viewport by a tenth of
        /// its larger side. For an 800 by 600 viewport, Inflate is called with 80. A rectangle that
        /// reaches past the view is cut off outside the visible area, so its clipped edges are not
        /// seen. A rectangle with no overlap gives an empty result, which the 2D callers treat as
        /// nothing to draw.
        /// </summary>
        private Rect2D GetDrawRect(View2D view)
        {
            var viewportRect = view.ViewportRect.Bounds;
            var inflate = System.Math.Max(viewportRect.Size.X, viewportRect.Size.Y) / 10;
            viewportRect.Inflate(inflate);

            // Rect is a 3D rectangle and is converted explicitly to the 2D type before the
            // intersection.
            var rect = (Rect2D)Rect;
            rect.Intersect(viewportRect);

            return rect;
        }
        #endregion
        #region ブラシ・ペン
        /// <summary>
        /// The pen uses Color unchanged. The brush keeps the same RGB but takes its alpha from the
        /// shared EditTools setting. Color here is a value type, so setting brushColor.A after the
        /// chained assignment leaves penColor untouched.
        /// </summary>
        private void GetColors(out Color brushColor, out Color penColor)
        {
            penColor = brushColor = ColorType.ArgbToColor(Color);
            brushColor.A = EditTools.AssistantElementBrushColorAlpha;
        }
        #endregion

        #region Direct3D11
        private void DrawCore(ElementDrawContextDirect3D11 context, OperationElementModifier modifier)
        {
            GetColors(out var brushColor, out var penColor);
            // The fragment is skipped only when both alphas are zero. Because the brush alpha is
            // fixed by EditTools, this happens only when that setting and the pen alpha are both
            // zero.
            if (brushColor.A == 0 && penColor.A == 0)
            {
                return;
            }

            // The matrix may be null. The Direct3D11 fragment then draws the rectangle without
            // pushing a transform.
            var pxToWorldMatrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

            // Unlike the 2D paths, the full 3D Rect is passed through with no viewport clipping.
            var drawFragment = new AssistantBoundsElementDrawFragmentDirect3D11(brushColor, penColor, pxToWorldMatrix, Rect);
            context.AddFragment(drawFragment);
        }
        #endregion
        #region Direct3D11 2D
        private void DrawCore(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            var view = context.View;
            // The rectangle is clipped before any pen or brush is created, so an off-screen
            // element does no resource work.
            var rect = GetDrawRect(view);
            if (rect.IsEmpty)
            {
                return;
            }

            Color brushColor, penColor;
            GetColors(out brushColor, out penColor);

            // Either creation may return null. A fragment is built when at least one of them
            // exists, so it may receive a null pen or a null brush.
            var pen = context.CreateSystemPen(penColor);
            var brush = context.CreateSolidBrush(brushColor);
            if (pen == null && brush == null)
            {
                return;
            }

            // The combined Direct3D11 2D context uses a generic rectangle fragment, not a fragment
            // specific to this element.
            var drawFragment = new RectBrushPenFragmentDirect3D11(brush, pen, rect);
            context.AddFragment(drawFragment);
        }
        #endregion
        #region Direct2D1
        private void DrawCore(Devices.Direct2D1.ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            var view = context.View;
            var rect = GetDrawRect(view);
            if (rect.IsEmpty)
            {
                return;
            }

            Color brushColor, penColor;
            GetColors(out brushColor, out penColor);

            var pen = context.CreateSystemPen(penColor);
            var brush = context.CreateSolidBrush(brushColor);
            if (pen == null && brush == null)
            {
                return;
            }

            // This path mirrors the Direct3D11 2D path, with a Direct2D1 rectangle fragment at the
            // end.
            var drawFragment = new RectBrushPenFragmentDirect2D1(brush, pen, rect);
            context.AddFragment(drawFragment);
        }
        #endregion

        #region Direct3D9
        private void DrawCore(ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
        {
            // The Direct3D9 path uses the model's element type resources rather than the view's
            // viewport, so it skips GetDrawRect.
            var model = context.Model;
            GetColors(out var brushColor, out var penColor);

            if (brushColor.A == 0 && penColor.A == 0)
            {
                return;
            }

            var pxToWorldMatrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

            // The shared per-type resource is looked up on each draw and handed to the fragment,
            // so each fragment need not fetch it again.
            var assistantBoundsTypeResource = model.ElementTypeResources.
                GetItem<AssistantBoundsElementTypeResourceDirect3D9>();
            var drawFragment = new
                AssistantBoundsDrawFragment(
                assistantBoundsTypeResource, brushColor, penColor, pxToWorldMatrix, Rect);
            context.AddFragment(drawFragment);
        }
        #endregion
        #region Gdi2D
        /// <summary>
        /// When the context asks for a render update, the update is given the clipped rectangle and
        /// true is returned. DrawCore then stops on that pass without adding a fragment.
        /// </summary>
        private bool UpdateRenderIfNeeded(ElementDrawContextGdi2D context, Rect2D rect)
        {
            if (!context.NeedsUpdateRender())
            {
                return false;
            }

            context.UpdateRender(rect);
            return true;
        }

        private void DrawCore(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            var view = context.View;
            var rect = GetDrawRect(view);
            if (rect.IsEmpty)
            {
                return;
            }
            // The update check comes after clipping, so only a non-empty rectangle is passed to
            // UpdateRender.
            if (UpdateRenderIfNeeded(context, rect))
            {
                return;
            }

            Color brushColor, penColor;
            GetColors(out brushColor, out penColor);

            var pen = context.CreateSystemPen(penColor);
            var brush = context.CreateSolidBrush(brushColor);
            if (pen == null && brush == null)
            {
                return;
            }

            var drawFragment =
                new AssistantBoundsElementDrawFragmentGdi2D(brush, pen, rect);
            context.AddFragment(drawFragment);
        }
        #endregion
        #region Wpf2D
        /// <summary>
        /// This is the same update handshake as the Gdi2D overload, for the WPF context type.
        /// </summary>
        private bool UpdateRenderIfNeeded(ElementDrawContextWpf2D context, Rect2D rect)
        {
            if (!context.NeedsUpdateRender())
            {
                return false;
            }

            context.UpdateRender(rect);
            return true;
        }

        private void DrawCore(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            var view = context.View;
            var rect = GetDrawRect(view);
            if (rect.IsEmpty)
            {
                return;
            }
            // When an update was requested, that pass adds no fragment. Pens and brushes are
            // created only on passes that actually draw.
            if (UpdateRenderIfNeeded(context, rect))
            {
                return;
            }

            Color brushColor, penColor;
            GetColors(out brushColor, out penColor);

            var pen = context.CreateSystemPen(penColor);
            var brush = context.CreateSolidBrush(brushColor);
            if (pen == null && brush == null)
            {
                return;
            }

            var drawFragment =
                new RectangleDrawFragmentWpf2D(brush, pen, rect);
            context.AddFragment(drawFragment);
        }
        #endregion
        #endregion

        #region GetBoundsElementOperation
        /// <summary>
        /// <para><paramref name="operation"/> で指定された操作を行います。</para>
        /// <para><paramref name="modifier"/> には、配置変形状態等を修飾する要素修飾子を指定します。</para>
        /// </summary>
        /// <param name="operation">境界を取得する操作。</param>
        /// <param name="modifier">要素修飾子。</param>
        /// <returns>実行に成功した時は true。それ以外で false。</returns>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // The bounds start from the untransformed 3D rectangle. They are then mapped through
            // the operation's matrix, if it has one, so the reported box encloses the transformed
            // corners.
            var rect = Rect.Bounds;
            var matrix = operation.GetMatrix3D(modifier);

            if (matrix != null)
            {
                rect = rect.GetTransformedBounds(matrix.Value);
            }

            // The result is reported as requested bounds, and the method returns true whatever the
            // rectangle is, even when it is empty.
            operation.SetBounds(rect, ElementBoundsPurpose.Requested, true, false);

            return true;
        }
        #endregion
        #region EnumeratePrimitives2DElementOperation
        /// <inheritdoc cref="EnumeratePrimitives2DElementOperation({View2D view,Matrix3 basicTransformation})" />
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            // In 2D the rectangle is reported as one Geometry-area primitive, using the same
            // 3D-to-2D conversion that drawing uses, but without viewport clipping.
            return operation.Act(modifier, (Rect2D)Rect, true, EnumeratedPrimitive2DArea.Geometry);
        }
        #endregion
        #region EnumeratePrimitives3DElementOperation
        /// <inheritdoc cref="EnumeratePrimitives3DElementOperation({View3D view,Matrix4 basicTransformation})" />
        protected bool OperateCore(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier)
        {
            // In 3D the full Rect is enumerated, with null passed in place of a 2D rectangle.
            return operation.Act(modifier, null, Rect, true, true, true);
        }
        #endregion
        #region HitTestElementOperation
        /// <inheritdoc cref="HitTestElementOperation({View2D view,Matrix3 basicTransformation,Point2 hitPoint,double? aperture})"/>
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            // Hit testing is delegated by view dimension, and this element is passed as the
            // target. A view that is neither View2D nor View3D gets true with no test performed.
            if (operation.View is Base2D.View2D)
            {
                return HitTest2DElementImplementer.Operate(operation, modifier, this);
            }
            if (operation.View is Base3D.View3D)
            {
                return HitTest3DElementImplementer.Operate(operation, modifier, this);
            }
            return true;
        }
        #endregion
        #region Operate實裝

        #region 共通化できないメソッド
        #region Obsolete
        /// <inheritdoc cref="OperateCore(GetBoundsElementOperation,OperationElementModifier )" />
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // Each obsolete Operate overload only forwards to the OperateCore overload with the
            // same operation type.
            return OperateCore(operation, modifier);
        }

        /// <inheritdoc cref="OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )" />
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <inheritdoc cref="OperateCore(EnumeratePrimitives3DElementOperation,OperationElementModifier )" />
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("OperateCore(EnumeratePrimitives3DElementOperation,OperationElementModifier )")]
        protected bool Operate(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <inheritdoc cref="OperateCore(HitTestElementOperation,OperationElementModifier )" />
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #endregion

        /// <summary>
        /// <para><paramref name="operation"/> で指定された操作を行います。</para>
        /// <para><paramref name="modifier"/> には、配置変形状態等を修飾する要素修飾子を指定します。</para>
        /// </summary>
        /// <param name="operation">操作。</param>
        /// <param name="modifier">要素修飾子。</param>
        /// <returns>実行に成功した時は true。それ以外で false。</returns>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            // Dispatches on the runtime operation type to the typed overloads above. Any operation
            // not listed falls through to the base class.
            if (operation is GetBoundsElementOperation)
            {
                return OperateCore((GetBoundsElementOperation)operation, modifier);
            }
            if (operation is EnumeratePrimitives2DElementOperation)
            {
                return OperateCore((EnumeratePrimitives2DElementOperation)operation, modifier);
            }
            if (operation is EnumeratePrimitives3DElementOperation)
            {
                return OperateCore((EnumeratePrimitives3DElementOperation)operation, modifier);
            }
            if (operation is HitTestElementOperation)
            {
                return OperateCore((HitTestElementOperation)operation, modifier);
            }

            return base.OperateCore(operation, modifier);
        }
        #endregion
        #endregion

        /// <inheritdoc/>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            // Only the pen color and the rectangle are written. The brush color is derived from
            // Color during drawing and is not stored on the element.
            documentator.AddParagraph("pen color={0}", ColorType.FromArgb(Color));
            documentator.AddParagraph("rect={0}", Rect);
        }

        #region Clone相当
        /// <inheritdoc/>
        protected override Element CloneCore()
        {
            // Cloning, loading and saving all throw, so this element cannot be duplicated or
            // persisted through the base Element paths.
            throw new NotSupportedException();
        }
        #endregion
        #region Load
        /// <inheritdoc/>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            // Loading from XML is not supported, so this element must be built in code, for
            // example through the public constructor.
            throw new NotSupportedException();
        }
        #endregion
        #region Save
        /// <inheritdoc/>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            // Saving throws as well, so any storer that reaches this element stops with
            // NotSupportedException.
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// 描画範囲を示す矩形を描画するフラグメントです。
    /// </summary>
    public sealed class AssistantBoundsElementDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
    {
        #region コンストラクタ
        /// <summary>
        /// <see cref="AssistantBoundsElementDrawFragmentDirect3D11"/>
        /// クラスの新しいインスタンスを、
        /// 指定したブラシで構成される
        /// フラグメントを表すように初期化します。
        /// </summary>
        /// <param name="brushColor">ブラシ色。</param>
        /// <param name="penColor">ペン色。</param>
        /// <param name="matrix">行列。</param>
        /// <param name="rect">矩形。</param>
        public AssistantBoundsElementDrawFragmentDirect3D11(
            Color brushColor, Color penColor, Matrix4? matrix, CyteNo.TrendX.Math.Geometry3D.Rect3D rect)
        {
            // The colors are stored as ARGB integers because the box-outline resource's Draw takes
            // them in that form.
            m_brushColorArgb = ColorType.ToArgb(brushColor);
            m_penColorArgb = ColorType.ToArgb(penColor);
            this.m_matrix = matrix;
            this.m_rect = rect;
        }
        #endregion

        #region フィールド
        /// <summary>
        /// All drawing inputs are captured at construction and are read-only, so one fragment
        /// always draws the same rectangle, colors and transform.
        /// </summary>
        private readonly uint m_brushColorArgb;
        private readonly uint m_penColorArgb;
        private readonly Matrix4? m_matrix;
        private readonly CyteNo.TrendX.Math.Geometry3D.Rect3D m_rect;

        /// <summary>
        /// Fetched lazily on the first Draw and then cached in the fragment for every later draw.
        /// </summary>
        private BoxOutlineDrawResource m_typeResource;
        #endregion
        #region 描画
        /// <inheritdoc/>
        public override void Draw(ElementDrawFragmentContextDirect3D11 context)
        {
            if (m_typeResource == null)
            {
                // The resource comes from the fragment context rather than the element draw
                // context, so it cannot be resolved until Draw is called.
                m_typeResource = context.GetElementTypeResource<BoxOutlineDrawResource>();
            }

            if (m_matrix != null)
            {
                var matrix = m_matrix;

                // Push and pop are paired in try/finally so the context's transform stack stays
                // balanced even if the resource's Draw throws.
                context.PushTransform(matrix.Value);
                try
                {
                    m_typeResource.Draw(m_brushColorArgb, m_penColorArgb, m_rect);
                }
                finally { context.PopTransform(); }
            }
            else
            {
                // With no matrix, the rectangle is drawn in the current transform of the fragment
                // context.
                m_typeResource.Draw(m_brushColorArgb, m_penColorArgb, m_rect);
            }
        }
        #endregion
    }
}
