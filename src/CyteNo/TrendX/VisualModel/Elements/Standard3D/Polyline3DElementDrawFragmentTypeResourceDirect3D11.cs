/*
 * Holds one polyline drawer per element type, created on first draw through the feature-level
 * factory and disposed by DestroyResource.
 */
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	internal sealed class Polyline3DElementDrawFragmentTypeResourceDirect3D11: ElementDrawFragmentTypeResourceDirect3D11 {
		
		private Polyline3DElementDrawerDirect3D11 drawer;
		private Polyline3DElementDrawerDirect3D11 Drawer {
			get {
				if(this.drawer == null) {
					this.drawer = Polyline3DElementDrawerDirect3D11.Create(this.Context);
				}
				return this.drawer;
			}
		}

		internal void Draw(Polyline3DElementResourceDirect3D11 resource, uint color) {
			this.Drawer.Draw(resource, color);
		}
		
		protected override void DestroyResource() {
			// Nulling the field lets a later Draw create a fresh drawer.
			if(this.drawer != null) {
				this.drawer.Dispose();
				this.drawer = null;
			}
		}
	}

}
