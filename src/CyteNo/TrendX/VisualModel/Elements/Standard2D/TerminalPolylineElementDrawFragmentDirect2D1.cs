/*
 * Draws a polyline with a terminal shape at a given point using Direct2D. The constructor stores
 * the pen, a cloned polyline and the terminal's type, position, size and angle. Draw first clips
 * the line drawing by a geometry built from the polyline bounds and the terminal shape, then fills
 * and outlines the terminal. When the context offers a translation, coordinates are shifted near
 * that base point and an opposite transform is pushed, so the drawn result stays in place. Pen,
 * geometries, clip layer and transform are released in reverse order through nested finally
 * blocks.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using D2D1 = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 端点付きポリライン要素のDirect2Dによる描画を
	/// 扱います。
	/// </summary>
	public sealed class TerminalPolylineElementDrawFragmentDirect2D1 :
		TerminalElementDrawFragmentDirect2D1
	{
		/* 非公開変数の宣言部 */

		// 線
		private readonly ElementPenFragmentDirect2D1 _pen;

		// ポリライン
		private readonly Polyline2D _polyline;

		// 端点の種別
		private readonly TerminalType _termType;

		// 端点の位置
		private readonly Vector2 _termPoint;

		// 端点の大きさ
		private readonly double _termSize;

		// 端点の傾き（反時計回りに[degree]角）
		private readonly double _termAngle;



		/* 構築子と消滅子 */

		/// <summary>
		/// <b>TerminalPolylineElementDrawFragmentDirect2D1</b>オブジェクトを
		/// 構築します。
		/// </summary>
		/// <param name="pen">線情報</param>
		/// <param name="polyline">ポリライン</param>
		/// <param name="termType">端点種類</param>
		/// <param name="termPoint">端点の位置</param>
		/// <param name="termSize">端点の大きさ</param>
		/// <param name="termAngle">端点の傾き（反時計回りに[degree]角）</param>
		public TerminalPolylineElementDrawFragmentDirect2D1(
			ElementPenFragmentDirect2D1 pen, Polyline2D polyline,
			TerminalType termType, Vector2 termPoint, double termSize, double termAngle )
		{
			_pen = pen;
			// The polyline is stored through Clone rather than as the argument itself.
			_polyline = polyline.Clone();

			_termType = termType;
			_termPoint = termPoint;
			_termSize = termSize;
			_termAngle = termAngle;
		}



		/* 公開関数の定義部 */

		/// <summary>
		/// 要素の図形断片を出力先に描画します。
		/// </summary>
		/// <param name="context">描画文脈</param>
		public override void Draw(ElementDrawFragmentContextDirect2D1 context)
		{
			ElementPenFragmentDirect2D1 pen = _pen;
			ElementDrawFragmentContext2D.SafePolyline safeWholePolyline =
				context.GetSafePolyline( _polyline, pen );
			// A null safe polyline means nothing is drawn, including the terminal.
			if( safeWholePolyline == null )
				return;

			bool clipFlag = false;
			bool fillsTerminal = false;
			D2D1.Geometry termGeometry = null;
			TerminalElementDrawFragmentDirect2D1.GetAppearance(
				context, pen, _termType, _termPoint, _termSize,
				out clipFlag, out fillsTerminal, out termGeometry );

			Vector2 termPoint = _termPoint;
			Vector2 translationBase;
			// Without a terminal geometry, the polyline's bounds centre is the translation base;
			// otherwise it is the terminal point.
			if( termGeometry == null )
				translationBase = safeWholePolyline.Bounds.Center;
			else
				translationBase = termPoint;

			Rect2D polylineBounds = safeWholePolyline.Bounds;
			DrawRestrictionDirect2D1 restriction = context.GetDrawRestriction( pen );
			ElementPenDirect2D1 convertedPen = context.CreatePen( pen, restriction );
			// If the pen cannot be converted, nothing is drawn.
			if( convertedPen == null )
				return;

			try
			{
				Vector2? suitableTranslation =
					context.GetSuitableTranslation( translationBase );
				if( suitableTranslation.HasValue )
				{
					// The polyline, terminal point and bounds are shifted by the translation while
					// the inverse transform is pushed, so they land in their original place on
					// screen.
					context.PushTransform( -suitableTranslation.Value );
					safeWholePolyline.Translate( suitableTranslation.Value );
					termPoint += suitableTranslation.Value;
					polylineBounds.Origin = polylineBounds.Origin + suitableTranslation.Value;
				}

				try
				{
					D2D1.RenderTarget renderTarget = context.D2dRenderTarget;
					D2D1.Geometry transformedGeometry = null;
					D2D1.Geometry clipGeometry = null;
					try
					{
						transformedGeometry = TerminalElementDrawFragmentDirect2D1.CreateTransformedGeometry(
							context, termGeometry, termPoint, _termSize, _termAngle );
						// The clip is built from the shifted bounds, the pen thickness, the clip
						// flag and the transformed terminal, so the line is drawn under the same
						// clip the terminal shape produces.
						clipGeometry = TerminalElementDrawFragmentDirect2D1.CreateClipGeometry(
							context, polylineBounds, pen.Thickness, clipFlag,
							transformedGeometry, false, null );

						TerminalElementDrawFragmentDirect2D1.PushClipLayer( context, clipGeometry );
						try
						{
							DrawWhole( context, convertedPen, safeWholePolyline, suitableTranslation );
						}
						finally
						{
							// The layer is popped in finally so a failed line draw does not leave
							// the clip active for later drawing.
							TerminalElementDrawFragmentDirect2D1.PopClipLayer( context, clipGeometry );
						}

						// The terminal is filled before its outline is stroked, so the stroke is
						// drawn over the fill.
						if( fillsTerminal )
						{
							SolidColorBrushValue foregroundBrush =
								convertedPen.GetForegroundBrush( context );
							if( foregroundBrush != null )
								renderTarget.FillGeometry( transformedGeometry, foregroundBrush.Value );
						}

						if( transformedGeometry != null )
							convertedPen.DrawSolid( context, transformedGeometry );
					}
					finally
					{
						if( transformedGeometry != null )
							transformedGeometry.Dispose();
						if( clipGeometry != null )
							clipGeometry.Dispose();
					}
				}
				finally
				{
					if( suitableTranslation.HasValue )
						context.PopTransform();
				}
			}
			finally
			{
				((IDisposable)convertedPen).Dispose();
			}
		}



		/* 非公開関数の定義部 */

		private void DrawWhole( ElementDrawFragmentContextDirect2D1 context,
			ElementPenDirect2D1 convertedPen,
			ElementDrawFragmentContext2D.SafePolyline safePolyline,
			Vector2? translation )
		{
			// With no edges, the polyline is drawn through its points instead.
			if( safePolyline.Edges == null )
			{
				PolylineElementDrawFragmentDirect2D1.DrawPolylinePoints(
					context, convertedPen, safePolyline.Polyline, false );
				return;
			}

			Rect2D? viewportClipRect =
				context.GetViewportClipRect( _pen );
			if( viewportClipRect.HasValue && translation.HasValue )
			{
				// The viewport clip rectangle is shifted by the same translation as the edges, so
				// both use the same coordinate space in the intersection test.
				Rect2D clipRect = viewportClipRect.GetValueOrDefault();
				clipRect.Origin = clipRect.Origin + translation.GetValueOrDefault();
				viewportClipRect = clipRect;
			}

			Line2D[] edges = safePolyline.Edges;
			for( int i = 0; i < edges.Length; i++ )
			{
				Line2D edge = edges[ i ];
				if( !viewportClipRect.HasValue )
				{
					LineElementDrawFragmentDirect2D1.DrawLineSnapped(
						context, convertedPen, edge );
					continue;
				}

				Rect2D edgeRect = edge.RoughBounds;
				// Edges whose rough bounds miss the viewport rectangle are skipped.
				if( !edgeRect.IntersectsWith( viewportClipRect.GetValueOrDefault() ) )
					continue;

				LineElementDrawFragmentDirect2D1.DrawLineSnapped(
					context, convertedPen, edge );
			}
		}
	}
}
