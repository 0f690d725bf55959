using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// 要素を描画する能力を格納するための抽象クラスです。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public abstract class ElementBrushParameter3D : ElementBrushParameter
    {
        /// <summary>
        /// 要素の描画に必要な範囲を提供するオブジェクトを設定します。
        /// </summary>
        readonly Material.GetElementBounds2D getElementBounds;

        /// <summary>
        /// 指定した<paramref name="context"/>、<paramref name="modifier"/>、<paramref name="states"/>および<paramref name="getElementBounds"/>を使用して<see cref="ElementBrushParameter3D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="context">使用される<see cref="ElementDrawContext3D"/>です。</param>
        /// <param name="modifier">使用される<see cref="OperationElementModifier"/>です。</param>
        /// <param name="states">使用される<see cref="ElementStates"/>です。</param>
        /// <param name="getElementBounds">使用される<see cref="Material.GetElementBounds2D"/>です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        protected ElementBrushParameter3D(ElementDrawContext3D context, OperationElementModifier modifier, ElementStates states, Material.GetElementBounds2D getElementBounds)
            : base(context, modifier, states)
        {
            // Null is allowed here; it is handled in GetElementBounds.
            this.getElementBounds = getElementBounds;
        }
        /// <summary>
        /// 実行中の要素操作の描画コンテキストを取得します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public new ElementDrawContext3D Context { get { return (ElementDrawContext3D)base.Context; } }
        /// <summary>
        /// 要素のローカル座標の境界を取得します。
        /// </summary>
        /// <param name="matrix">境界を取得するのに使用する行列です。<B>(null 値の場合は<see cref="Material.GetTransformMatrix"/>メソッドを使用した<see cref="Material"/>のデフォルト値を使用します。)</B></param>
        /// <returns>取得した境界(ローカル座標)です。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public Rect2D GetElementBounds(Matrix2D? matrix)
        {
            // Without a bounds provider, a unit rectangle (0, 0, 1, 1) is returned, so callers
            // always get a usable non-empty rectangle.
            if (this.getElementBounds == null)
                return new Rect2D(0, 0, 1, 1);

            // A null matrix is passed through unchanged; the provider decides what null means.
            return this.getElementBounds(matrix);
        }
    }
}
