using CyteNo.TrendX.Foundation;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D {
	/// <summary>
	/// Represents the context of control element draw fragment referred at the time of fragment creation.
	/// </summary>
	public sealed partial class ControlElementDrawFragmentContextDirect3D112D : ElementDrawFragmentContextDirect3D112D {
		/// <summary>
		/// Creates the instance.
		/// </summary>
		internal ControlElementDrawFragmentContextDirect3D112D() : base(false) {
		}
	}
}
