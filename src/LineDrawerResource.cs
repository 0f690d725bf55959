/*
 * Holds one line drawer, created by LineDrawFragmentBase.Create on first use; DestroyResource
 * refreshes it and drops the reference, so the next DrawLine creates a new one.
 */
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

internal sealed class LineDrawerResource : ElementDrawFragmentTypeResourceDirect3D11
{
	private LineDrawFragmentBase d;

	private LineDrawFragmentBase Drawer
	{
		get
		{
			if (d == null)
				this.d = LineDrawFragmentBase
					.Create(this.Context);
			return this.d;
		}
	}

	internal void DrawLine(uint color, Line2D line)
	{
		this.Drawer.DrawLine(color, line);
	}

	protected override void DestroyResource()
	{
		if (this.d != null)
		{
			this.d.Refresh();
			this.d = null;
		}
	}
}
