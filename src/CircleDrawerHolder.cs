/*
 * Owns one lazily created circle renderer for its Direct3D 11 context. The Provider getter builds
 * it through CircleRenderer.Create on first Draw. DestroyResource refreshes and drops it, so the
 * next Draw creates a fresh one.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

/// <summary>
/// 円描画の回路タイプを表すクラス。
/// </summary>
internal sealed class CircleDrawerHolder : ElementDrawFragmentTypeResourceDirect3D11
{
    private CircleRenderer provider;

    /// <summary>
    /// 円フラグメント描画実行プロバイダ取得する。
    /// </summary>
    private CircleRenderer Provider
    {
        get
        {
            if (this.provider == null) {
                this.provider = CircleRenderer.Create(this.Context);
            }
            return this.provider;
        }
    }

    /// <summary>
    /// 描画を実行する。
    /// </summary>
    internal void Draw(UInt32 fillColor, UInt32 edgeColor, Circle2D shape)
    {
        this.Provider.Draw(fillColor, edgeColor, shape);
    }

    /// <summary>
    /// リソースを破棄する。
    /// </summary>
    protected override void DestroyResource()
    {
        // Refresh releases the renderer's GPU objects before the reference is dropped.
        if (this.provider != null) {
            this.provider.Refresh();
            this.provider = null;
        }
    }
}
