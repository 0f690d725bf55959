/*
 * Fills a Direct2D geometry with a repeating pattern of line, arc and ellipse segments in two
 * colours. CreateBrush returns a brush whose callback runs DrawContent for each geometry.
 * DrawContent scales the dash patterns and skips invisible or degenerate cases. It then asks
 * PatternTiling for tile positions and axes, culls the tiles against the viewport, and picks a
 * drawing route. Up to 1000 tiles are stroked one by one inside a layer masked by the geometry.
 * Beyond that, one tile is rendered into a bitmap and the mask is filled with a wrapping bitmap
 * brush. DrawSegment sends each segment to a helper that maps it through a position and two axis
 * vectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Framework;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using static CyteNo.TrendX.VisualModel.Material;
using CyteNo.TrendX.Graphics.Direct2D1;

/// <summary>
/// Pattern brush fragment holding immutable settings. All drawing state is created and disposed
/// inside a single DrawContent call.
/// </summary>
internal sealed class DrawingPattern2DBrush : ElementBrushFragmentDirect3D112D
{
	/// <summary>
	/// Builds the BrushSource that supplies the tile segments and the tile period (FirstOffset).
	/// </summary>
	private readonly DrawingPattern2DMaterialType patternType;

	private readonly double firstThickness;

	private readonly double secondThickness;

	/// <summary>
	/// Dash lengths for the first segment set, or null for solid strokes. They are scaled by
	/// firstThickness in DrawContent.
	/// </summary>
	private readonly double[] firstDashes;

	private readonly double[] secondDashes;

	/// <summary>
	/// Packed ARGB. The top byte is the alpha that DrawContent tests to skip fully transparent
	/// patterns.
	/// </summary>
	private readonly uint firstColor;

	private readonly uint secondColor;

	/// <summary>
	/// Passed unchanged, with param0 to param3, to CreateBrushSource.
	/// </summary>
	private readonly double dashStyleLength;

	private readonly double param0;

	private readonly double param1;

	private readonly double param2;

	private readonly double param3;

	private readonly Vector2 origin;

	/// <summary>
	/// Per-axis pattern scale. A component at or below RealType.TinyValue suppresses drawing.
	/// </summary>
	private readonly Vector2 scale;

	/// <summary>
	/// Pattern rotation, regulated with AngleType.Regulate before use.
	/// </summary>
	private readonly double angle;

	internal DrawingPattern2DBrush(uint id, DrawingPattern2DMaterialType patternType, double firstThickness, double[] firstDashes, System.Windows.Media.Color firstColor, double secondThickness, double[] secondDashes, System.Windows.Media.Color secondColor, double dashStyleLength, double param0, double param1, double param2, double param3, Vector2 origin, Vector2 scale, double angle)
		: base(id)
	{
		this.patternType = patternType;
		this.firstThickness = firstThickness;
		this.secondThickness = secondThickness;
		this.firstDashes = firstDashes;
		this.secondDashes = secondDashes;
		this.firstColor = ColorType.ToArgb(firstColor);
		this.secondColor = ColorType.ToArgb(secondColor);
		this.dashStyleLength = dashStyleLength;
		this.param0 = param0;
		this.param1 = param1;
		this.param2 = param2;
		this.param3 = param3;
		this.origin = origin;
		this.scale = scale;
		this.angle = angle;
		// Nonempty dash arrays are cloned so the brush keeps its own copy. Null and empty arrays
		// are stored as given.
		if (this.firstDashes != null && this.firstDashes.Length != 0)
		{
			this.firstDashes = (double[])this.firstDashes.Clone();
		}
		if (this.secondDashes != null && this.secondDashes.Length != 0)
		{
			this.secondDashes = (double[])this.secondDashes.Clone();
		}
	}

	/// <summary>
	/// Strokes every segment at every position, with positions in the outer loop. The segment
	/// sequence is enumerated once per position, so it must be re-enumerable.
	/// </summary>
	private static void DrawSegments(ElementDrawFragmentContextDirect3D112D context, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle, IEnumerable<object> segments, Vector2[] positions, Vector2 axisX, Vector2 axisY)
	{
		D2DFactory factory = context.D2dFactory;
		RenderTarget renderTarget = context.D2dRenderTarget;
		for (int i = 0; i < positions.Length; i++)
		{
			Vector2 position = positions[i];
			foreach (object segment in segments)
			{
				DrawSegment(factory, renderTarget, brush, strokeWidth, strokeStyle, segment, position, axisX, axisY);
			}
		}
	}

	/// <summary>
	/// Strokes each tile directly, with a layer whose aliased mask is the target geometry. The
	/// near-infinite content bounds leave the mask as the only clip. First segments are drawn
	/// before second ones, so the second set overlays the first.
	/// </summary>
	private static void DrawWithLayer(ElementDrawFragmentContextDirect3D112D context, SolidColorBrush firstBrush, float firstWidth, StrokeStyle firstStroke, SolidColorBrush secondBrush, float secondWidth, StrokeStyle secondStroke, DrawingPattern2DMaterialType.BrushSource source, Vector2[] positions, Vector2 axisX, Vector2 axisY, Geometry mask)
	{
		RenderTarget renderTarget = context.D2dRenderTarget;
		Layer layer = null;
		try
		{
			layer = renderTarget.CreateLayer();
			RectF contentBounds = new RectF(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);
			LayerParameters layerParameters = new LayerParameters(contentBounds, mask, AntiAliasMode.Aliased, Matrix3x2F.Identity, 1f, null, LayerOptions.None);
			renderTarget.PushLayer(layerParameters, layer);
			// The flag is false here and true in the bitmap route.
			IEnumerable<object> firstSegments = source.GetFirstSegments(false);
			IEnumerable<object> secondSegments = source.GetSecondSegments(false);
			if (firstSegments != null)
			{
				DrawSegments(context, firstBrush, firstWidth, firstStroke, firstSegments, positions, axisX, axisY);
			}
			if (secondSegments != null)
			{
				DrawSegments(context, secondBrush, secondWidth, secondStroke, secondSegments, positions, axisX, axisY);
			}
		}
		finally
		{
			// PopLayer runs only when a layer was created, and the layer is disposed after
			// popping.
			if (layer != null)
			{
				renderTarget.PopLayer();
				((DirectUnknown)layer).Dispose();
			}
		}
	}

	/// <summary>
	/// Renders one tile of segments into the bitmap target, then fills the mask with the wrapping
	/// bitmap brush and flushes. The axes map pattern units to pixels; for example, a tile width of
	/// 4 with 200 pixels gives axisX (50, 0).
	/// </summary>
	private static void DrawTile(ElementDrawFragmentContextDirect3D112D context, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle, Vector2 tileSize, IEnumerable<object> segments, SizeU pixelSize, BitmapRenderTarget tileTarget, BitmapBrush tileBrush, Geometry mask)
	{
		D2DFactory factory = context.D2dFactory;
		RenderTarget renderTarget = context.D2dRenderTarget;
		Vector2 tileOrigin = Vector2.Zero;
		Vector2 axisX = new Vector2((double)pixelSize.Width / tileSize.X, 0.0);
		Vector2 axisY = new Vector2(0.0, (double)pixelSize.Height / tileSize.Y);
		try
		{
			tileTarget.BeginDraw();
			// The bitmap is cleared on each call, so the second segment set is painted over the
			// first by a second fill rather than sharing the bitmap.
			tileTarget.Clear();
			foreach (object segment in segments)
			{
				DrawSegment(factory, tileTarget, brush, strokeWidth, strokeStyle, segment, tileOrigin, axisX, axisY);
			}
		}
		finally
		{
			tileTarget.EndDraw();
		}
		renderTarget.FillGeometry(mask, tileBrush);
		renderTarget.Flush();
	}

	/// <summary>
	/// Draws large tile counts by rasterizing a single tile and repeating it with a bitmap brush,
	/// so the cost does not grow with the number of tiles.
	/// </summary>
	private static void DrawWithBitmapBrush(ElementDrawFragmentContextDirect3D112D context, SolidColorBrush firstBrush, float firstWidth, StrokeStyle firstStroke, SolidColorBrush secondBrush, float secondWidth, StrokeStyle secondStroke, DrawingPattern2DMaterialType.BrushSource source, Vector2 tileScale, Vector2 tileOrigin, Vector2 tileAxisX, Vector2 tileAxisY, Geometry mask)
	{
		IEnumerable<object> firstSegments = null;
		IEnumerable<object> secondSegments = null;
		RenderTarget renderTarget = context.D2dRenderTarget;
		BitmapRenderTarget bitmapRenderTarget = null;
		D2DBitmap d2DBitmap = null;
		BitmapBrush bitmapBrush = null;
		try
		{
			// The tile period is FirstOffset scaled by the pattern scale. For example, FirstOffset
			// (4, 2), scale (1.5, 1) and device scaling 100 give a 600 by 200 pixel tile.
			Vector2 tileSize = new Vector2(source.FirstOffset.X * tileScale.X, source.FirstOffset.Y * tileScale.Y);
			Vector2 deviceSize = tileSize * context.SectionToDeviceScaling;
			SizeU sizeU = new SizeU((uint)Math.Ceiling(deviceSize.X), (uint)Math.Ceiling(deviceSize.Y));
			// Each dimension is clamped to 1..1024 pixels, so a 20-unit tile at scaling 100 (2000
			// px) becomes 1024 px wide.
			if (sizeU.Width < 1u)
			{
				sizeU.Width = 1u;
			}
			else if (sizeU.Width > 1024u)
			{
				sizeU.Width = 1024u;
			}
			if (sizeU.Height < 1u)
			{
				sizeU.Height = 1u;
			}
			else if (sizeU.Height > 1024u)
			{
				sizeU.Height = 1024u;
			}
			bitmapRenderTarget = renderTarget.CreateCompatibleRenderTarget(CompatibleRenderTargetOptions.None, sizeU);
			d2DBitmap = bitmapRenderTarget.Bitmap;
			// Scaling by one over the pixel size maps the bitmap to a unit square. FromOriginAxes
			// then places that square on one tile, so bitmap pixels line up with the tile
			// parallelogram.
			Matrix2D brushMatrix = Matrix2D.Scaling(1.0 / (double)sizeU.Width, 1.0 / (double)sizeU.Height) * Matrix2D.FromOriginAxes(tileOrigin, tileAxisX, tileAxisY);
			Matrix3x2F brushTransform = GeometryConverter.ToDirect2D(brushMatrix);
			BrushProperties brushProperties = new BrushProperties(1f, brushTransform);
			bitmapBrush = renderTarget.CreateBitmapBrush(d2DBitmap, brushProperties);
			// Wrap mode on both axes repeats the tile across the whole mask.
			bitmapBrush.ExtendModeY = (bitmapBrush.ExtendModeX = ExtendMode.Wrap);
			bitmapBrush.InterpolationMode = BitmapInterpolationMode.NearestNeighbor;
			// Converts stroke widths from section units to bitmap pixels using the X ratio only.
			// For example, 0.01 × 600 / 6 gives 1 pixel.
			firstWidth = (float)(firstWidth * (float)sizeU.Width / tileSize.X);
			secondWidth = (float)(secondWidth * (float)sizeU.Width / tileSize.X);
			firstSegments = source.GetFirstSegments(true);
			secondSegments = source.GetSecondSegments(true);
			if (firstSegments != null)
			{
				// Both calls pass FirstOffset as the tile size, matching the pixel-to-unit mapping
				// built above.
				DrawTile(context, firstBrush, firstWidth, firstStroke, source.FirstOffset, firstSegments, sizeU, bitmapRenderTarget, bitmapBrush, mask);
			}
			if (secondSegments != null)
			{
				DrawTile(context, secondBrush, secondWidth, secondStroke, source.FirstOffset, secondSegments, sizeU, bitmapRenderTarget, bitmapBrush, mask);
			}
		}
		finally
		{
			// Releases the brush, then the bitmap, then the bitmap render target.
			if (bitmapBrush != null)
			{
				((DirectUnknown)bitmapBrush).Dispose();
			}
			if (d2DBitmap != null)
			{
				((DirectUnknown)d2DBitmap).Dispose();
			}
			if (bitmapRenderTarget != null)
			{
				((DirectUnknown)bitmapRenderTarget).Dispose();
			}
		}
	}

	/// <summary>
	/// penWidth is one device pixel expressed in section units. Both segment sets are stroked at
	/// this width.
	/// </summary>
	private void DrawContent(ElementDrawFragmentContextDirect3D112D context, Vector2 position, Vector2? offset, Geometry geometry)
	{
		double penWidth = 1.0 * context.DeviceToSectionScaling;
		// Direct2D dash lengths are multiples of the stroke width. Multiplying by
		// thickness/penWidth therefore makes the dashes scale with the configured thickness while
		// the stroke itself stays one pixel wide.
		double firstScale = this.firstThickness / penWidth;
		double secondScale = this.secondThickness / penWidth;
		double[] firstPattern = (this.firstDashes != null) ? this.firstDashes.Select(dash => dash * firstScale).ToArray() : null;
		double[] secondPattern = (this.secondDashes != null) ? this.secondDashes.Select(dash => dash * secondScale).ToArray() : null;
		uint firstArgb = this.firstColor;
		uint secondArgb = this.secondColor;
		// AdjustPen may change the width and patterns. A resulting zero width means nothing is
		// drawn.
		context.AdjustPen(ref penWidth, ref firstPattern);
		context.AdjustPen(ref penWidth, ref secondPattern);
		if (penWidth == 0.0)
		{
			return;
		}
		// If both colours have zero alpha, the pattern is invisible and drawing is skipped.
		if ((firstArgb & 0xFF000000u) == 0u && (secondArgb & 0xFF000000u) == 0u)
		{
			return;
		}
		DrawingPattern2DMaterialType.BrushSource source = this.patternType.CreateBrushSource(this.dashStyleLength, this.param0, this.param1, this.param2, this.param3);
		if (source == null)
		{
			return;
		}
		if (this.scale.X <= RealType.TinyValue || this.scale.Y <= RealType.TinyValue)
		{
			return;
		}
		Vector2 patternOrigin = this.origin;
		if (offset.HasValue)
		{
			patternOrigin += offset.Value;
		}
		double patternAngle = AngleType.Regulate(this.angle);
		Vector2 start = position;
		if (offset.HasValue)
		{
			start += offset.Value;
		}
		Vector2 distance = patternOrigin - start;
		// When the pattern origin lies 10000 or more units from the start on either axis, the
		// origin is moved to within one period of the start to keep coordinates small. For
		// example, distance.X 25003 with period 10 leaves 3. The reduction happens in the
		// unrotated frame, and the result is rotated back. C# % keeps the sign of the distance.
		if (Math.Abs(distance.X) >= 10000.0 || Math.Abs(distance.Y) >= 10000.0)
		{
			if (patternAngle != 0.0)
			{
				Matrix2D inverseRotation = Matrix2D.Rotation(-patternAngle);
				start.TransformPoint(inverseRotation);
				distance.TransformVector(inverseRotation);
			}
			patternOrigin.X = start.X + distance.X % (source.FirstOffset.X * this.scale.X);
			patternOrigin.Y = start.Y + distance.Y % (source.FirstOffset.Y * this.scale.Y);
			if (patternAngle != 0.0)
			{
				Matrix2D rotation = Matrix2D.Rotation(patternAngle);
				patternOrigin.TransformPoint(rotation);
			}
		}
		// Supplies the geometry's bounds to the tiling code, optionally under a transform, as a
		// Rect2D.
		GetElementBounds2D getElementBounds2D = delegate(Matrix2D? transform)
		{
			RectF rectF;
			if (transform.HasValue)
			{
				rectF = geometry.GetBounds(GeometryConverter.ToDirect2D(transform.Value));
			}
			else
			{
				rectF = geometry.GetBounds();
			}
			return new Rect2D((double)rectF.Left, (double)rectF.Top, (double)rectF.Width, (double)rectF.Height);
		};
		Vector2 tileOrigin;
		IEnumerable<Vector2> tilePositions;
		Vector2 tileAxisX;
		Vector2 tileAxisY;
		Vector2 unitAxisX;
		Vector2 unitAxisY;
		PatternTiling.ComputeTiling(source, patternOrigin, patternAngle, this.scale, getElementBounds2D, null, out tileOrigin, out tilePositions, out tileAxisX, out tileAxisY, out unitAxisX, out unitAxisY);
		// Bounds of the parallelogram spanned by the two tile axes: the union of 0, X, Y and X+Y.
		Rect2D tileBounds = new Rect2D(Vector2.Zero, tileAxisX + tileAxisY);
		tileBounds.Unite(tileAxisX);
		tileBounds.Unite(tileAxisY);
		// The viewport clip is inflated by half the tile bounds size and shifted by the offset, so
		// tiles partly inside it are kept.
		Rect2D? clipRect = context.GetViewportClipRect(penWidth);
		if (clipRect.HasValue)
		{
			Rect2D visibleRect = clipRect.Value;
			visibleRect.Inflate(tileBounds.Size / 2.0);
			if (offset.HasValue)
			{
				visibleRect.Origin = visibleRect.Origin + offset.Value;
			}
			clipRect = new Rect2D?(visibleRect);
		}
		if (clipRect.HasValue)
		{
			// Lazily keeps only the tile positions whose tile bounds intersect the widened clip.
			tilePositions = tilePositions
				.Select(tilePosition => new Rect2D(tilePosition + tileBounds.Origin, tileBounds.Size))
				.Where(tileRect => tileRect.IntersectsWith(clipRect.Value))
				.Select(tileRect => tileRect.Origin - tileBounds.Origin);
		}
		// Taking 1001 is enough to tell "at most 1000" from "more" without enumerating every tile.
		Vector2[] positions = tilePositions.Take(1001).ToArray();
		if (positions.Length == 0)
		{
			return;
		}
		bool useLayer = positions.Length <= 1000;
		DeviceRenderContext renderContext = context.RenderContext;
		DeviceRenderTargetContext renderTargetContext = context.RenderTargetContext;
		SolidColorBrushValue firstBrushValue = null;
		SolidColorBrushValue secondBrushValue = null;
		StrokeStyleValue firstStrokeValue = null;
		StrokeStyleValue secondStrokeValue = null;
		// Brushes and stroke styles are created inside the try so the finally disposes whatever
		// was created, even after a failure.
		try
		{
			firstBrushValue = renderTargetContext.CreateSolidColorBrush(firstArgb);
			secondBrushValue = renderTargetContext.CreateSolidColorBrush(secondArgb);
			// Null dash arrays stay null here.
			float[] firstStrokeDashes = ToStrokeDashes(firstPattern);
			float[] secondStrokeDashes = ToStrokeDashes(secondPattern);
			firstStrokeValue = renderContext.CreateStrokeStyle(firstStrokeDashes);
			secondStrokeValue = renderContext.CreateStrokeStyle(secondStrokeDashes);
			SolidColorBrush firstBrush = (firstBrushValue != null) ? firstBrushValue.Value : null;
			SolidColorBrush secondBrush = (secondBrushValue != null) ? secondBrushValue.Value : null;
			float strokeWidth = (float)penWidth;
			StrokeStyle firstStroke = (firstStrokeValue != null) ? firstStrokeValue.Value : null;
			StrokeStyle secondStroke = (secondStrokeValue != null) ? secondStrokeValue.Value : null;
			if (useLayer)
			{
				DrawWithLayer(context, firstBrush, strokeWidth, firstStroke, secondBrush, strokeWidth, secondStroke, source, positions, unitAxisX, unitAxisY, geometry);
			}
			else
			{
				// The bitmap route uses the tile origin and axes rather than the culled positions.
				DrawWithBitmapBrush(context, firstBrush, strokeWidth, firstStroke, secondBrush, strokeWidth, secondStroke, source, this.scale, tileOrigin, tileAxisX, tileAxisY, geometry);
			}
		}
		finally
		{
			if (firstBrushValue != null)
			{
				firstBrushValue.Dispose();
			}
			if (secondBrushValue != null)
			{
				secondBrushValue.Dispose();
			}
			if (firstStrokeValue != null)
			{
				firstStrokeValue.Dispose();
			}
			if (secondStrokeValue != null)
			{
				secondStrokeValue.Dispose();
			}
		}
	}

	/// <summary>
	/// Defers drawing. The returned brush captures context, position and offset, and DrawContent
	/// runs whenever its callback receives a geometry.
	/// </summary>
	public override ElementBrushDirect3D112D CreateBrush(ElementDrawFragmentContextDirect3D112D context, Vector2 position, Vector2? offset)
	{
		return new ElementBrushDirect3D112D(this, null, delegate(Geometry geometry)
		{
			this.DrawContent(context, position, offset, geometry);
		});
	}

	/// <summary>
	/// Returns null for null or empty input. An odd-length pattern is doubled, so [3,1,2] becomes
	/// [3,1,2,3,1,2], giving an even dash/gap count.
	/// </summary>
	private static float[] ToStrokeDashes(double[] dashes)
	{
		if (dashes == null)
		{
			return null;
		}
		if (dashes.Length == 0)
		{
			return null;
		}
		IEnumerable<float> values = dashes.Select(dash => (float)dash);
		if (dashes.Length % 2 != 0)
		{
			values = values.Concat(values);
		}
		return values.ToArray<float>();
	}

	/// <summary>
	/// Maps the line's origin as a point (position plus axis combination) and its vector without
	/// the position. For example, origin (1, 0) with axisX (2, 0) at position (5, 5) gives (7, 5).
	/// </summary>
	private static void DrawLine(D2DFactory factory, RenderTarget renderTarget, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle, Line2D line, Vector2 position, Vector2 axisX, Vector2 axisY)
	{
		line.Origin = position + axisX * line.Origin.X + axisY * line.Origin.Y;
		line.Vector = axisX * line.Vector.X + axisY * line.Vector.Y;
		Point2F startPoint = GeometryConverter.ToDirect2D(line.Start);
		Point2F endPoint = GeometryConverter.ToDirect2D(line.End);
		renderTarget.DrawLine(startPoint, endPoint, brush, strokeWidth, strokeStyle);
	}

	private static void DrawArc(D2DFactory factory, RenderTarget renderTarget, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle, EllipticalArc2D arc, Vector2 position, Vector2 axisX, Vector2 axisY)
	{
		// A negative trim size selects a counterclockwise sweep. A sweep of π or more needs the
		// large-arc flag, because an endpoint arc alone is ambiguous.
		SweepDirection sweepDirection = (arc.Trim.Size < 0.0) ? SweepDirection.CounterClockwise : SweepDirection.Clockwise;
		double sweep = Math.Abs(arc.Trim.Size);
		ArcSize size = ArcSize.Small;
		if (sweep >= AngleType.Pi)
		{
			size = ArcSize.Large;
		}
		arc.Center = position + axisX * arc.Center.X + axisY * arc.Center.Y;
		// Radii are scaled by the axis lengths, and the arc is rotated by the X axis angle.
		arc.Radius.X *= axisX.Length;
		arc.Radius.Y *= axisY.Length;
		arc.Angle += axisX.Angle;
		Point2F startPoint = GeometryConverter.ToDirect2D(arc.Start);
		Point2F endPoint = GeometryConverter.ToDirect2D(arc.End);
		SizeF radiusSize = GeometryConverter.ToDirect2DSize(arc.Radius);
		// Direct2D takes the rotation in degrees.
		float rotationAngle = (float)AngleType.ToDegree(arc.Angle);
		ArcSegment arcSegment = new ArcSegment(endPoint, radiusSize, rotationAngle, sweepDirection, size);
		using (PathGeometry pathGeometry = factory.CreatePathGeometry())
		{
			using (GeometrySink geometrySink = pathGeometry.Open())
			{
				// A hollow, open figure is stroked only and never closed back to its start.
				geometrySink.BeginFigure(startPoint, FigureBegin.Hollow);
				geometrySink.AddArc(arcSegment);
				geometrySink.EndFigure(FigureEnd.Open);
				geometrySink.Close();
			}
			renderTarget.DrawGeometry(pathGeometry, brush, strokeWidth, strokeStyle);
		}
	}

	/// <summary>
	/// Direct2D ellipses are axis-aligned, so the mapped ellipse is rotated about its center
	/// through a transformed geometry. Both geometries are disposed afterwards.
	/// </summary>
	private static void DrawEllipse(D2DFactory factory, RenderTarget renderTarget, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle, Ellipse2D ellipse2D, Vector2 position, Vector2 axisX, Vector2 axisY)
	{
		ellipse2D.Center = position + axisX * ellipse2D.Center.X + axisY * ellipse2D.Center.Y;
		ellipse2D.Radius.X *= axisX.Length;
		ellipse2D.Radius.Y *= axisY.Length;
		ellipse2D.Angle += axisX.Angle;
		Point2F point = GeometryConverter.ToDirect2D(ellipse2D.Center);
		Point2F radius = GeometryConverter.ToDirect2D(ellipse2D.Radius);
		float rotationAngle = (float)AngleType.ToDegree(ellipse2D.Angle);
		Ellipse ellipse = new Ellipse(point, radius.X, radius.Y);
		Matrix3x2F transform = Matrix3x2F.Rotation(rotationAngle, point);
		EllipseGeometry ellipseGeometry = null;
		TransformedGeometry transformedGeometry = null;
		try
		{
			ellipseGeometry = factory.CreateEllipseGeometry(ellipse);
			transformedGeometry = factory.CreateTransformedGeometry(ellipseGeometry, transform);
			renderTarget.DrawGeometry(transformedGeometry, brush, strokeWidth, strokeStyle);
		}
		finally
		{
			if (ellipseGeometry != null)
			{
				((DirectUnknown)ellipseGeometry).Dispose();
			}
			if (transformedGeometry != null)
			{
				((DirectUnknown)transformedGeometry).Dispose();
			}
		}
	}

	/// <summary>
	/// Dispatches on the segment's runtime type. Segments that are not Line2D, EllipticalArc2D or
	/// Ellipse2D are not drawn.
	/// </summary>
	private static void DrawSegment(D2DFactory factory, RenderTarget renderTarget, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle, object segment, Vector2 position, Vector2 axisX, Vector2 axisY)
	{
		if (segment is Line2D)
		{
			DrawLine(factory, renderTarget, brush, strokeWidth, strokeStyle, (Line2D)segment, position, axisX, axisY);
			return;
		}
		if (segment is EllipticalArc2D)
		{
			DrawArc(factory, renderTarget, brush, strokeWidth, strokeStyle, (EllipticalArc2D)segment, position, axisX, axisY);
			return;
		}
		if (segment is Ellipse2D)
		{
			DrawEllipse(factory, renderTarget, brush, strokeWidth, strokeStyle, (Ellipse2D)segment, position, axisX, axisY);
		}
	}
}
