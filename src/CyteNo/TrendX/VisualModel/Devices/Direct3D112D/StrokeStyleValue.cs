using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D {
	/// <summary>
	/// Represents a DirectX2D stroke style value used to draw line.
	/// </summary>
	public sealed class StrokeStyleValue : CyteNo.TrendX.Framework.ResourceCacherValue {
		/// <summary>
		/// Creates the object.
		/// </summary>
		/// <param name="strokeStyle">The DirectX2D stroke style object.</param>
		internal StrokeStyleValue(StrokeStyle strokeStyle) : base() {
			this.Value = strokeStyle;
		}


		/// <summary>
		/// Retrieves the DirectX2D stroke style object.
		/// </summary>
		public StrokeStyle Value {
			get;
			private set;
		}


		/// <summary>
		/// Releases resources.
		/// </summary>
		/// <param name="disposing">Indicates whether resources must be deleted explicitly.</param>
		protected override void Dispose(bool disposing) {
			// The stroke style is disposed only on explicit disposal; on the finalizer path it is
			// left alone, since another managed object may already be gone. Clearing Value makes a
			// second Dispose call do nothing.
			if(disposing) {
				if(this.Value != null) {
					this.Value.Dispose();
					this.Value = null;
				}
			}
		}
	}
}
