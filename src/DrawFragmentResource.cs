/*
 * Hands terminal drawing and geometry requests to one of two cached fragments, picked on each
 * access by whether drawing is native. The native fragment is chosen once, by device feature
 * level, when first needed. The geometry fragment is created on first non-native use. Both stay
 * alive until DestroyResource resets and drops them, so the next access creates fresh ones.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using d2d = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

/// <summary>
/// 端子の描画フラグメント リソースです。
/// </summary>
internal sealed class DrawFragmentResource : ElementDrawFragmentTypeResourceDirect3D112D
{
    /// <summary>
    /// ネイティブ描画用のフラグメントです。
    /// </summary>
    private TerminalDrawFragment nativeFragment;

    /// <summary>
    /// ジオメトリ描画用のフラグメントです。
    /// </summary>
    private TerminalDrawFragment geometryFragment;

    #region フラグメント

    /// <summary>
    /// フラグメントを取得します。
    /// </summary>
    private TerminalDrawFragment Fragment
    {
        get
        {
            if (DrawsNatively)
            {
                if (nativeFragment == null)
                {
                    // Feature level is checked only when the native fragment is first made: at
                    // level Ten or above PointDrawFragment is chosen, below it
                    // GeometryDrawFragment2. A later feature level change takes effect only after
                    // DestroyFragments.
                    if (FeatureLevel >= FeatureLevel.Ten)
                    {
                        nativeFragment = new PointDrawFragment(Context);
                    }
                    else
                    {
                        nativeFragment = new GeometryDrawFragment2(Context);
                    }
                }
                return nativeFragment;
            }
            // Switching DrawsNatively keeps the other fragment cached rather than discarding it.
            if (geometryFragment == null)
            {
                geometryFragment = new GeometryDrawFragment(Context);
            }
            return geometryFragment;
        }
    }

    /// <summary>
    /// フラグメントを破棄します。
    /// </summary>
    private void DestroyFragments()
    {
        if (nativeFragment != null)
        {
            // Reset releases each fragment's resources before the reference is dropped.
            nativeFragment.Reset();
            nativeFragment = null;
        }
        if (geometryFragment != null)
        {
            geometryFragment.Reset();
            geometryFragment = null;
        }
    }

    #endregion

    #region 描画

    /// <summary>
    /// 端子を塗りつぶすブラシを使用して、端子を描画を行います。
    /// </summary>
    /// <param name="pen">ペン</param>
    /// <param name="type">線の端の終端</param>
    /// <param name="position">端子の位置</param>
    /// <param name="angle">端子の角度</param>
    /// <param name="width">描画の太さ</param>
    internal void DrawTerminal(ElementPenDirect3D112D pen, TerminalType type, Vector2 position, double angle, double width)
    {
        Fragment.DrawTerminal(pen, type, position, angle, width);
    }

    /// <summary>
    /// 端子を塗りつぶすブラシを使用して、端子を描画を行います。
    /// </summary>
    /// <param name="type">線の端の終端</param>
    /// <param name="position">端子の位置</param>
    /// <param name="angle">端子の角度</param>
    /// <param name="width">描画の太さ</param>
    internal void DrawTerminalBounds(TerminalType type, Vector2 position, double angle, double width)
    {
        // Same as DrawTerminal but uses the fragment's overload that takes no pen.
        Fragment.DrawTerminal(type, position, angle, width);
    }

    /// <summary>
    /// 端子のパスを取得します。
    /// </summary>
    /// <param name="type">線の端の終端</param>
    /// <param name="position">端子の位置</param>
    /// <param name="angle">端子の角度</param>
    /// <param name="width">描画の太さ</param>
    internal d2d.Geometry CreateTerminalGeometry(TerminalType type, Vector2 position, double angle, double width)
    {
        return Fragment.CreateTerminalGeometry(type, position, angle, width);
    }

    #endregion

    #region リソース

    /// <summary>
    /// リソースを破棄します。
    /// </summary>
    protected override void DestroyResource()
    {
        this.DestroyFragments();
    }

    #endregion
}
