/*
 * Holds the rectangle drawer for one device and forwards draw calls to it. The h_ property creates
 * the drawer through RotatedRectDrawer.Create on first use and caches it in h_m. DestroyResource
 * calls Refresh on the cached drawer and drops it, so the next Draw builds a fresh one through h_
 * for the current device.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

using DeviceContext = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.DeviceContext;

sealed class RectFragmentResource : ElementDrawFragmentTypeResourceDirect3D11
{

// ----------------------------------------------------------------
// 資源
// ----------------------------------------------------------------

RotatedRectDrawer h_
{
	get
	{
		if ( h_m == null ) h_m = RotatedRectDrawer.Create( Context );
		return h_m;
	}
}
RotatedRectDrawer h_m;



// ----------------------------------------------------------------
// 内部処理
// ----------------------------------------------------------------

/// <summary>
/// 四角形を描画を行います。
/// </summary>
/// <param name="borderColor">角枠の色</param>
/// <param name="fillColor">四角形の内部の色</param>
/// <param name="rectangle">四角形</param>
/// <param name="thickness">角枠の太さ</param>
///
internal void Draw( uint borderColor, uint fillColor, Rect2D rectangle, double thickness )
{
	// All four arguments are passed through unchanged, in the same order.
	h_.Draw( borderColor, fillColor, rectangle, thickness );
}



// ----------------------------------------------------------------
// ElementDrawFragmentTypeResourceDirect3D11 メンバ
// ----------------------------------------------------------------

// 物理デバイスに依存する資源を破棄します。
protected override void DestroyResource()
{
	// Nothing was created if no rectangle has been drawn since the last release.
	if ( h_m == null ) return;
	h_m.Refresh();
	// Clearing the cache makes the h_ getter create a new drawer on the next Draw.
	h_m = null;
}

}
