/*
 * Supplies 3D element drawing with the colors and bounds it needs. AddImmediateBounds(Element, …)
 * runs a cached bounds operation on the element and passes any 3D result to the Rect3D overload,
 * which does nothing here and is meant for subclasses to override. GetPenColor and
 * GetMaterialColor choose a color by checking, in a fixed order, whether the referential block is
 * visible, then the element's state flags, then the view's editing tools and background.
 * GetBrushColor converts 0xAARRGGBB values through the base class, and its opacity overload scales
 * the resulting alpha. Condition starts with both Opacity and Transparency set and can only be
 * changed from inside the assembly.
 */
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// 要素の描画処理から必要な情報を提供します。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public class ElementDrawContext3D : ElementDrawContext
    {
        /// <summary>
        /// Created on the first AddImmediateBounds call and reused for every later element drawn by
        /// this context, so it keeps the Model and View that were current when it was created.
        /// </summary>
        GetBoundsElementOperation op;
        /// <summary>
        /// 描画が必要になる範囲に要素を追加します。
        /// </summary>
        /// <param name="element">処理を続行する<see cref="Element"/>です。</param>
        /// <param name="modifier">要素の処理後に要素を指定する状態です。</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        protected override sealed void AddImmediateBounds(Element element, OperationElementModifier modifier)
        {
            // The operation is built here rather than in the constructors, so Model and View are
            // read at the first call.
            if (this.op == null)
                this.op = new GetBoundsElementOperation(this.Model, this.View, ElementBoundsType.Element);

            // The result is read only when Operate returns true; otherwise nothing is added for
            // this element.
            if (element.Operate(this.op, modifier))
            {
                // ResultDrawBounds can be null, for example when the element has no drawable
                // extent, and then no bounds are added.
                Rect3D? bounds = this.op.ResultDrawBounds;
                if (bounds.HasValue)
                    AddImmediateBounds(bounds.Value);
            }
        }

        /// <summary>
        /// 現在の描画処理で必要になる範囲に位置と大きさを指定して要素の境界を追加します。
        /// </summary>
        /// <param name="bounds">追加する座標の基になる範囲です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        protected virtual void AddImmediateBounds(Rect3D bounds)
        { }

        /// <summary>
        /// 取扱い要素の描画条件を設定または取得します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        ElementDrawCondition3D condition = ElementDrawCondition3D.Opacity | ElementDrawCondition3D.Transparency;

        /// <summary>
        /// 指定された<paramref name="model"/>、<paramref name="method"/>を使用して<see cref="ElementDrawContext3D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="model">使用される<see cref="Model"/>です。</param>
        /// <param name="method">使用される<see cref="ElementDrawMethod"/>です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public ElementDrawContext3D(Model model, ElementDrawMethod method)
            : base(model, method)
        { }

        /// <summary>
        /// 指定された<paramref name="renderTarget"/>、<paramref name="method"/>を使用して<see cref="ElementDrawContext3D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="renderTarget">使用される<see cref="RenderTarget"/>です。</param>
        /// <param name="method">使用される<see cref="ElementDrawMethod"/>です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        protected ElementDrawContext3D(RenderTarget renderTarget, ElementDrawMethod method)
            : base(renderTarget, method)
        { }

        /// <summary>
        /// 3次元ベースビュー タイプのビュー コントロールを取得します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public new View3D View { get { return (View3D)base.View; } }

        /// <summary>
        /// 3次元ベースモデル拡張機能を取得します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public ModelExtension3D ModelExtension { get { return Model.GetExtension<ModelExtension3D>(); } }

        /// <summary>
        /// 3次元要素の描画条件を取得します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public ElementDrawCondition3D Condition
        {
            get { return this.condition; }
            internal set { this.condition = value; }
        }
        /// <summary>
        /// 要素のフレーム色の表現に使用する色を提供します。
        /// </summary>
        /// <param name="states">使用する<see cref="ElementStates"/>です。</param>
        /// <param name="color">0xAARRGGBB形式で指定する色です。</param>
        /// <returns>要素のフレーム色の表現に使用する色です。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public Color GetPenColor(ElementStates states, uint color)
        {
            // When the referential block is hidden, every element takes the background color,
            // whatever its states or its own color.
            if (!this.ReferentialBlock.IsVisible)
                return this.View.EnabledBackground.Color;

            // HighOcclusion is checked before LowOcclusion, so an element with both flags gets the
            // assistant pen color. Both checks come before selection and ignore the element's own
            // color.
            if ((states & ElementStates.HighOcclusion) != 0)
                return this.View.EnabledEditTools.AssistantElementPenColor;
            if ((states & ElementStates.LowOcclusion) != 0)
                return this.View.EnabledEditTools.HighlightedElementPenColor;

            // Converts the packed 0xAARRGGBB value into a Color; for example 0xFF0000FF gives an
            // opaque blue.
            var col = ColorType.ArgbToColor(color);

            // Selection changes the color only while the edit tools show selections; otherwise the
            // element falls through to the underlay or background rules below.
            if ((states & ElementStates.Selected) != 0)
            {
                var tools = this.View.EnabledEditTools;
                if (tools.SelectionIsVisible)
                    return tools.GetElementDrawColor(col);
            }
            // Underlay views tint every non-selected element through the edit tools instead of the
            // background.
            if ((this.View.Behavior & ViewBehavior.UnderlayContents) != 0)
            {
                var tools = this.View.EnabledEditTools;
                return tools.GetUnderlayElementDrawColor(col);
            }

            return this.View.EnabledBackground.GetElementDrawColor(col);
        }

        /// <summary>
        /// 要素の補助的なブラシ色の表現に使用される色を提供します。
        /// </summary>
        /// <param name="material">参考にする素材です。</param>
        /// <returns>要素の補助的なブラシ色の表現に使用する色です。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public Color GetAssistantPenColor(Material material)
        {
            // Returns Transparent only for a non-null material whose frame is hidden; a null
            // material gets the assistant pen color.
            return material != null && material.FrameIsVisible == false ? Colors.Transparent : this.View.EnabledEditTools.AssistantElementPenColor;
        }

        /// <summary>
        /// 指定した状態でカラー型の素材の色を要素描画で使用する色情報に変換して返します。
        /// </summary>
        /// <param name="states">要素の状態です。</param>
        /// <param name="material">使用する素材です。</param>
        /// <returns>要素描画で使用する色です。</returns>
        /// <remarks>
        /// <para>v2.4.0</para>
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public Color GetMaterialColor(ElementStates states, Material material)
        {
            // This check comes before the null check, so a null material still returns the
            // background color while the block is hidden.
            if (!this.ReferentialBlock.IsVisible)
                return this.View.EnabledBackground.Color;

            if (material == null)
                return Colors.Transparent;

            // A material that is not a SystemSolidMaterial does not use its own color and gets the
            // shared assistant brush color.
            if (!(material is SystemSolidMaterial))
                return this.View.EnabledEditTools.AssistantElementBrushColor;

            // For a solid material, its packed color goes through the same state-dependent brush
            // rules as GetBrushColor.
            var m = (SystemSolidMaterial)material;
            var col = GetBrushColor(states, m.Color);
            return col;
        }

        /// <summary>
        /// 要素の塗りの表現に使用する不透明度込みの色を提供します。
        /// </summary>
        /// <param name="states">使用する<see cref="ElementStates"/>です。</param>
        /// <param name="color">0xAARRGGBB形式で指定する色です。</param>
        /// <returns>要素の塗りの表現に使用する色です。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public Color GetBrushColor(ElementStates states, uint color)
        {
            return base.GetBrushColor(states, color, true);
        }

        /// <summary>
        /// 要素の塗りの表現に使用する不透明度指定された色を提供します。
        /// </summary>
        /// <param name="states">使用する<see cref="ElementStates"/>です。</param>
        /// <param name="color">0xAARRGGBB形式で指定する色です。</param>
        /// <param name="opacity">不透明度です。</param>
        /// <returns>要素の塗りの表現に使用する色です。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public Color GetBrushColor(ElementStates states, uint color, double opacity)
        {
            Color col = GetBrushColor(states, color);
            // Scales the alpha after the state rules have run and truncates the result; for
            // example A=200 with opacity 0.5 gives 100, and A=255 with opacity 0.3 gives 76.
            col.A = (byte)(col.A * opacity);
            return col;
        }
    }
}
