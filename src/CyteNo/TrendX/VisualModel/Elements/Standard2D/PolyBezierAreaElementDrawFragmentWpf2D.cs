/*
 * Fills and strokes a poly-Bezier area through a WPF drawing context. The constructor stores the
 * brush, the pen, an optional matrix and a clone of the area. Draw skips point lists that are null
 * or have fewer than 3 points, transforms a clone, takes centre and size from its rough bounds,
 * and may push a translation from the context and draw with the matching offset. The instance Draw
 * builds the brush and pen. The static Draw then either strokes the curves one by one when the
 * size is unsafe, or offsets the points and draws one geometry.
 */
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
	/// <summary>
	/// WPFでの2D制御点付き折れ曲線領域要素フラグメントです。
	/// </summary>
	/// <remarks>
	/// <para>
	/// 制御点付き折れ曲線領域を描画するために用います。
	/// </para>
	/// <para>
	/// スレッド安全ではありません。ただし、描画内部でしか用いない場合に限り、その限りではありません。
	/// </para>
	/// </remarks>
	public sealed class PolyBezierAreaElementDrawFragmentWpf2D
		: ElementDrawFragmentWpf2D
	{
		private readonly ElementBrushFragmentWpf2D brush;
		private readonly ElementPenFragmentWpf2D   pen;
		/// <summary>
		/// Applied to a clone on every Draw call; null leaves the stored coordinates as they are.
		/// </summary>
		private readonly Matrix2D?                 matrix;
		private readonly PolyBezierArea2D          polyBezierArea;

		#region 内部機能 - 描画処理

		private static void Draw(
			ElementDrawFragmentContextWpf2D context,
			ElementPenFragmentWpf2D         penFragment,
			ElementBrushAndPenWpf2D         brushAndPen,
			PolyBezierArea2D                polyBezierArea,
			Vector2                         size,
			Vector2?                        offset)
		{
			var drawingContext = context.DrawingContext;

			//小さすぎたら、線だけを各曲線ごとに描画する
			if(! context.IsSafeSize(size)){
				// Too small to fill, so only the outline is drawn; when only a brush was created,
				// nothing is drawn at all.
				if(brushAndPen.Pen != null){
					PolyBezierElementDrawFragmentWpf2D.DrawBezierSegments(context, penFragment, brushAndPen.Pen, polyBezierArea.Edges, offset);
				}
				return;
			}

			//平行移動する
			if(offset.HasValue){
				// Shifts the points by the offset so they match the translation the caller pushed;
				// the per-curve path above takes the offset as an argument instead.
				var points = polyBezierArea.Points;
				var cnt    = points.Length;
				for(var i = 0; i < cnt; i++){
					points[i] += offset.Value;
				}
			}

			//どうやって描画するか
			{
				//塗りつぶす
				var geo = polyBezierArea.GetWindowsGeometry();
				// One callback receives both brush and pen, so fill and outline use the same
				// geometry.
				brushAndPen.Draw(context, (b, p) => drawingContext.DrawGeometry(b, p, geo));
			}
		}

		#endregion

		#region 内部機能 - 文脈処理

		private void Draw(
			ElementDrawFragmentContextWpf2D context,
			PolyBezierArea2D                polyBezierArea,
			Vector2                         center,
			Vector2                         size,
			Vector2?                        offset)
		{
			//描画文脈
			var origin     = center;
			// The bounds centre is passed on as the origin for creating the brush and pen.
			var restriction = context.GetDrawRestriction(size);
			// The solid-pen restriction is cleared, so the pen keeps its dashes.
			restriction &= ~DrawRestrictionWpf2D.SolidPen;
			var brushAndPen = context.CreateBrushAndPen(brush, pen, origin, restriction, offset);
			// A null result means there is nothing to draw, so the call returns before any
			// geometry is built.
			if(brushAndPen == null){
				return;
			}

			//描画する
			Draw(context, pen, brushAndPen, polyBezierArea, size, offset);
		}

		/// <inheritdoc/>
		public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
			if(this.polyBezierArea.Points == null){
				return;
			}
			if(this.polyBezierArea.Points.Length < 3){
				//点が無いので、描画しない
				return;
			}
			// Transform and offset are applied to this clone, not to the stored field.
			var polyBezierArea = this.polyBezierArea.Clone();

			//変換を適用する
			if(this.matrix.HasValue){
				polyBezierArea.Transform(this.matrix.Value);
			}

			//範囲を求める
			var rect   = polyBezierArea.RoughBounds;
			var center = rect.Center;
			var size   = rect.Size;
			Vector2 offset;
			// When a matrix comes back, offset pairs with it; otherwise offset is ignored and null
			// is passed.
			var matrix = context.GetSuitableTranslation(center, out offset);
			if(matrix.HasValue){
				context.PushTransform(matrix.Value);
				try {
					Draw(context, polyBezierArea, center, size, offset);
				} finally {
					// Popping in finally keeps the transform stack balanced even if drawing
					// throws.
					context.PopTransform();
				}
			} else {
				Draw(context, polyBezierArea, center, size, null);
			}
		}

		#endregion
 
		/// <summary>
		/// 作ります。
		/// </summary>
		/// <param name="brush">ブラシです。</param>
		/// <param name="pen">線です。</param>
		/// <param name="matrix">変換です。</param>
		/// <param name="polyBezierArea">折れ曲がり領域です。</param>
		public PolyBezierAreaElementDrawFragmentWpf2D(ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen, Matrix2D? matrix, PolyBezierArea2D polyBezierArea)
		{
			this.brush          = brush;
			this.pen            = pen;
			this.matrix         = matrix;
			// The constructor keeps a clone of the given area.
			this.polyBezierArea = polyBezierArea.Clone();
		}
	}
}
