using CyteNo.TrendX.Foundation;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D {
	/// <summary>
	/// Represents the context of dumb element draw fragment referred at the time of fragment creation.
	/// </summary>
	public sealed class DumbElementDrawFragmentContextDirect3D112D : ElementDrawFragmentContextDirect3D112D {
		/// <summary>
		/// Creates the instance.
		/// </summary>
		/// <param name="rootScale">The scale of drawing root element.</param>
		/// <param name="devicePixelWidth">The device dependent pixels in the horizontal direction.</param>
		/// <param name="devicePixelHeight">The device dependent pixels in the vertical direction.</param>
		/// <param name="scale">The scale of drawing.</param>
		/// <param name="maxPenThickness">The limit value of the pen thickness expected to be used.</param>
		/// <param name="capsPenDashStyle">The limit value of pen dash style.</param>
		public DumbElementDrawFragmentContextDirect3D112D(double rootScale, int devicePixelWidth, int devicePixelHeight, double scale, double maxPenThickness, bool capsPenDashStyle) : base(true) {
			// The viewport is fixed once at construction from the given scale and pixel size, so
			// every later BeginDraw uses it.
			this.SetViewportForDumbRender(rootScale, devicePixelWidth, devicePixelHeight, scale, maxPenThickness, capsPenDashStyle);
		}


		/// <summary>
		/// Prepares for drawing.
		/// </summary>
		/// <param name="renderTargetContext">The context of the dumb device render target.</param>
		public void BeginDraw(DumbDeviceRenderTargetContext renderTargetContext) {
			// Drawing goes to the off-screen target held by the dumb context, not to a control's
			// target.
			DeviceRenderTarget renderTarget = renderTargetContext.DumbRenderTarget;
			this.PrepareForRenderTarget(renderTarget, false);
		}


		/// <summary>
		/// Finishes drawing.
		/// </summary>
		public void EndDraw() {
			// The render target is read back from the context bound in BeginDraw, so EndDraw must
			// only follow a BeginDraw.
			DeviceRenderTargetContext renderTargetContext = this.RenderTargetContext;
			DeviceRenderTarget renderTarget = renderTargetContext.RenderTarget;
			// Pending fragments are flushed first, so they reach the target before it is
			// completed.
			this.Flush();
			this.CompleteRenderTarget(renderTarget, true, true);
		}
	}
}
