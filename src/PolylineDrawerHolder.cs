/*
 * Keeps one lazily created PolylineDrawer for its context and passes each Draw call to it
 * unchanged. DestroyResource calls Refresh to release the drawer's GPU objects and then drops the
 * reference, so a later Draw builds a new drawer.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

/// <summary>
/// Vertex配列描画の回路タイプを表すクラス。
/// </summary>
internal sealed class PolylineDrawerHolder : ElementDrawFragmentTypeResourceDirect3D11
{
    private PolylineDrawer provider;

    /// <summary>
    /// ベクトル配列描画実行プロバイダ取得する。
    /// </summary>
    private PolylineDrawer Provider
    {
        get
        {
            // Reuses the existing drawer so its buffers and effect survive between draws.
            if (this.provider != null) {
                return this.provider;
            }
            this.provider = new PolylineDrawer(this.Context);
            return this.provider;
        }
    }

    /// <summary>
    /// 描画を実行する。
    /// </summary>
    internal void Draw(UInt32 fillColor, UInt32 edgeColor,
        Vector2[] vertices, bool closure)
    {
        this.Provider.Draw(fillColor, edgeColor, vertices, closure);
    }

    /// <summary>
    /// リソースを破棄する。
    /// </summary>
    protected override void DestroyResource()
    {
        if (this.provider != null) {
            this.provider.Refresh();
            this.provider = null;
        }
    }
}
