/*
 * Forms the core of the 2D draw context: it holds the draw condition, reports element draw bounds
 * to subclasses, requests view re-rendering and derives brush colors with opacity.
 * AddImmediateBounds measures an element with a bounds operation that is created on first use and
 * reused for later elements. It then hands the resulting rectangle to a virtual overload that a
 * subclass can override.
 */
using System;


using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Geometry;
using System.ComponentModel;
using CyteNo.TrendX.VisualModel.Base;

namespace CyteNo.TrendX.VisualModel.Base2D {
	public partial class ElementDrawContext2D : ElementDrawContext {
		/// <summary>
		/// Both the Normal and High conditions stay set until the internal setter replaces them.
		/// </summary>
		private ElementDrawCondition2D _condition = ElementDrawCondition2D.Normal | ElementDrawCondition2D.High;
		private GetBoundsElementOperation _getBoundsOperation;
		private readonly bool _drawsDumbly;
		
		protected override sealed void AddImmediateBounds(Element element, OperationElementModifier modifier) {
			GetBoundsElementOperation op;
			// The operation is built once from this context's model and view, and later calls
			// reuse the same instance.
			if (_getBoundsOperation == null) {
				_getBoundsOperation = new GetBoundsElementOperation(
					this.Model, this.View, ElementBoundsType.DrawBounds);
			} op = _getBoundsOperation;
			// Bounds are reported only when the operation succeeds and yields a draw bounds.
			if (element.Operate(op, modifier)) {
				var r = op.ResultDrawBounds;
				if (r.HasValue) AddImmediateBounds((Rect2D)r.Value);
			}
		}
		/// <summary>
		/// Empty by default; a subclass overrides it to receive each element's draw bounds.
		/// </summary>
		protected virtual void AddImmediateBounds(Rect2D bounds) {
		}

		protected ElementDrawContext2D(RenderTarget renderTarget, ElementDrawMethod method, bool drawsDumbly) :
			base(renderTarget, method) {
			_drawsDumbly = drawsDumbly;
		}
		public bool DrawsDumbly { get { return _drawsDumbly; } }
		
		[Obsolete(@"ElementDrawContextGdi2D.NeedsUpdateRender・ElementDrawContextWpf2D.NeedsUpdateRenderに置き換えてください。その他のElementDrawContextでは常にfalseを返します。")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool NeedsUpdateRender() {
			return false;
		}
		[Obsolete(@"ElementDrawContextGdi2D.NeedsUpdateRender・ElementDrawContextWpf2D.NeedsUpdateRenderに置き換えてください。その他のElementDrawContextでは常にfalseを返します。")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool NeedsUpdateRender(Material material) {
			return false;
		}
		public void UpdateRender(Rect2D bounds) {
			// Cursor blocks request a Command content update and all other blocks an Element
			// update, over the bounds converted to 3D.
			var state=ReferentialBlock.IsCursor ? UpdateRenderContent.Command : UpdateRenderContent.Element;
			View.UpdateRender(state, (Rect3D)bounds);
		}
		[Obsolete("UpdateRender(Rect2D)")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UpdateRender(Rect2D bounds, double penThickness) {
			this.UpdateRender(bounds);
		}
		[Obsolete("UpdateRender(Rect2D)")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UpdateRender(Rect2D bounds, ElementStates states, uint penThickness) {
			this.UpdateRender(bounds);
		}

		public Color GetBrushColor(ElementStates states, uint color) {
			return GetBrushColor(states, color, false);
		}
		public Color GetBrushColor(ElementStates states, uint color, double opacity) {
			// Applies the same alpha scaling and truncation as the pen color opacity overload.
			var c = GetBrushColor(states, color);
			c.A = (byte)(c.A * opacity);
			return c;
		}
	}
}
