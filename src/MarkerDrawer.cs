using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

/// <summary>
/// マーカーを描画する描画フラグメントの基本クラスです。
/// </summary>
internal abstract class MarkerDrawer : DrawFragmentBase
{
    /// <summary>
    /// <see cref="MarkerDrawer"/> クラスの新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="context">描画フラグメント コンテキスト</param>
    protected MarkerDrawer(ElementDrawFragmentContextDirect3D112D context)
        : base(context)
    {
    }

    /// <summary>
    /// マーカーを描画します。
    /// </summary>
    /// <param name="pen">ペン</param>
    /// <param name="type">マーカーの種類</param>
    /// <param name="position">マーカーの位置</param>
    /// <param name="width">描画の幅</param>
    /// <param name="height">描画の高さ</param>
    public abstract void DrawMarker(ElementPenDirect3D112D pen, MarkerType type, Vector2 position, double width, double height);
}
