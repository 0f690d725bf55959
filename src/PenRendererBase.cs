using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Elements.Standard;

/// <summary>
/// Direct3D11.1/Direct2D1.1向けの点の描画機能を提供する抽象クラス
/// </summary>
internal abstract class PenRendererBase : RenderResourceBase
{
    /// <summary>
    /// 派生したクラスが点を描くのに使います
    /// </summary>
    /// <param name="image">画像リソース</param>
    /// <param name="size">描画に渡す値</param>
    /// <param name="entry">描く点</param>
    public abstract void DrawPoint(TrackerImageResource2D image, float size, DrawEntries.TrackerEntry entry);

    /// <summary>
    /// 派生したクラスが点群を描くのに使います
    /// </summary>
    /// <param name="image">画像リソース</param>
    /// <param name="size">描画に渡す値</param>
    /// <param name="entries">描く点群</param>
    public abstract void DrawPoints(TrackerImageResource2D image, float size, DrawEntries.TrackerEntry[] entries);

    /// <summary>
    /// PenRendererBaseクラスのコンストラクタ
    /// </summary>
    /// <param name="drawContext">ドローの親コンテキスト</param>
    protected PenRendererBase(ElementDrawFragmentContextDirect3D112D drawContext) : base(drawContext)
    {
    }
}
