using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	/// <summary>
	/// Holds the cuboid drawer of one draw-fragment context, chosen by the device's feature level
	/// when a cuboid is first drawn, as the rectangle's resource does.
	/// </summary>
	internal sealed class Cuboid3DElementDrawFragmentTypeResourceDirect3D11 : ElementDrawFragmentTypeResourceDirect3D11
	{
		Cuboid3DElementDrawerDirect3D11 drawer;

		Cuboid3DElementDrawerDirect3D11 Drawer => drawer ?? (drawer = Cuboid3DElementDrawerDirect3D11.Create(Context));

		internal void Draw(ElementBrushDirect3D11 brush, Cuboid3DMaterialMap materialMap, Rect3D rect)
		{
			Drawer.Draw(brush, materialMap, rect);
		}

		protected override void DestroyResource()
		{
			if (drawer != null) { drawer.Dispose(); drawer = null; }
		}
	}
}
