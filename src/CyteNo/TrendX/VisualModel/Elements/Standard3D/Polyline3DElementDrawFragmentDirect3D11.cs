/*
 * Records one polyline draw: a resource, a color packed to an ARGB uint at construction, and an
 * optional transform. Drawing looks up the shared per-type resource once, caches it, and hands it
 * the polyline and the color.
 */
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	public sealed class Polyline3DElementDrawFragmentDirect3D11: ElementDrawFragmentDirect3D11 {
		private readonly Polyline3DElementResourceDirect3D11 resource;
		private readonly uint color;
		private readonly Matrix4? matrix;
		
		public Polyline3DElementDrawFragmentDirect3D11(
			Polyline3DElementResourceDirect3D11 resource, System.Windows.Media.Color color, Matrix4? matrix) {
			this.resource = resource;
			this.color = ColorType.ToArgb(color);
			this.matrix = matrix;
		}
		
		private Polyline3DElementDrawFragmentTypeResourceDirect3D11 typeResource;

		/// <summary>
		/// Keeping and releasing pass straight through to the polyline resource.
		/// </summary>
		public override bool KeepResources() {
			return this.resource.Keep();
		}

		public override void UnkeepResources() {
			this.resource.Unkeep();
		}

		public override void Draw(ElementDrawFragmentContextDirect3D11 context) {
			if(this.typeResource == null) {
				this.typeResource = context.GetElementTypeResource<Polyline3DElementDrawFragmentTypeResourceDirect3D11>();
			}
			// The matrix is pushed only when one was given. The finally block pops it even if
			// drawing throws, which keeps the context's transform stack balanced.
			if(this.matrix != null) {
				context.PushTransform((Matrix4)this.matrix);
			}
			try {
				this.typeResource.Draw(this.resource, this.color);
			} finally {
				if(this.matrix != null) {
					context.PopTransform();
				}
			}
		}
	}
}
