using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base2D {
	partial class ElementDrawContext2D {
		/// <summary>
		/// Hands the drawing rectangle of a clip to the 2D overload.
		/// </summary>
		protected override sealed void ApplyClip(Rect3D clipRect) {
			ApplyClip((Rect2D)clipRect);
		}
		/// <summary>
		/// Called with the drawing rectangle (section coordinates) when an elements drawer clips
		/// the context; the default draws everything anyway.
		/// </summary>
		protected virtual void ApplyClip(Rect2D drawingRect) {
		}
	}
}
