/*
 * Picks a point renderer suited to the device's feature level on first use, caches it, and
 * forwards both the single-point and batch draw calls to it. Destroying the resource releases the
 * cached renderer, so the next draw builds a fresh one.
 */
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Elements.Standard;

/// <summary>
/// Direct3D11.1/Direct2D1.1向けの点の描画機能を機能レベルに応じて選ぶリソース
/// </summary>
internal sealed class PenRendererResource : ElementDrawFragmentTypeResourceDirect3D112D
{
    #region フィールド

    /// <summary>
    /// 機能レベルに応じた描画機能
    /// </summary>
    private PenRendererBase renderer;

    #endregion


    #region プロパティ

    /// <summary>
    /// 機能レベルに応じた描画機能
    /// </summary>
    private PenRendererBase Renderer
    {
        get
        {
            if (renderer == null)
            {
                PenRendererBase created;
                // Feature levels below 10 get SpriteQuadDrawer, and level 10 and above get
                // TrackerPointSpriteDrawer.
                if (FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Ten)
                {
                    created = new SpriteQuadDrawer(Context);
                }
                else
                {
                    created = new TrackerPointSpriteDrawer(Context);
                }
                // Stored so that later draws reuse the same renderer until DestroyResource clears
                // it.
                renderer = created;
            }
            return renderer;
        }
    }

    #endregion


    #region 操作

    /// <summary>
    /// 点を描く
    /// </summary>
    /// <param name="image">画像リソース</param>
    /// <param name="size">描画に渡す値</param>
    /// <param name="entry">描く点</param>
    internal void DrawPoint(TrackerImageResource2D image, float size, DrawEntries.TrackerEntry entry)
    {
        Renderer.DrawPoint(image, size, entry);
    }
    /// <summary>
    /// 点群を描く
    /// </summary>
    /// <param name="image">画像リソース</param>
    /// <param name="size">描画に渡す値</param>
    /// <param name="entries">描く点群</param>
    internal void DrawPoints(TrackerImageResource2D image, float size, DrawEntries.TrackerEntry[] entries)
    {
        Renderer.DrawPoints(image, size, entries);
    }

    #endregion


    protected override void DestroyResource()
    {
        // The null check makes a second destroy, or a destroy before any draw, do nothing.
        if (renderer != null)
        {
            renderer.ReleaseResources();
            renderer = null;
        }
    }
}
