/*
 * Chooses a circle renderer by the device's feature level and gives both kinds one drawing entry
 * point, which activates the context's transform before handing the circle to the subclass.
 */
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

internal abstract class CircleRenderer : ElementDrawFragmentBase
{

	public static CircleRenderer Create(
		ElementDrawFragmentContextDirect3D11 c)
	{
		var rc = c.RenderContext;

		// Devices below feature level 10_0 get CircleDrawer; all others get the Direct3D 11
		// renderer.
		if (rc.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0)
			return new CircleDrawer(c);
		else
			return new Direct3D11CircleRenderer(c);
	}

	protected CircleRenderer(ElementDrawFragmentContextDirect3D11 c)
		: base(c) { }

	public void Draw(uint lineColor, uint fillColor, Circle2D circle)
	{
		this.Context.ActivateTransform();

		this.DrawCircle(lineColor, fillColor, circle);
	}

	protected abstract void DrawCircle(uint lineColor, uint fillColor, Circle2D circle);
}
