using CyteNo.TrendX.Diagnostics;
using CyteNo.TrendX.Foundation;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D {
	/// <summary>
	/// Represents the parameter used to create fragment referred at the time of brush creation.
	/// </summary>
	public sealed class ElementBrushParameterDirect3D112D : ElementBrushParameter2D {
		/// <summary>
		/// Creates the instance.
		/// </summary>
		/// <param name="context">The element draw context.</param>
		/// <param name="modifier">The modifier of operation.</param>
		/// <param name="states">The element states.</param>
		/// <param name="stateColor">The state color.</param>
		/// <param name="getBounds">The delegate called when the bounds of a curved body is requested.</param>
		public ElementBrushParameterDirect3D112D(ElementDrawContextDirect3D112D context, OperationElementModifier modifier, ElementStates states, uint stateColor, Material.GetElementBounds2D getBounds) : base(context, modifier, states, stateColor, getBounds) {
		}


		/// <summary>
		/// Retrieves the Direct3D11 element draw context.
		/// </summary>
		public ElementDrawContextDirect3D112D Context {
			// The cast holds because the constructor only accepts an
			// ElementDrawContextDirect3D112D and passes it to the base.
			get {
				return (ElementDrawContextDirect3D112D)base.Context;
			}
		}
	}
}
