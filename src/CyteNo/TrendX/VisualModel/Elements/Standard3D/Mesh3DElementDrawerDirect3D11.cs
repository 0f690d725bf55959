/*
 * Base for mesh drawers whose subclasses draw one mesh of a resource with a brush. Create picks
 * the subclass by device feature level, and Draw activates the context transform before delegating
 * to DrawCore.
 */
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	internal abstract class Mesh3DElementDrawerDirect3D11: ElementDrawerDirect3D11 {
		protected abstract void DrawCore(Mesh3DElementResourceDirect3D11 resource, int meshIndex, ElementBrushDirect3D11 brush);

		protected Mesh3DElementDrawerDirect3D11(ElementDrawFragmentContextDirect3D11 context): base(context) { }

		public static Mesh3DElementDrawerDirect3D11 Create(ElementDrawFragmentContextDirect3D11 context) {
			DeviceRenderContext renderContext = context.RenderContext;
			// Devices below level 11_0 get Mesh3DElementDrawerDirect3D119, and all others get
			// Mesh3DElementDrawerDirect3D1111.
			if(renderContext.FeatureLevel < FeatureLevel.Level_11_0) {
				return new Mesh3DElementDrawerDirect3D119(context);
			} else {
				return new Mesh3DElementDrawerDirect3D1111(context);
			}
		}
		
		public void Draw(Mesh3DElementResourceDirect3D11 resource, int meshIndex, ElementBrushDirect3D11 brush) {
			this.Context.ActivateTransform();
			this.DrawCore(resource, meshIndex, brush);
		}
	}
}
