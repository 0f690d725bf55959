using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D {
	partial class ControlElementDrawFragmentContextDirect3D112D {
		/// <summary>
		/// Prepares for drawing the view's fragments on the control's surface.
		/// </summary>
		/// <param name="view">The view whose viewport the fragments are drawn through.</param>
		/// <param name="renderTarget">The surface of the control.</param>
		internal void BeginDraw(View2D view, DeviceRenderTarget renderTarget) {
			// The viewport follows the view on every draw, so scrolling and zooming need no other
			// call.
			this.SetViewport(view);
			this.PrepareForRenderTarget(renderTarget, true);
		}


		/// <summary>
		/// Finishes drawing and sends the commands to the device without waiting for them.
		/// </summary>
		/// <param name="renderTarget">The surface of the control.</param>
		internal void EndDraw(DeviceRenderTarget renderTarget) {
			this.CompleteRenderTarget(renderTarget, true, false);
		}
	}
}
