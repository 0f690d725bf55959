using System.Drawing;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    /// <summary>
    /// エラーを削減するための ElementDrawContext クラスです。
    /// このクラスは継承できません。
    /// </summary>
    public sealed class DumbElementDrawFragmentContextGdi2D : ElementDrawFragmentContextGdi2D
    {
        /// <summary>
        /// エラーを削減するための元の Graphics です。
        /// </summary>
        private readonly System.Drawing.Graphics sourceGraphics;

        /// <summary>
        /// 新しい <see cref="DumbElementDrawFragmentContextGdi2D"/> クラスのインスタンスを作成します。
        /// </summary>
        /// <param name="quality">描画の品質設定を表す <see cref="RenderQualityGdi2D"/> です。</param>
        /// <param name="graphics">描画で使用される GDI の <see cref="System.Drawing.Graphics"/> です。</param>
        /// <param name="rootScale">GDI 描画器を扱っている上位装置の論理ディスプレイの拡大率です。</param>
        /// <param name="devicePixelWidth">GDI 描画器を扱っている上位装置の物理ディスプレイの幅です。</param>
        /// <param name="devicePixelHeight">GDI 描画器を扱っている上位装置の物理ディスプレイの高さです。</param>
        /// <param name="scale">論理ディスプレイの拡大率です。</param>
        /// <param name="maxPenThickness">このTrendXコントロールに含まれるすべての線の描画要素のうち、ストローク属性の背景色、または最前面の太さの最大値です。</param>
        /// <param name="capsPenDashStyle">線のストローク属性の線分形式のパターンに含まれるすべての線分の各相対長の最大値を、最も太い線分の相対長として置き換えるかどうかを表す値です。</param>
        public DumbElementDrawFragmentContextGdi2D ( RenderQualityGdi2D quality, System.Drawing.Graphics graphics, double rootScale, int devicePixelWidth, int devicePixelHeight, double scale, double maxPenThickness, bool capsPenDashStyle )
            : base ( true, true, quality )
        {
            // The Graphics is supplied by the caller and only borrowed. ReleaseGraphics drops the
            // reference without disposing it.
            this.sourceGraphics = graphics;
            // Viewport settings are applied once at construction, because GetGraphics does not
            // recompute them.
            this.ApplyViewport ( rootScale, devicePixelWidth, devicePixelHeight, scale, maxPenThickness, capsPenDashStyle );
        }

        /// <summary>
        /// GDI の <see cref="System.Drawing.Graphics"/> を取得します。
        /// </summary>
        /// <returns></returns>
        internal override bool GetGraphics ()
        {
            // Every acquisition reuses the same Graphics and resets its PageUnit to pixels and its
            // quality settings, since other code may have changed them in between.
            this.Graphics = this.sourceGraphics;
            this.Graphics.PageUnit = GraphicsUnit.Pixel;
            this.Quality.ApplyTo ( this.Graphics );
            return true;
        }

        /// <summary>
        /// 取得されている GDI の <see cref="System.Drawing.Graphics"/> の参照を削除します。
        /// </summary>
        internal override void ReleaseGraphics ()
        {
            // Only the reference is cleared. The Graphics is owned by whoever passed it in.
            this.Graphics = null;
        }

        /// <summary>
        /// デバイスの描画座標の単位系から表示装置の単位系に変換する行列を取得します。
        /// </summary>
        /// <returns></returns>
        internal override Matrix2D GetDeviceTransform ()
        {
            // The Graphics already draws in device pixels, so no extra transform is applied.
            return Matrix2D.Identity;
        }
    }
}
