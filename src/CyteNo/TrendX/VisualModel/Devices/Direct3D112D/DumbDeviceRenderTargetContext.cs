using CyteNo.TrendX.Foundation;
using CyteNo.TrendX.VisualModel;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D {
	using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
	/// <summary>
	/// Represents the context of which the dumb device render target refers.
	/// </summary>
	public sealed class DumbDeviceRenderTargetContext : DeviceRenderTargetContext {
		/// <summary>
		/// The dumb render target.
		/// </summary>
		private DeviceRenderTarget dumbRenderTarget;


		/// <summary>
		/// Creates the object.
		/// </summary>
		/// <param name="renderContext">The context of render target.</param>
		/// <param name="direct2DRenderTarget">The Direct2D dumb render target.</param>
		public DumbDeviceRenderTargetContext(DeviceRenderContext renderContext, RenderTarget direct2DRenderTarget) : base(renderContext, (int)direct2DRenderTarget.PixelSize.Width, (int)direct2DRenderTarget.PixelSize.Height, 1d, false) {
			// The context size is taken from the Direct2D target's pixel size, truncated to whole
			// pixels, with a scale of 1.
			this.DumbRenderTarget = new DeviceRenderTarget(this, direct2DRenderTarget);
		}


		/// <summary>
		/// Retrieves the dumb render target.
		/// </summary>
		internal DeviceRenderTarget DumbRenderTarget {
			get {
				return this.dumbRenderTarget;
			}
			private set {
				this.dumbRenderTarget = value;
			}
		}


		/// <summary>
		/// Releases the Direct2D resources used for drawing inside the specific control.
		/// </summary>
		internal override void DestroyResources() {
			// The owned target is released before the base resources, and the field is cleared so
			// that later use fails visibly. A second call throws, because the target is null by
			// then.
			this.DumbRenderTarget.Dispose();
			this.DumbRenderTarget = null;
			base.DestroyResources();
		}
	}
}
