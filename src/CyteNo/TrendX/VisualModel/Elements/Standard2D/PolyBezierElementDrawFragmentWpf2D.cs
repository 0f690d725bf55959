/*
 * Strokes a poly-Bezier curve, with no fill, through a WPF drawing context. DrawBezierSegments is
 * shared with the area fragment for its too-small fallback. Public Draw needs at least 4 points,
 * transforms a clone by the optional matrix, and takes centre and size from its rough bounds. It
 * may push a translation from the context, popping it in finally, and passes the matching offset
 * down. The static Draw strokes the whole curve as one geometry, or falls back to
 * DrawBezierSegments when the size is unsafe. That fallback culls each curve against the viewport
 * clip and draws small curves flattened.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
	/// <summary>
	/// WPFでの2D制御点付き折れ曲線要素フラグメントです。
	/// </summary>
	public sealed class PolyBezierElementDrawFragmentWpf2D
		: ElementDrawFragmentWpf2D
	{
		private readonly ElementPenFragmentWpf2D pen;
		private readonly Matrix2D?               matrix;
		private readonly PolyBezier2D            polyBezier;

		#region 内部機能 - 描画処理

		/// <summary>
		/// Handles each curve on its own, so one very small shape can still draw its larger curves
		/// as geometry; offset must match any transform pushed by the caller.
		/// </summary>
		internal static void DrawBezierSegments(
			ElementDrawFragmentContextWpf2D context,
			ElementPenFragmentWpf2D         penFragment,
			ElementPenWpf2D                 pen,
			IEnumerable<Bezier2D>           beziers,
			Vector2?                        offset
			)
		{
			var drawingContext = context.DrawingContext;
			// A null clip rectangle turns off culling, so every curve is drawn.
			var clipRect       = context.GetViewportClipRect(penFragment);
			
			//各線について描画する
			foreach (var e in beziers){
				//範囲が矩形クリップの外側にあれば、描画をスキップする
				var bounds = e.RoughBounds;
				if(clipRect.HasValue){
					if(! clipRect.Value.IntersectsWith(bounds)){
						continue;
					}
				}

				var bezier = e;

				//範囲が小さすぎれば、簡易的に描画する
				if(! context.IsSafeSize(bounds.Size)){
					// Small curves go to the flattened drawer, which gets the clip rectangle and
					// the offset and applies them itself.
					BezierElementDrawFragmentWpf2D.DrawFlattenedBezier(context, clipRect, pen, bezier, offset);
				} else {
					//平行移動する
					if(offset.HasValue){
						// Only the geometry path shifts the origin here, because the flattened
						// path already received the offset.
						bezier.Origin = bezier.Origin + offset.Value;
					}
					var geo = bezier.GetWindowsGeometry();
					// A null brush makes DrawGeometry stroke the outline without any fill.
					pen.Draw(context, p => drawingContext.DrawGeometry(null, p, geo));
				}
			}
		}
		private static void Draw(
			ElementDrawFragmentContextWpf2D context,
			ElementPenFragmentWpf2D         penFragment,
			ElementPenWpf2D                 pen,
			PolyBezier2D                    polyBezier,
			Vector2                         size,
			Vector2?                        offset)
		{
			var drawingContext = context.DrawingContext;

			//小さすぎたら、各曲線ごとに描画する
			if(! context.IsSafeSize(size)){
				// The whole curve is too small for one geometry, so each edge is handled on its
				// own.
				DrawBezierSegments(context, penFragment, pen, polyBezier.Edges, offset);
				return;
			}

			//平行移動する
			if(offset.HasValue){
				var points = polyBezier.Points;
				var cnt    = points.Length;
				for(var i = 0; i < cnt; i++){
					// For example, a point (10, 5) with offset (-100, 0) becomes (-90, 5).
					points[i] += offset.Value;
				}
			}

			//どうやって描画するか
			{
				var geo = polyBezier.GetWindowsGeometry();
				pen.Draw(context, p => drawingContext.DrawGeometry(null, p, geo));
			}
		}

		#endregion

		#region 内部機能 - 文脈処理

		private void Draw(ElementDrawFragmentContextWpf2D context, PolyBezier2D polyBezier, Vector2 size, Vector2? offset)
		{
			//描画文脈
			var restriction = context.GetDrawRestriction(size);
			// The solid-pen restriction is cleared, so the pen keeps its dashes on this path.
			restriction &= ~DrawRestrictionWpf2D.SolidPen;
			// CreatePen returning null means no stroke is drawn, so the method returns.
			var pen = context.CreatePen(this.pen, restriction);
			if(pen == null){
				return;
			}

			//描画する
			Draw(context, this.pen, pen, polyBezier, size, offset);
		}

		/// <inheritdoc/>
		public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
			if(this.polyBezier.Points == null){
				return;
			}
			// The stroke needs at least 4 points, while the area fragment accepts 3.
			if(this.polyBezier.Points.Length < 4){
				//点が無いので、描画しない
				return;
			}
			var polyBezier = this.polyBezier.Clone();

			//変換を適用する
			if(this.matrix.HasValue){
				polyBezier.Transform(this.matrix.Value);
			}

			//範囲を求める
			var rect   = polyBezier.RoughBounds;
			var center = rect.Center;
			var size   = rect.Size;
			Vector2 offset;
			// With a matrix, offset is passed down; without one, null is passed and offset is
			// unused.
			var matrix = context.GetSuitableTranslation(center, out offset);
			if(matrix.HasValue){
				context.PushTransform(matrix.Value);
				try {
					Draw(context, polyBezier, size, offset);
				} finally {
					context.PopTransform();
				}
			} else {
				Draw(context, polyBezier, size, null);
			}
		}

		#endregion

		/// <summary>
		/// 作ります。
		/// </summary>
		/// <param name="pen">線です。</param>
		/// <param name="matrix">変換です。</param>
		/// <param name="polyBezier">折れ曲がりです。</param>
		public PolyBezierElementDrawFragmentWpf2D(ElementPenFragmentWpf2D pen, Matrix2D? matrix, PolyBezier2D polyBezier)
		{
			this.pen        = pen;
			this.matrix     = matrix;
			// The stored curve is a clone of the argument, and each Draw works on a further clone
			// of it.
			this.polyBezier = polyBezier.Clone();
		}
	}
}
