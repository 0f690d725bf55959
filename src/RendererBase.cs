/*
 * Base for renderers picked by the device's Direct3D feature level. Callers use Render, which
 * forwards to the subclass's Draw, and Release, which does nothing unless overridden.
 */
using System.Windows;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;

internal abstract class RendererBase
{
    #region 構築 & 解体

    /// <summary>デバイスサポートレベルに応じた描画クラスを生成します。</summary>
    /// <param name="featureLevel">デバイスサポートレベルを指定します。</param>
    public static RendererBase Create(FeatureLevel featureLevel)
    {
        // Direct3D 10 未満のデバイスであるなら
        if (featureLevel < FeatureLevel.TenPointZero)
            return new LegacyRenderer();

        // Feature level 10.0 and above gets SheetRenderer; anything lower returns LegacyRenderer.
        return new SheetRenderer();
    }

    #endregion

    #region メソッド

    /// <summary>要素が描画されるときに呼び出されます。</summary>
    /// <param name="cxt">Direct3D 11 向け描画部品描画で利用する環境を参照します。</param>
    public void Render(ElementDrawFragmentContextDirect3D11 cxt)
        => Draw(cxt);

    /// <summary>使用するリソースを破棄します。</summary>
    public virtual void Release()
    { }

    /// <summary>要素が描画されるときに呼び出されます。</summary>
    /// <param name="cxt">Direct3D 11 向け描画部品描画で利用する環境を参照します。</param>
    protected abstract void Draw(ElementDrawFragmentContextDirect3D11 cxt);

    #endregion
}
