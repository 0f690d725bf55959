/*
 * Base for polyline drawers. Create chooses the implementation from the device feature level, and
 * Draw activates the context transform before the subclass draws the strip.
 */
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	internal abstract class Polyline3DElementDrawerDirect3D11: ElementDrawerDirect3D11 {
		protected abstract void DrawCore(Polyline3DElementResourceDirect3D11 resource, uint color);

		protected Polyline3DElementDrawerDirect3D11(ElementDrawFragmentContextDirect3D11 context): base(context) { }

		public static Polyline3DElementDrawerDirect3D11 Create(ElementDrawFragmentContextDirect3D11 context) {
			DeviceRenderContext renderContext = context.RenderContext;
			// Below level 11_0 Polyline3DElementDrawerDirect3D119 is used; level 11_0 and above
			// get Polyline3DElementDrawerDirect3D1111.
			if(renderContext.FeatureLevel < FeatureLevel.Level_11_0) {
				return new Polyline3DElementDrawerDirect3D119(context);
			} else {
				return new Polyline3DElementDrawerDirect3D1111(context);
			}
		}

		public void Draw(Polyline3DElementResourceDirect3D11 resource, uint color) {
			this.Context.ActivateTransform();
			this.DrawCore(resource, color);
		}
	}

}
