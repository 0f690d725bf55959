/*
 * Exposes the 2D view, the model's 2D extension and the draw condition on top of the base draw
 * context; only this assembly can change the condition.
 */
using CyteNo.TrendX.Geometry;
using CyteNo.TrendX.VisualModel.Base;


namespace CyteNo.TrendX.VisualModel.Base2D {
	public partial class ElementDrawContext2D {
		public ElementDrawContext2D(Model model, ElementDrawMethod method)
			: base(model, method) {
		}
		public View2D View {
			get { return (View2D)base.View; }
		}
		public ModelExtension2D ModelExtension {
			get {
				return Model.GetExtension<ModelExtension2D>();
			}
		}
		public ElementDrawCondition2D Condition {
			get {
				return _condition;
			}
			internal set {
				_condition = value;
			}
		}
	}
}
