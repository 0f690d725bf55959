/*
 * Draws a polyline that ends in a terminal marker, using GDI+. Draw gets a safe polyline from the
 * context and asks the context for a transform at the centre of its bounds. When a transform is
 * returned, it is pushed, and the polyline and the terminal point are shifted by the returned
 * offset before DrawTranslated runs. DrawTranslated builds the pen and a copy of the terminal
 * path, can clip the marker area out of the line, then draws the line and fills and outlines the
 * marker. Every GDI+ object created there is disposed in finally blocks.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class TerminalPolylineElementDrawFragmentGdi2D :
		Standard2D.TerminalElementDrawFragmentGdi2D
	{
		public TerminalPolylineElementDrawFragmentGdi2D(
			Devices.Gdi2D.ElementPenFragmentGdi2D pen,
			Math.Geometry2D.Polyline2D polyline,
			Base2D.TerminalType termType,
			Math.Geometry.Vector2 termPoint,
			double termSize, double termAngle)
		{
			this.pen = pen;
			this.polyline = polyline.Clone();
			this.terminalType = termType;
			this.terminalPoint = termPoint;
			this.terminalSize = termSize;
			this.terminalAngle = termAngle;
		}

		private readonly Devices.Gdi2D.ElementPenFragmentGdi2D pen;
		private readonly Math.Geometry2D.Polyline2D polyline;
		private readonly Base2D.TerminalType terminalType;
		private readonly Math.Geometry.Vector2 terminalPoint;
		private readonly double terminalSize;
		private readonly double terminalAngle;

		#region IElementDrawFragment<ElementDrawFragmentContextGdi2D> Members

		public override void Draw(Devices.Gdi2D.ElementDrawFragmentContextGdi2D context)
		{
			// 座標計算
			var geoPolyline = this.polyline;
			var safePolyline = context.GetSafePolyline(geoPolyline, this.pen);
			// A null safe polyline means there is nothing drawable, so nothing is drawn.
			if (safePolyline == null) return;
			Math.Geometry.Vector2 suitableSize;
			Math.Geometry.Vector2 targetTranslation;
			Math.Geometry.Matrix2D? targetTransform;
			{
				var bounds = safePolyline.Bounds;
				var newCenter = bounds.Center;
				suitableSize = bounds.Size;
				// A null transform means the coordinates are used unchanged; otherwise
				// targetTranslation holds the offset to apply under that transform.
				targetTransform =
					context.GetSuitableTranslation(
					newCenter, out targetTranslation);
			}
			if (!targetTransform.HasValue)
			{
				// 変形が不要なら直接描画
				this.DrawTranslated(
					context, safePolyline, suitableSize,
					default(Math.Geometry.Vector2?));
				return;
			}

			// PopTransform sits in finally so the context's transform stack stays balanced even if
			// drawing throws.
			context.PushTransform(targetTransform.Value);
			try
			{
				// 変形した座標で描画
				this.DrawTranslated(
					context, safePolyline, suitableSize,
					targetTranslation);
			}
			finally
			{
				context.PopTransform();
			}
		}

		#endregion

		/// <summary>直接描画処理 </summary>
		/// <param name="suitableSize">入力位置の有効範囲</param>
		private void DrawTranslated(Devices.Gdi2D.ElementDrawFragmentContextGdi2D context,
			Base2D.ElementDrawFragmentContext2D.SafePolyline safePolyline,
			Math.Geometry.Vector2 suitableSize,
			Math.Geometry.Vector2? targetTranslation)
		{
			// Whether the terminal is drawn is decided from the untranslated terminal point.
			bool drawsTerminal =
				TerminalElementDrawFragmentGdi2D.DrawsTerminal(
				context, this.pen, this.terminalType,
				this.terminalPoint, this.terminalSize);

			// 事前枝葉計算
			var terminalCenter = this.terminalPoint;
			if (targetTranslation.HasValue)
			{
				// Translate changes safePolyline itself, and the terminal centre gets the same
				// offset so the marker stays aligned with the line.
				safePolyline.Translate(targetTranslation.Value);
				terminalCenter += targetTranslation.Value;
			}

			// ペン生成
			var newRestriction =
				context.GetDrawRestriction(suitableSize)
				& ~Devices.Gdi2D.DrawRestrictionGdi2D.SolidPen;
			// The restriction for the bounds size has its SolidPen flag removed before the pen is
			// built; a null pen means nothing is drawn.
			var finalPen = context.CreatePen(this.pen, newRestriction);
			if (finalPen == null) return;

			using (finalPen)
			{
				var rc = context.RenderContext;
				bool excludesLine = false;
				bool fillsTerminal = false;
				System.Drawing.Drawing2D.GraphicsPath terminalGeometry =
					drawsTerminal
					? rc.GetTerminalDeviceGeometry(
						this.terminalType, out excludesLine, out fillsTerminal)
					: null;
				// The transform and the Dispose below then act on a copy rather than on the path
				// returned by the render context.
				if (terminalGeometry != null)
				{
					terminalGeometry
						= (System.Drawing.Drawing2D.GraphicsPath)
						terminalGeometry.Clone();
				}

				System.Drawing.Region exclusion = null;
				Devices.Gdi2D.SolidBrushValue fillBrush = null;
				try
				{
					if (excludesLine)
					{
						// The region starts infinite, so excluding the terminal path leaves
						// everywhere except the marker.
						exclusion = new System.Drawing.Region();
						exclusion.MakeInfinite();
					}

					TransformTerminal(
						terminalGeometry, terminalCenter,
						this.terminalSize, this.terminalAngle);

					if (excludesLine)
					{
						// 端子領域を線の描画対象から除外する
						exclusion.Exclude(terminalGeometry);
					}

					if (fillsTerminal)
					{
						var foregroundPen = finalPen.GetForegroundPen(context);
						// Without a foreground pen no brush is made, and the marker is only
						// outlined.
						if (foregroundPen != null)
						{
							fillBrush = rc.CreateSolidBrush(foregroundPen.Color);
						}
					}

					System.Drawing.Graphics g = context.Graphics;
					// Eraser mode wraps all drawing and is always ended in the finally block.
					context.BeginEraser(this.pen.IsEraser);
					try
					{
						System.Drawing.Region clip = null;
						if (exclusion != null)
						{
							// The old clip is saved so the marker fill and outline below are not
							// clipped by the exclusion.
							clip = g.Clip;
							g.IntersectClip(exclusion);
						}

						PolylineElementDrawFragmentGdi2D.DrawPolylinePoints(
							context, finalPen, safePolyline);

						if (exclusion != null)
						{
							g.Clip = clip;
						}

						if (fillBrush != null && fillsTerminal)
						{
							g.FillPath(fillBrush.Value, terminalGeometry);
						}

						// 枠線描画
						if (terminalGeometry != null)
							finalPen.DrawSolid(context, terminalGeometry);
					}
					finally
					{
						context.EndEraser();
					}
				}
				finally
				{
					if (fillBrush != null) fillBrush.Dispose();
					if (exclusion != null) exclusion.Dispose();
					if (terminalGeometry != null) terminalGeometry.Dispose();
				}
			}
		}
	}
}
