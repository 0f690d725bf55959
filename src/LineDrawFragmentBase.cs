/*
 * Picks a line-drawing implementation from the device's feature level and makes sure the context's
 * transform is active before any line is drawn. Create returns Direct3D11LineDrawer when the
 * feature level is below 10.0 (for example 9.3) and LineDrawFragment otherwise. Callers use
 * DrawLine, which activates the transform and then hands off to the subclass's DrawLineCore.
 */
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

abstract class LineDrawFragmentBase :
	ElementDrawFragmentBase
{

// ----------------------------------------------------------------
// 作成と破棄
// ----------------------------------------------------------------

protected LineDrawFragmentBase(
	ElementDrawFragmentContextDirect3D11 context )
	: base( context )
{
}

public static LineDrawFragmentBase Create(
	ElementDrawFragmentContextDirect3D11 context )
{
	var r = context.RenderContext;
	if ( r.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0 ) {
		return new Direct3D11LineDrawer( context );
	}
	return new LineDrawFragment( context );
}



// ----------------------------------------------------------------
// 内部処理
// ----------------------------------------------------------------

/// <summary>
/// 線を描画を行います。
/// </summary>
/// <param name="manner">既定の線の表示様式</param>
/// <param name="line">線</param>
///
public void DrawLine( uint manner, Line2D line )
{
	// Activating the transform here means no subclass's DrawLineCore has to do it, and every line
	// is drawn with it already in place.
	Context.ActivateTransform();
	this.DrawLineCore( manner, line );
}

protected abstract void DrawLineCore( uint manner, Line2D line );

}
