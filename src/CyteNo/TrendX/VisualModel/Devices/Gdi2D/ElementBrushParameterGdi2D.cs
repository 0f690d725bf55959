using System.Diagnostics;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    /// <summary>
    /// GDI を基にした要素の描画で使用されるブラシのパラメータを表します。
    /// このクラスは継承できません。
    /// </summary>
    [DebuggerDisplay ( "状態色 = 0x{StateColor,x}, 背景色 = 0x{BackgroundColor,x}" )]
    public sealed class ElementBrushParameterGdi2D : ElementBrushParameter2D
    {
        /// <summary>
        /// 新しい <see cref="ElementBrushParameterGdi2D"/> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="context">要素を描画するための情報です。</param>
        /// <param name="modifier">要素と関係する <see cref="OperationElementModifier"/> です。</param>
        /// <param name="states">要素の状態を表した列挙型の値をビットフィールド演算したものです。</param>
        /// <param name="stateColor">要素の ARGB カラーです。</param>
        /// <param name="getBounds">要素の外接矩形の座標を論理ディスプレイを基準にして取得するデリゲートです。</param>
        public ElementBrushParameterGdi2D ( ElementDrawContextGdi2D context, OperationElementModifier modifier, ElementStates states, uint stateColor, Material.GetElementBounds2D getBounds )
            : base ( context, modifier, states, stateColor, getBounds )
        {
        }

        /// <summary>
        /// 要素を描画するための情報を表す <see cref="ElementDrawContextGdi2D"/> クラスのインスタンスを取得します。
        /// </summary>
        public new ElementDrawContextGdi2D Context
        {
            get
            {
                // The cast holds because the only constructor accepts an ElementDrawContextGdi2D,
                // so the base stores one.
                return ( ElementDrawContextGdi2D )base.Context;
            }
        }
    }
}
