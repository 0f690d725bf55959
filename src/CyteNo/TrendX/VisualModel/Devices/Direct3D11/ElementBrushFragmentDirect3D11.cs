/*
 * Abstract Direct3D 11 brush fragment that forwards condition and feel to its base and leaves
 * brush creation and resource-keeping hooks to subclasses.
 */
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11 {

	public abstract class ElementBrushFragmentDirect3D11 : ElementBrushFragment3D {
		protected ElementBrushFragmentDirect3D11(ElementDrawCondition3D condition, MaterialFeel feel) : base(condition, feel) {
		}

		public abstract ElementBrushDirect3D11 CreateBrush(ElementDrawFragmentContextDirect3D11 context);

		/// <summary>
		/// By default this holds nothing and returns true, so the empty UnkeepResources has nothing
		/// to release.
		/// </summary>
		public virtual bool KeepResources() {
			return true;
		}

		public virtual void UnkeepResources() {
		}
	}
}
