using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    /// <summary>
    /// 抽象的な GDI 要素の描画で使用されるブラシの断片を表すアブストラクトクラスです。
    /// </summary>
    public abstract class ElementBrushFragmentGdi2D : ElementBrushFragment2D
    {
        /// <summary>
        /// 新しい <see cref="ElementBrushFragmentGdi2D"/> クラスのインスタンスを作成します。
        /// </summary>
        /// <param name="stateColor">この断片の ARGB カラーです。</param>
        protected ElementBrushFragmentGdi2D ( uint stateColor )
            : base ( stateColor )
        {
        }

        /// <summary>
        /// 新しい <see cref="ElementBrushFragmentGdi2D"/> クラスのインスタンスを作成します。
        /// </summary>
        /// <param name="stateColor">この断片の ARGB カラーです。</param>
        /// <param name="isEraser">
        /// 初期化された時、この断片を含んだ <see cref="ElementBrushGdi2D"/> を描画するペンの <see cref="ElementPenGdi2D.IsEraser"/> に対する値です。
        /// </param>
        protected ElementBrushFragmentGdi2D ( uint stateColor, bool isEraser )
            : base ( stateColor, isEraser )
        {
        }

        /// <summary>
        /// この断片を含んだ <see cref="ElementBrushGdi2D"/> のブラシが作成した後でも、
        /// この断片定義に関連したリソースを保持するかどうかを判断します。
        /// 具体的には、<see cref="CreateBrush"/> メソッドから得られる <see cref="ElementBrushGdi2D"/> で使用されている
        /// リソースが、<see cref="ElementBrushGdi2D"/> が破棄された後で、この断片描画に伴って
        /// 破棄されるべきかどうかを判断するためのメソッドです。
        /// </summary>
        /// <returns></returns>
        public virtual bool KeepResources ()
        {
            // The default keeps resources, so UnkeepResources is called when the brush built from
            // this fragment is destroyed.
            return true;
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
        public abstract ElementBrushGdi2D CreateBrush ( ElementDrawFragmentContextGdi2D context, Vector2 elementPosition, Vector2? translation );

        /// <summary>
        /// この断片を含んだ <see cref="ElementBrushGdi2D"/> のブラシを破棄したとき、
        /// <see cref="KeepResources"/> が true を返却した場合のみ、
        /// 呼び出されるメソッドです。
        /// </summary>
        public virtual void UnkeepResources ()
        {
        }
    }
}
