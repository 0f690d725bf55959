using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    /// <summary>
    /// GDI に基づいた単色の要素の描画で使用されるブラシの断片を表します。
    /// このクラスは継承できません。
    /// </summary>
    public sealed class SolidElementBrushFragmentGdi2D : ElementBrushFragmentGdi2D
    {
        /// <summary>
        /// 要素の内側で使用される ARGB カラーです。
        /// </summary>
        private readonly uint fillColor;

        /// <summary>
        /// 指定された状態色と要素の内側で使用される色からブラシの断片を初期化して、<see cref="SolidElementBrushFragmentGdi2D"/> クラスのインスタンスを作成します。
        /// </summary>
        /// <param name="stateColor">状態色です。</param>
        /// <param name="color">要素の内側で使用される色です。</param>
        public SolidElementBrushFragmentGdi2D ( uint stateColor, Color color )
            : base ( stateColor )
        {
            // The colour is stored as packed ARGB so that CreateBrush can test its alpha byte like
            // the state colour.
            this.fillColor = ColorType.ToArgb ( color );
        }

        /// <summary>
        /// 指定された状態色と要素の内側で使用される色からブラシの断片を初期化して、<see cref="SolidElementBrushFragmentGdi2D"/> クラスのインスタンスを作成します。
        /// </summary>
        /// <param name="stateColor">状態色です。</param>
        /// <param name="color">要素の内側で使用される色です。</param>
        public SolidElementBrushFragmentGdi2D ( uint stateColor, uint color )
            : base ( stateColor )
        {
            this.fillColor = color;
        }

        /// <summary>
        /// 指定された状態色から消しゴムペンを構成する <see cref="SolidElementBrushFragmentGdi2D"/> クラスのインスタンスを作成します。
        /// </summary>
        /// <param name="stateColor">状態色です。</param>
        internal SolidElementBrushFragmentGdi2D ( uint stateColor )
            : base ( stateColor, true )
        {
        }

        /// <summary>
        /// 指定された次元数でのブラシを作成します。
        /// </summary>
        /// <param name="context">要素の描画コンテキストです。</param>
        /// <param name="elementPosition">要素の座標を論理ディスプレイを基準にして表したものです。</param>
        /// <param name="translation">
        /// 非 null の場合、この要素は移動要素であり、ストロークパターンの適用時に、この変位の実装を使用して線分を移動する必要があります。
        /// </param>
        /// <returns></returns>
        public override ElementBrushGdi2D CreateBrush ( ElementDrawFragmentContextGdi2D context, Vector2 elementPosition, Vector2? translation )
        {
            // The brush is created if either the fill colour or the state colour is visible. With
            // a transparent fill, the brush still paints the state overlay.
            if ( ( this.fillColor & 0xFF000000U ) != 0U || ( this.StateColor & 0xFF000000U ) != 0U )
            {
                // A transparent fill colour yields a null fill provider inside ElementBrushGdi2D,
                // so only the state colour is drawn.
                return new ElementBrushGdi2D ( this, this.fillColor );
            }

            // Returns null when both the fill colour and the state colour have alpha 0, since
            // there is nothing to paint.
            return null;
        }
    }
}
