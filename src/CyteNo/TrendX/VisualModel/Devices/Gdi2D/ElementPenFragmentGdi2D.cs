using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    /// <summary>
    /// <see cref="ElementPenGdi2D"/> の持つペンオブジェクトの定義を表します。
    /// このクラスは継承できません。
    /// </summary>
    public sealed class ElementPenFragmentGdi2D : ElementPenFragment2D
    {
        /// <summary>
        /// 指定されたパラメータによって初期化された新しい <see cref="ElementPenFragmentGdi2D"/> クラスのインスタンスを作成します。
        /// 背景色のパターンが使用されます。
        /// </summary>
        /// <param name="backgroundThickness">背景色のパターンの線分の太さです。</param>
        /// <param name="dashStyle">
        /// 前景色のパターンの線分形式のパターンを波線した線分の相対長です。
        /// 例えば、40, 30, 20, 10 の場合、太線を40進んだ後、太線を30の線分群を破線の間隔を配置して移動した後、
        /// 細線を20の線分を破線の間隔を配置して進み、細線を10の線分を身関戦の間隔を配置して移動する動作を反復します。
        /// </param>
        /// <param name="backgroundColor">背景色のパターンで使用される色です。</param>
        internal ElementPenFragmentGdi2D ( double backgroundThickness, double[] dashStyle, Color backgroundColor )
            : base ( backgroundThickness, dashStyle, backgroundColor )
        {
        }

        /// <summary>
        /// 指定されたパラメータによって初期化された新しい <see cref="ElementPenFragmentGdi2D"/> クラスのインスタンスを作成します。
        /// </summary>
        /// <param name="backgroundThickness">背景色のパターンの線分の太さです。</param>
        /// <param name="foregroundThickness">最前面のパターンの線分の太さです。</param>
        /// <param name="dashStyle">
        /// 最前面のパターンの線分形式のパターンを波線した線分の相対長です。
        /// 例えば、40, 30, 20, 10 の場合、太線を40進んだ後、太線を30の線分群を破線の間隔を配置して移動した後、
        /// 細線を20の線分を破線の間隔を配置して進み、細線を10の線分を身関戦の間隔を配置して移動する動作を反復します。
        /// </param>
        /// <param name="backgroundColor">背景色のパターンで使用される色です。</param>
        /// <param name="foregroundColor">最前面のパターンで使用される色です。</param>
        internal ElementPenFragmentGdi2D ( double backgroundThickness, double foregroundThickness, double[] dashStyle, Color backgroundColor, Color foregroundColor )
            : base ( backgroundThickness, foregroundThickness, dashStyle, backgroundColor, foregroundColor )
        {
        }

        /// <summary>
        /// 指定されたパラメータによって初期化された新しい <see cref="ElementPenFragmentGdi2D"/> クラスのインスタンスを作成します。
        /// 背景色は ARGB カラー 0 になります。
        /// </summary>
        /// <param name="backgroundThickness">背景色のパターンの線分の太さです。</param>
        /// <param name="dashStyle">線分形式のパターンの相対長です。</param>
        /// <param name="isEraser">消しゴムとして使用されるペンかどうかを表す値です。</param>
        private ElementPenFragmentGdi2D ( double backgroundThickness, double[] dashStyle, bool isEraser )
            : base ( backgroundThickness, dashStyle, 0u, isEraser )
        {
        }

        /// <summary>
        /// 消しゴムとして使用されるペンの断片を作成します。
        /// </summary>
        /// <param name="backgroundThickness">背景色のパターンの線分の太さです。</param>
        /// <param name="dashStyle">
        /// 前景色のパターンの線分形式のパターンを波線した線分の相対長です。
        /// 例えば、40, 30, 20, 10 の場合、太線を40進んだ後、太線を30の線分群を破線の間隔を配置して移動した後、
        /// 細線を20の線分を破線の間隔を配置して進み、細線を10の線分を身関戦の間隔を配置して移動する動作を反復します。
        /// </param>
        internal static ElementPenFragmentGdi2D CreateEraser ( double backgroundThickness, double[] dashStyle )
        {
            return new ElementPenFragmentGdi2D ( backgroundThickness, dashStyle, true );
        }

        /// <summary>
        /// この定義から <see cref="ElementPenGdi2D"/> を作成します。
        /// 描画される線分が無い場合は null を戻します。
        /// </summary>
        /// <param name="quality">描画の品質設定です。</param>
        internal ElementPenGdi2D CreatePen ( RenderQualityGdi2D quality )
        {
            // A non-null but empty dash array means no line is drawn at all. A null array is not
            // this case and goes on to the checks below.
            if ( this.DashStyle != null && this.DashStyle.Length == 0 )
            {
                return null;
            }

            // A layer is drawable only if its thickness is non-zero.
            bool bgOK = this.BackgroundThickness != 0d;
            bool fgOK = this.ForegroundThickness != 0d;
            // Eraser pens ignore colour, because their colour is set to ARGB 0 and the check would
            // otherwise always reject them.
            if ( this.IsEraser == false )
            {
                // An alpha byte of zero is fully transparent. For example, 0x00FF0000 is dropped
                // while 0x80FF0000 is kept.
                if ( ( this.BackgroundColor & 0xFF000000U ) == 0U )
                {
                    bgOK = false;
                }

                if ( ( this.ForegroundColor & 0xFF000000U ) == 0U )
                {
                    fgOK = false;
                }
            }

            // The pen is built if at least one layer survives, but both thicknesses and colours
            // are still passed to it unchanged.
            if ( bgOK || fgOK )
            {
                return new ElementPenGdi2D ( quality, this.BackgroundThickness, this.ForegroundThickness, this.DashStyle, this.BackgroundColor, this.ForegroundColor, this.IsEraser );
            }

            // A null result tells the caller that nothing is to be stroked.
            return null;
        }
    }
}
