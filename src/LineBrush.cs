/*
 * Fills a clip geometry with one or more sets of parallel lines, one set per
 * Lines2DMaterial.DrawnLine, using Direct2D. CreateBrush returns a brush whose callback passes the
 * geometry to DrawLines. DrawLines walks the line sets in order, and each set takes one of two
 * paths. Up to 100 visible lines are drawn one by one inside a clip layer, which is pushed once
 * and shared by all sets. More than that are drawn as a single stripe in a bitmap, which is then
 * tiled over the geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Graphics.Direct2D1;

sealed class LineBrush : ElementBrushFragmentDirect3D112D
{
	/// <summary>
	/// Line sets drawn in array order; they come from the constructor as given.
	/// </summary>
	readonly Lines2DMaterial.DrawnLine[] lines;

	internal LineBrush(uint id, Lines2DMaterial.DrawnLine[] lines)
		: base(id)
	{
		this.lines = lines;
	}

	/// <summary>
	/// Turns a dash pattern into Direct2D floats; null or empty gives null. An odd count is
	/// repeated so that dashes and gaps pair up, e.g. [3,1,2] becomes [3,1,2,3,1,2].
	/// </summary>
	static float[] DoubleArrayToFloatArray(double[] dashes)
	{
		if (dashes == null)
			return null;
		if (dashes.Length == 0)
			return null;
		if (dashes.Length % 2 != 0) // Direct2Dの仕様
			dashes = dashes.Concat(dashes).ToArray();
		return dashes.Select(dash => (float)dash).ToArray();
	}

	/// <summary>
	/// A line counts as visible when its bounds lie wholly inside the rect or it crosses one of the
	/// rect's edges; otherwise it is dropped.
	/// </summary>
	static bool IsInClipRect(Line2D line, Rect2D clipRect)
	{
		var bounds = line.Bounds;
		if (clipRect.Contains(bounds))
			return true;

		var edges = clipRect.Edges;
		for (var index = 0;index < edges.Length;index++)
		{
			var edge = edges[index];
			if (edge.IntersectsWith(line))
				return true;
		}
		return false;
	}


	/// <summary>
	/// The layer is created and pushed only on the first call, when the ref is null, and is clipped
	/// to clipGeometry with unbounded content bounds. Later calls reuse it, and DrawLines pops it
	/// once at the end.
	/// </summary>
	static void DrawLinesSub(ElementDrawFragmentContextDirect3D112D context, SolidColorBrush brush, float penWidth, StrokeStyle strokeStyle,
	                        Line2D[] lines, Geometry clipGeometry, ref Layer layer)
	{
		var renderTarget = context.D2dRenderTarget;

		if (layer == null)
		{
			layer = renderTarget.CreateLayer();

			var contentBounds = new RectF(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);
			var layerParameters = new LayerParameters(contentBounds, clipGeometry, AntiAliasMode.Aliased, Matrix3x2F.Identity, 1.0f, null, LayerOptions.None);
			renderTarget.PushLayer(layerParameters, layer);
		}

		foreach (var line in lines)
		{
			var from = GeometryConverter.ToDirect2D(line.Start);
			var to = GeometryConverter.ToDirect2D(line.End);
			renderTarget.DrawLine(from, to, brush, penWidth, strokeStyle);
		}
	}

	/// <summary>
	/// The bitmap path does not use the shared layer, because FillGeometry on clipGeometry already
	/// limits the output to the geometry.
	/// </summary>
	static void DrawLinesSub(ElementDrawFragmentContextDirect3D112D context, SolidColorBrush colorBrush, float strokeWidth, StrokeStyle strokeStyle,
	                         Vector2 patternSize, Vector2 fillOrigin, Vector2 fillVectorX, Vector2 fillVectorY, Geometry clipGeometry)
	{
		var renderTarget = context.D2dRenderTarget;

		BitmapRenderTarget brt = null;
		D2DBitmap bitmap = null;
		BitmapBrush brush = null;
		try
		{
			// ブラシに描画する斜線は x.00 ドットにアンチエイリアス処理を施してもぼやけないため、ここでは調べない。
			var diff = patternSize;
			var diffSize = diff * context.SectionToDeviceScaling;
			// The pattern cell is scaled to device pixels, rounded up and clamped to 1..1024 on
			// each side; e.g. (4, 2.5) at scaling 3 gives 12 x 7.5, which becomes 12 x 8.
			var bitmapSize = new SizeU((uint)Math.Ceiling(diffSize.X), (uint)Math.Ceiling(diffSize.Y));

			if (bitmapSize.Width < 1u)
				bitmapSize.Width = 1u;
			else if (1024u < bitmapSize.Width)
				bitmapSize.Width = 1024u;

			if (bitmapSize.Height < 1u)
				bitmapSize.Height = 1u;
			else if (1024u < bitmapSize.Height)
				bitmapSize.Height = 1024u;

			brt = renderTarget.CreateCompatibleRenderTarget(CompatibleRenderTargetOptions.None, bitmapSize);
			// Rescales the stroke from section units to bitmap pixels; e.g. width 0.5, height 8
			// and diff.Y 2.5 give 1.6.
			strokeWidth = (float)(strokeWidth * bitmapSize.Height / diff.Y);
			Point2F fillFrom = new Point2F(), fillTo = new Point2F();
			fillFrom.X = 0;
			fillFrom.Y = fillTo.Y = bitmapSize.Height / 2.0f;
			fillTo.X = (float)bitmapSize.Width;

			try
			{
				brt.BeginDraw();
				brt.Clear();
				brt.DrawLine(fillFrom, fillTo, colorBrush, strokeWidth, strokeStyle);
			}
			finally
			{
				brt.EndDraw();
			}

			bitmap = brt.Bitmap;

			// Scaling by 1/size maps the bitmap onto a unit square, which FromOriginAxes then
			// places on the pattern cell. The origin moves back by half of fillVectorY because the
			// stripe sits at the bitmap's vertical centre.
			var normalizeMatrix = Matrix2D.Scaling(1.0 / bitmapSize.Width, 1.0 / bitmapSize.Height) * Matrix2D.FromOriginAxes(fillOrigin - fillVectorY / 2.0, fillVectorX, fillVectorY);
			var brushOpacityTransform = GeometryConverter.ToDirect2D(normalizeMatrix);
			var brushProperties = new BrushProperties(1.0f, brushOpacityTransform);
			brush = renderTarget.CreateBitmapBrush(bitmap, brushProperties);
			brush.ExtendModeX = brush.ExtendModeY = ExtendMode.Wrap;
			brush.InterpolationMode = BitmapInterpolationMode.NearestNeighbor;
			renderTarget.FillGeometry(clipGeometry, brush);
		}
		finally
		{
			if (brush != null)
				brush.Dispose();
			if (bitmap != null)
				bitmap.Dispose();
			if (brt != null)
				brt.Dispose();
		}
	}

	/// <summary>
	/// Pen width starts as one device pixel in section units. The set is skipped if the context
	/// reduces the width to zero or the colour's top (alpha) byte is zero.
	/// </summary>
	static void DrawLinesSub(ElementDrawFragmentContextDirect3D112D context, Lines2DMaterial.DrawnLine drawnLine, Vector2 patternFillOrigin, Vector2? offsetOfPhase, Geometry clipGeometry, ref Layer layer)
	{
		double penWidth = 1.0 * context.DeviceToSectionScaling;
		// Dash lengths are multiplied by Thickness/penWidth; e.g. Thickness 0.2 and penWidth 0.1
		// double each dash.
		double scale = drawnLine.Thickness / penWidth;
		double[] dashesRaw = null;
		if (drawnLine.DashStyle != null)
			dashesRaw = drawnLine.DashStyle.Select(dash => dash * scale).ToArray();
		uint colorCode = drawnLine.Color;

		context.AdjustPen(ref penWidth, ref dashesRaw);
		if (penWidth == 0.0)
			return;
		if ((colorCode & 0xff000000u) == 0u)
			return;

		var origin = drawnLine.Origin3;
		if (offsetOfPhase.HasValue)
			origin += offsetOfPhase.Value;

		var angle = AngleType.Regulate(drawnLine.Direction2);
		var fillOrigin = patternFillOrigin;
		if (offsetOfPhase.HasValue)
			fillOrigin += offsetOfPhase.Value;

		// If the origin is 10000 or more from the fill origin on either axis, the origin is
		// rebuilt near the fill origin, in the unrotated frame, as delta modulo the line spacing.
		// For example, delta.X 25003 with Position.X 10 leaves 3, so the grid keeps its phase
		// while the coordinates stay small.
		var delta = origin - fillOrigin;
		if (Math.Abs(delta.X) >= 10000.0 || Math.Abs(delta.Y) >= 10000.0)
		{
			if (angle != 0.0)
			{
				var inverseRotation = Matrix2D.Rotation(-angle);
				fillOrigin.TransformPoint(inverseRotation);
				delta.TransformVector(inverseRotation);
			}
			origin.X = fillOrigin.X + delta.X % drawnLine.Position.X;
			origin.Y = fillOrigin.Y + delta.Y % drawnLine.Position.Y;
			if (angle != 0.0)
			{
				var rotation = Matrix2D.Rotation(angle);
				origin.TransformPoint(rotation);
			}
		}

		// Returns the clip geometry's bounds, under a transform when one is given, so the grid
		// builder can cover them.
		CyteNo.TrendX.VisualModel.Material.GetElementBounds2D getBounds = transform =>
		{
			RectF bounds;
			if (transform.HasValue)
				bounds = clipGeometry.GetBounds(GeometryConverter.ToDirect2D(transform.Value));
			else
				bounds = clipGeometry.GetBounds();
			return new Rect2D(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
		};

		Vector2 patternOrigin, fillVectorX, fillVectorY;
		IEnumerable<Line2D> gridLines;
		LineGridBuilder.BuildGridLines(origin, drawnLine.Position, angle, getBounds, null, out patternOrigin, out gridLines, out fillVectorX, out fillVectorY);

		// The viewport clip rect is shifted by the phase offset, just as the origin was, before
		// the lines are filtered.
		Rect2D? clipBounds = context.GetViewportClipRect(penWidth);
		if (clipBounds.HasValue && offsetOfPhase.HasValue)
		{
			var clipRect = clipBounds.Value;
			clipRect.Origin = clipRect.Origin + offsetOfPhase.Value;
			clipBounds = clipRect;
		}
		if (clipBounds.HasValue)
			gridLines = gridLines.Where(line => IsInClipRect(line, clipBounds.Value));

		// Take(101) enumerates only enough lines to tell whether more than 100 survive; at 101 the
		// bitmap path is used.
		var visibleLines = gridLines.Take(101).ToArray();
		if (visibleLines.Length == 0)
			return;

		bool drawsEachLine = visibleLines.Length <= 100;
		var renderContext = context.RenderContext;
		var renderTargetContext = context.RenderTargetContext;
		SolidColorBrushValue brush = null;
		StrokeStyleValue strokeStyle = null;
		try
		{
			brush = renderTargetContext.CreateSolidColorBrush(colorCode);
			float[] dashes = DoubleArrayToFloatArray(dashesRaw);
			strokeStyle = renderContext.CreateStrokeStyle(dashes);

			// Null wrappers pass a null brush or stroke style through.
			SolidColorBrush solidColorBrush = brush != null ? brush.Value : null;
			float strokeWidth = (float)penWidth;
			StrokeStyle stroke = strokeStyle != null ? strokeStyle.Value : null;

			if (drawsEachLine)
				DrawLinesSub(context, solidColorBrush, strokeWidth, stroke, visibleLines, clipGeometry, ref layer);
			else
				DrawLinesSub(context, solidColorBrush, strokeWidth, stroke, drawnLine.Position, patternOrigin, fillVectorX, fillVectorY, clipGeometry);
		}
		finally
		{
			if (brush != null)
				brush.Dispose();
			if (strokeStyle != null)
				strokeStyle.Dispose();
		}
	}

	void DrawLines(ElementDrawFragmentContextDirect3D112D context, Vector2 patternFillOrigin, Vector2? offsetOfPhase, Geometry clipGeometry)
	{
		var renderTarget = context.D2dRenderTarget;
		// One layer is shared by all line sets, then popped and disposed once in finally, even if
		// drawing throws.
		Layer layer = null;
		try
		{
			foreach (var drawnLine in lines)
				DrawLinesSub(context, drawnLine, patternFillOrigin, offsetOfPhase, clipGeometry, ref layer);
		}
		finally
		{
			if (layer != null)
			{
				renderTarget.PopLayer();
				layer.Dispose();
			}
		}
	}

	public override ElementBrushDirect3D112D CreateBrush(ElementDrawFragmentContextDirect3D112D context, Vector2 patternFillOrigin, Vector2? offsetOfPhase)
	{
		// Drawing is deferred until the returned brush calls back with the geometry to fill.
		return new ElementBrushDirect3D112D(this, null, geometry => DrawLines(context, patternFillOrigin, offsetOfPhase, geometry));
	}
}
