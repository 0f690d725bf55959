/*
 * Fills a clip geometry with a repeating tile built from the child draw fragments, one copy per
 * cell that TileGrid derives from the pattern value. CreateBrush hands out a brush whose callback
 * runs Draw with the geometry to fill. Draw works out the tile size, anchor, axes and the tile
 * shifts that reach the viewport. It then takes one of two paths. With 100 visible shifts or
 * fewer, DrawNaive draws every child at every cell and shift through a clip layer. With more,
 * DrawBuffered renders one tile into a bitmap and fills the geometry with a wrapping bitmap brush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

internal sealed class TiledBrushFragment2 : ElementBrushFragmentDirect2D1
{
	/// <summary>
	/// Offset of the tile content; DrawBuffered subtracts it when rendering into the bitmap and
	/// adds it back in the brush transform.
	/// </summary>
	readonly Vector2 shift;
	readonly ElementDrawFragmentDirect2D1[] subelementFragments;
	readonly Vector2 basePoint;
	readonly Vector2 cellSize;
	readonly Double angle;
	/// <summary>
	/// Fed to TileGrid.BuildDigitPattern, which turns it into the cell count and the row and column
	/// of each cell.
	/// </summary>
	readonly Double patternValue;

	internal TiledBrushFragment2(UInt32 priority, Vector2 shift, ElementDrawFragmentDirect2D1[] subelementFragments, Vector2 basePoint, Vector2 cellSize, Double angle, Double patternValue)
		: base(priority)
	{
		this.shift = shift;
		this.subelementFragments = subelementFragments;
		this.basePoint = basePoint;
		this.cellSize = cellSize;
		this.angle = angle;
		this.patternValue = patternValue;
	}

	#region ElementBrushFragmentDirect2D1 の実装
	/// <summary>
	/// Uses a non-short-circuit AND, so every child is asked to keep its resources even after one
	/// returns false; with no children the result is true.
	/// </summary>
	public override bool KeepResources()
	{
		var b = true;

		foreach (var i_fragment in this.subelementFragments)
		{
			b &= i_fragment.KeepResources();
		}

		return b;
	}

	public override void UnkeepResources()
	{
		foreach (var i_fragment in this.subelementFragments)
		{
			i_fragment.UnkeepResources();
		}
	}

	/// <summary>
	/// Draws through a layer clipped to the geometry over an effectively unbounded rectangle, so
	/// nothing spills outside the filled shape.
	/// </summary>
	void DrawNaive(ElementDrawFragmentContextDirect2D1 context, Vector2 tileSize, TileGrid.GridCell[] cells, Int32 cellCount, Vector2 xAxis, Vector2 yAxis, Vector2 origin, Vector2[] shifts, Geometry clipGeometry)
	{
		var renderTarget = context.D2dRenderTarget;
		Layer clipLayer = null;

		try
		{
			context.PushDrawsDumbly(true);
			clipLayer = renderTarget.CreateLayer();
			var layerParameters = new LayerParameters(new RectF(Single.MinValue, Single.MinValue, Single.MaxValue, Single.MaxValue), clipGeometry, AntiAliasMode.Aliased, Matrix3x2F.Identity, 1.0F, null, LayerOptions.None);
			renderTarget.PushLayer(layerParameters, clipLayer);
			// Built before the axes are scaled below, so this transform maps a child's local space
			// only through the unscaled grid axes.
			var transform = Matrix2D.FromOriginAxes(Vector2.Zero, xAxis, yAxis);
			xAxis *= this.cellSize.X;
			yAxis *= this.cellSize.Y;

			foreach (var i_subelementDraw in this.subelementFragments)
			{
				for (var i = 0; i < cellCount; ++i)
				{
					var cell = cells[i];
					// Cell offset along the scaled axes, from the cell's column and row divided by
					// ten.
					var cellShift = (xAxis * (Double)cell.Column + yAxis * (Double)cell.Row) / 10.0;

					foreach (var i_shift in shifts)
					{
						// The translation is pushed first and the axis transform second, and both
						// are popped in the finally block so the context's stack stays balanced
						// even if a child throws.
						context.PushTransform(cellShift + i_shift);
						context.PushTransform(transform);

						try
						{
							i_subelementDraw.Draw(context);
						}
						finally
						{
							context.PopTransform();
							context.PopTransform();
						}
					}
				}
			}
		}
		finally
		{
			if (clipLayer != null)
			{
				renderTarget.PopLayer();
				clipLayer.Dispose();
			}

			context.PopDrawsDumbly();
		}
	}

	/// <summary>
	/// Renders a single tile once and relies on the brush's wrap mode to repeat it, which keeps the
	/// cost flat however many tiles are visible.
	/// </summary>
	void DrawBuffered(ElementDrawFragmentContextDirect2D1 context, Vector2 tileSize, TileGrid.GridCell[] cells, Int32 cellCount, Vector2 xAxis, Vector2 yAxis, Vector2 origin, Vector2[] shifts, Geometry clipGeometry)
	{
		var quality = context.Quality;
		var scale = context.SectionToDeviceScaling;
		var deviceTileSize = tileSize * scale;
		// Pixel size of one tile on the device, rounded up; for example, a 30 by 90 tile at scale
		// 2 gives a 60 by 180 bitmap.
		var bitmapSize = new SizeU((UInt32)Math.Ceiling(deviceTileSize.X), (UInt32)Math.Ceiling(deviceTileSize.Y));
		var maxLength = Math.Max(bitmapSize.Width, bitmapSize.Height);

		// Caps the longer side at 1024 pixels and lowers the scale by the same ratio; 2048 by 512
		// becomes 1024 by 256 with half the scale.
		if (maxLength > 1024u)
		{
			scale = scale * 1024.0 / maxLength;
			bitmapSize.Width = bitmapSize.Width * 1024u / maxLength;
			bitmapSize.Height = bitmapSize.Height * 1024u / maxLength;
		}

		// A zero side is possible, from a zero tile size or from integer division in the cap (3000
		// by 1 becomes 1024 by 0), so each side is raised to at least one pixel.
		if (bitmapSize.Width < 1)
		{
			bitmapSize.Width = 1;
		}

		if (bitmapSize.Height < 1)
		{
			bitmapSize.Height = 1;
		}

		var renderTarget = context.D2dRenderTarget;
		BitmapRenderTarget bitmapRenderTarget = null;
		D2DBitmap bitmap = null;
		BitmapBrush bitmapBrush = null;

		try
		{
			bitmapRenderTarget = renderTarget.CreateCompatibleRenderTarget(CompatibleRenderTargetOptions.None, bitmapSize);
			quality.ApplyTo(bitmapRenderTarget);
			// Clears the bitmap to transparent before any child draws into it.
			bitmapRenderTarget.BeginDraw();
			bitmapRenderTarget.Clear();
			bitmapRenderTarget.EndDraw();
			DumbDeviceRenderTargetContext dumbRenderTargetContext = null;
			DumbElementDrawFragmentContextDirect2D1 dumbDrawContext = null;

			try
			{
				var deviceContext = context.RenderContext;
				dumbRenderTargetContext = new DumbDeviceRenderTargetContext(deviceContext, bitmapRenderTarget);
				dumbDrawContext = new DumbElementDrawFragmentContextDirect2D1(context.Quality, context.RootScale, (Int32)bitmapSize.Width, (Int32)bitmapSize.Height, scale, context.MaxPenThickness, context.CapsPenDashStyle);
				dumbDrawContext.BeginDraw(dumbRenderTargetContext);

				try
				{
					foreach (var i_subelementDraw in this.subelementFragments)
					{
						foreach (var i_cell in cells)
						{
							// Same cell layout as the naive path, but in the bitmap's own
							// unrotated space and shifted back by the field shift.
							var cellShift = new Vector2(this.cellSize.X * i_cell.Column, this.cellSize.Y * i_cell.Row) / 10.0 - this.shift;
							dumbDrawContext.PushTransform(cellShift);

							try
							{
								i_subelementDraw.DrawSafely(dumbDrawContext);
							}
							finally
							{
								dumbDrawContext.PopTransform();
							}
						}
					}
				}
				finally
				{
					dumbDrawContext.EndDraw();
				}
			}
			finally
			{
				dumbDrawContext?.Dispose();
				dumbRenderTargetContext?.Dispose();
			}

			bitmap = bitmapRenderTarget.Bitmap;

			{
				// Maps bitmap pixels back to tile units, restores the shift removed while
				// rendering, then places the tile on the grid axes at the grid origin.
				var sourceTransform = Matrix2D.Scaling(tileSize.X / bitmapSize.Width, tileSize.Y / bitmapSize.Height) * Matrix2D.Translation(this.shift) * Matrix2D.FromOriginAxes(origin, xAxis, yAxis);
				var sourceTransform2 = GeometryConverter.ToDirect2D(sourceTransform);
				var brushProperties = new BrushProperties(1.0F, sourceTransform2);
				bitmapBrush = renderTarget.CreateBitmapBrush(bitmap, brushProperties);
				bitmapBrush.ExtendModeX = bitmapBrush.ExtendModeY = ExtendMode.Wrap;
				bitmapBrush.InterpolationMode = quality.BitmapInterpolationMode;
				renderTarget.FillGeometry(clipGeometry, bitmapBrush);
			}
		}
		finally
		{
			bitmapBrush?.Dispose();
			bitmap?.Dispose();
			bitmapRenderTarget?.Dispose();
		}
	}

	/// <summary>
	/// Returns without drawing when either cell dimension is not above the tiny threshold, since
	/// the tile would have no extent.
	/// </summary>
	void Draw(ElementDrawFragmentContextDirect2D1 context, Vector2 origin, Vector2? extraOffset, Geometry clipGeometry)
	{
		var bounds = default(Rect2D);
		var clipRect = default(Nullable<Rect2D>);

		if (this.cellSize.X <= RealType.TinyValue)
		{
			return;
		}

		if (this.cellSize.Y <= RealType.TinyValue)
		{
			return;
		}

		Int32 cellCount;
		TileGrid.GridCell[] cells;
		TileGrid.BuildDigitPattern(this.patternValue, out cellCount, out cells);
		var tileSize = new Vector2(this.cellSize.X, this.cellSize.Y * cellCount);
		// Moves the column of cells up so it is centred on the first cell; for a cell height of 10
		// and five cells, the offset is -25 + 5 = -20.
		var tileOffset = new Vector2(0.0, -tileSize.Y / 2.0 + this.cellSize.Y / 2.0);
		var anchor = this.basePoint;

		if (extraOffset.HasValue)
		{
			anchor += extraOffset.Value;
		}

		var regulatedAngle = AngleType.Regulate(this.angle);
		var reference = origin;

		if (extraOffset.HasValue)
		{
			reference += extraOffset.Value;
		}

		var delta = anchor - reference;

		// A far anchor is pulled toward the reference by whole tiles, keeping coordinates small.
		// With a tile width of 30, a delta of 25000 becomes 10, and -25000 becomes -10 because C#
		// % keeps the sign. When the angle is nonzero, the rotation calls before and after the
		// reduction are meant to take it along the tile's own axes.
		if (Math.Abs(delta.X) >= 10000.0 || Math.Abs(delta.Y) >= 10000.0)
		{
			if (regulatedAngle != 0.0)
			{
				var matrix = Matrix2D.Rotation(-regulatedAngle);
				reference.TransformPoint(matrix);
				delta.TransformVector(matrix);
			}

			anchor.X = reference.X + delta.X % tileSize.X;
			anchor.Y = reference.Y + delta.Y % tileSize.Y;

			if (regulatedAngle != 0.0)
			{
				var matrix = Matrix2D.Rotation(regulatedAngle);
				anchor.TransformPoint(matrix);
			}
		}

		Material.GetElementBounds2D getElementBounds = (transform) =>
		{
			var rect = transform.HasValue ? clipGeometry.GetBounds(GeometryConverter.ToDirect2D(transform.Value)) : clipGeometry.GetBounds();
			return new Rect2D(rect.Left, rect.Top, rect.Width, rect.Height);
		};

		Vector2 gridOrigin;
		IEnumerable<Vector2> shifts;
		Vector2 xAxis;
		Vector2 yAxis;
		TileGrid.ComputeVisibleTiles(tileOffset, tileSize, anchor, this.cellSize, regulatedAngle, getElementBounds, default(Nullable<Matrix2D>), out gridOrigin, out shifts, out xAxis, out yAxis);

		// Bounds of one tile as a parallelogram spanned by the two scaled axes from the origin.
		var lastXAxis = xAxis * tileSize.X;
		var lastYAxis = yAxis * tileSize.Y;
		bounds = new Rect2D(Vector2.Zero, lastXAxis + lastYAxis);
		bounds.Unite(lastXAxis);
		bounds.Unite(lastYAxis);
		clipRect = context.GetViewportClipRect(context.MaxPenThickness);

		if (clipRect.HasValue)
		{
			var inflatedClipRect = clipRect.Value;
			// The viewport rect is grown by half a tile on each side, so tiles that only partly
			// overlap it are kept.
			inflatedClipRect.Inflate(bounds.Size / 2.0);

			if (extraOffset.HasValue)
			{
				inflatedClipRect.Origin = inflatedClipRect.Origin + extraOffset.Value;
			}

			clipRect = inflatedClipRect;
			// Lazily keeps only the shifts whose tile bounds meet the grown viewport rect; it is
			// evaluated when the array is built below.
			shifts = shifts.Select((i_shift) => new Rect2D(i_shift + bounds.Origin, bounds.Size)).Where((i_rect) => i_rect.IntersectsWith(clipRect.Value)).Select((i_rect) => i_rect.Origin - bounds.Origin);
		}

		// Taking 101 is enough to tell whether the count exceeds 100 without enumerating every
		// shift.
		var shiftArray = shifts.Take(101).ToArray();

		if (shiftArray.Length == 0)
		{
			return;
		}

		if (shiftArray.Length <= 100)
		{
			this.DrawNaive(context, tileSize, cells, cellCount, xAxis, yAxis, gridOrigin, shiftArray, clipGeometry);
		}
		else
		{
			this.DrawBuffered(context, tileSize, cells, cellCount, xAxis, yAxis, gridOrigin, shiftArray, clipGeometry);
		}
	}

	public override ElementBrushDirect2D1 CreateBrush(ElementDrawFragmentContextDirect2D1 context, Vector2 origin, Vector2? extraOffset)
	{
		// The brush captures the context, origin and offset, and draws only when it is handed a
		// clip geometry.
		return new ElementBrushDirect2D1(this, (clipGeometry) => this.Draw(context, origin, extraOffset, clipGeometry));
	}
	#endregion

}
