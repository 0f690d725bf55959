/// <summary>
/// 要素ブロックを GDI のビットマップへバックグラウンドで描画します（描画先のビットマップ）。
/// </summary>
internal sealed partial class GdiBlockRenderer
{
    /// <summary>
    /// 描画先のビットマップです。<see cref="SetDrawingRoot"/> で作成され、<see cref="ResetState"/> で破棄されます。
    /// </summary>
    private DibRenderTarget aw;
}
