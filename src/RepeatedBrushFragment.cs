/*
 * Fills a GDI+ path with a repeated pattern built from nested draw fragments and laid out on a
 * brick grid from TileGrid. CreateBrush hands DrawContent to an ElementBrushGdi2D as its draw
 * callback. DrawContent finds the tiles that are visible, optionally culls them against the
 * viewport, and counts them. If the count is within a limit, DrawSimple draws each tile one by
 * one. Otherwise DrawAdvanced renders one tile into a bitmap and fills the path with a tiling
 * texture brush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static CyteNo.TrendX.VisualModel.Material;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

using GdiDrawing = System.Drawing.Drawing2D;
using GdiMatrix = System.Drawing.Drawing2D.Matrix;
using GdiBrush = System.Drawing.TextureBrush;
using GdiGraphics = System.Drawing.Graphics;
using GdiSize = System.Drawing.Size;
using GdiBitmap = System.Drawing.Bitmap;
using GdiWrapMode = System.Drawing.Drawing2D.WrapMode;
using GdiRegion = System.Drawing.Region;
using GdiRectFigure = System.Drawing.Drawing2D.GraphicsPath;
using GdiRectangleF = System.Drawing.RectangleF;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

internal sealed class RepeatedBrushFragment : ElementBrushFragmentGdi2D
{
	private readonly Vector2 _offset;
	private readonly ElementDrawFragmentGdi2D[] drawFragments;
	private readonly Vector2 _startOffset;
	private readonly Vector2 _size;
	private readonly double _angle;
	private readonly double _thickness;

	internal RepeatedBrushFragment(
		uint texKey,
		Vector2 offset,
		ElementDrawFragmentGdi2D[] drawFragments,
		Vector2 startOffset,
		Vector2 size,
		double angle,
		double thickness)
		: base(texKey)
	{
		_offset = offset;
		this.drawFragments = drawFragments;
		_startOffset = startOffset;
		_size = size;
		_angle = angle;
		_thickness = thickness;
	}

	#region ElementBrushFragmentGdi2D メンバ

	public sealed override bool KeepResources()
	{
		bool result = true;
		foreach (ElementDrawFragmentGdi2D drawFragment in this.drawFragments)
		{
			// The non-short-circuit &= calls KeepResources on every fragment even after one
			// returns false. The result is true only if all of them succeed, and true for an empty
			// array.
			result &= drawFragment.KeepResources();
		}
		return result;
	}

	public sealed override void UnkeepResources()
	{
		foreach (ElementDrawFragmentGdi2D drawFragment in this.drawFragments)
		{
			drawFragment.UnkeepResources();
		}
	}

	public sealed override ElementBrushGdi2D CreateBrush(
		ElementDrawFragmentContextGdi2D context,
		Vector2 sectionSize,
		Vector2? offsetModifier)
	{
		// The context argument is not used here; the brush later calls DrawContent with its own
		// context.
		return new ElementBrushGdi2D(this, DrawContent, sectionSize, offsetModifier);
	}

	#endregion

	#region 描画

	private void DrawSimple(
		ElementDrawFragmentContextGdi2D context,
		Vector2 tileSize,
		TileGrid.GridCell[] bricks,
		int mitsudo,
		Vector2 horizontal,
		Vector2 vertical,
		Vector2 origin,
		Vector2[] paths,
		GdiRectFigure rectFigure)
	{
		GdiGraphics graphics = context.Graphics;
		// The saved state is restored in the finally block, so the clip set below does not leak to
		// the caller's later drawing.
		GdiDrawing.GraphicsState graphicsState = graphics.Save();
		try
		{
			((ElementDrawFragmentContext2D)context).PushDrawsDumbly(true);
			using (GdiRegion regionBorder = new GdiRegion(rectFigure))
			{
				graphics.IntersectClip(regionBorder);
			}
			// Built from the unit axes before they are scaled, so it only orients each fragment;
			// the translation is pushed separately for each tile.
			var m = Matrix2D.FromOriginAxes(Vector2.Zero, horizontal, vertical);
			horizontal *= _size.X;
			vertical *= _size.Y;
			foreach (ElementDrawFragmentGdi2D drawFragment in this.drawFragments)
			{
				// Only the first mitsudo cells of bricks are drawn, so bricks must hold at least
				// mitsudo entries.
				for (var index = 0; index < mitsudo; ++index)
				{
					var brick = bricks[index];
					// For example, with _size (4, 2) and a brick at column 5, row 10, the offset
					// is (2, 2) along the axes.
					var offset = (horizontal * (double)brick.Column + vertical * (double)brick.Row) / 10;
					foreach (var path in paths)
					{
						// Pushed in this order, the per-tile translation wraps the axis matrix;
						// the two pops below undo both pushes even when Draw throws.
						context.PushTransform(offset + path);
						context.PushTransform(m);
						try
						{
							drawFragment.Draw(context);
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
			graphics.Restore(graphicsState);
			((ElementDrawFragmentContext2D)context).PopDrawsDumbly();
		}
	}

	private void DrawAdvanced(
		ElementDrawFragmentContextGdi2D context,
		Vector2 tileSize,
		TileGrid.GridCell[] bricks,
		int mitsudo,
		Vector2 horizontal,
		Vector2 vertical,
		Vector2 origin,
		Vector2[] paths,
		GdiRectFigure rectFigure)
	{
		GdiBitmap bitmap = null;
		GdiGraphics graphics = null;
		GdiBrush textureBrush = null;
		try
		{
			RenderQualityGdi2D renderQuality = context.Quality;
			var sectionToDeviceScaling = ((ElementDrawFragmentContext2D)context).SectionToDeviceScaling;
			var devicePixels = tileSize * sectionToDeviceScaling;
			var textureSize = new GdiSize(
				(int)System.Math.Ceiling(devicePixels.X),
				(int)System.Math.Ceiling(devicePixels.Y));
			// Caps the longer side at 1024 pixels and keeps the aspect ratio. For example,
			// 2048×512 halves the scaling and becomes 1024×256.
			int map = System.Math.Max(textureSize.Width, textureSize.Height);
			if (map > 1024)
			{
				sectionToDeviceScaling = sectionToDeviceScaling * 1024.0 / map;
				textureSize.Width = textureSize.Width * 1024 / map;
				textureSize.Height = textureSize.Height * 1024 / map;
			}
			// Very small tiles would otherwise round down to a zero-sized bitmap.
			if (textureSize.Width < 1)
			{
				textureSize.Width = 1;
			}
			if (textureSize.Height < 1)
			{
				textureSize.Height = 1;
			}
			bitmap = new GdiBitmap(textureSize.Width, textureSize.Height);
			graphics = GdiGraphics.FromImage(bitmap);
			renderQuality.ApplyTo(graphics);

			// テクスチャ作成
			var renderContext = context.RenderContext;
			using (
				var dumb = new DumbElementDrawFragmentContextGdi2D(
					context.Quality,
					graphics,
					((ElementDrawFragmentContext2D)context).RootScale,
					textureSize.Width,
					textureSize.Height,
					sectionToDeviceScaling,
					((ElementDrawFragmentContext2D)context).MaxPenThickness,
					((ElementDrawFragmentContext2D)context).CapsPenDashStyle))
			{
				dumb.BeginRender(renderContext);
				try
				{
					foreach (var drawFragment in this.drawFragments)
					{
						foreach (var brick in bricks)
						{
							// Subtracting _offset here cancels the Translation(_offset) in the
							// brush matrix below, so the rendered content lands back at its
							// unshifted position.
							var offset = new Vector2(_size.X * brick.Column, _size.Y * brick.Row) / 10 - _offset;
							dumb.PushTransform(offset);
							try
							{
								drawFragment.DrawSafely(dumb);
							}
							finally
							{
								dumb.PopTransform();
							}
						}
					}
				}
				finally
				{
					dumb.EndRender();
				}
			}
			textureBrush = new GdiBrush(bitmap, GdiWrapMode.Tile);
			// Maps texture pixels back to tile units, then places the tile at origin along the
			// grid axes.
			var m = Matrix2D.Scaling(tileSize.X / textureSize.Width, tileSize.Y / textureSize.Height) *
				Matrix2D.Translation(_offset) * Matrix2D.FromOriginAxes(origin, horizontal, vertical);
			textureBrush.Transform = GeometryConverter.ToGdi(m);
			GdiGraphics targetGraphics = context.Graphics;
			targetGraphics.FillPath(textureBrush, rectFigure);
		}
		finally
		{
			// Disposed in reverse order of creation; each null check covers a failure that happens
			// before that object exists.
			if (textureBrush != null)
			{
				textureBrush.Dispose();
			}
			if (graphics != null)
			{
				graphics.Dispose();
			}
			if (bitmap != null)
			{
				bitmap.Dispose();
			}
		}
	}

	private void DrawContent(
		ElementDrawFragmentContextGdi2D context,
		Vector2 origin,
		Vector2? offsetModifier,
		GdiRectFigure rectFigure)
	{
		// Path is set before the early return, but only the code after that return reads it.
		var bounds = new PathBounds();
		bounds.Path = rectFigure;
		if (_size.X <= RealType.TinyValue || _size.Y <= RealType.TinyValue)
		{
			return;
		}
		int mitsudo;
		TileGrid.GridCell[] bricks;
		TileGrid.BuildDigitPattern(_thickness, out mitsudo, out bricks);
		var tileSize = new Vector2(_size.X, _size.Y * mitsudo);
		// Centres the tile stack on one brick row. For example, _size.Y 2 and mitsudo 5 give a
		// tile height of 10 and an offset of -4.
		var tileOffset = new Vector2(0, -tileSize.Y / 2 + _size.Y / 2);
		var start = _startOffset;
		if (offsetModifier != null)
		{
			start += offsetModifier.Value;
		}
		double angle = AngleType.Regulate(_angle);
		var basePoint = origin;
		if (offsetModifier != null)
		{
			basePoint += offsetModifier.Value;
		}
		var diff = start - basePoint;
		// A start far from the base point is pulled to within one tile of it, in the frame rotated
		// by the pattern angle. For example, diff.X 25003 with a tile width of 10 gives
		// basePoint.X + 3. C# % keeps the dividend's sign.
		if (System.Math.Abs(diff.X) >= 10000 || System.Math.Abs(diff.Y) >= 10000)
		{
			if (angle != 0)
			{
				var rotation = Matrix2D.Rotation(-angle);
				basePoint.TransformPoint(rotation);
				diff.TransformVector(rotation);
			}
			start.X = basePoint.X + diff.X % tileSize.X;
			start.Y = basePoint.Y + diff.Y % tileSize.Y;
			if (angle != 0)
			{
				var rotationBack = Matrix2D.Rotation(angle);
				start.TransformPoint(rotationBack);
			}
		}
		Vector2 tileOrigin;
		IEnumerable<Vector2> positions;
		Vector2 horizontal;
		Vector2 vertical;
		TileGrid.ComputeVisibleTiles(
			tileOffset,
			tileSize,
			start,
			_size,
			angle,
			new GetElementBounds2D(bounds.GetBounds),
			default(Matrix2D?),
			out tileOrigin,
			out positions,
			out horizontal,
			out vertical);
		var horizontalExtent = horizontal * tileSize.X;
		var verticalExtent = vertical * tileSize.Y;
		// Bounding box of the parallelogram spanned by one tile's two edge vectors, including any
		// negative components.
		bounds.Bounds = new Rect2D(Vector2.Zero, horizontalExtent + verticalExtent);
		bounds.Bounds.Unite(horizontalExtent);
		bounds.Bounds.Unite(verticalExtent);
		bounds.ClipRect = ((ElementDrawFragmentContext2D)context).GetViewportClipRect(
			((ElementDrawFragmentContext2D)context).MaxPenThickness);
		if (bounds.ClipRect != null)
		{
			Rect2D clipRect = bounds.ClipRect.Value;
			// Inflating by half a tile keeps tiles that only partly overlap the viewport.
			clipRect.Inflate(bounds.Bounds.Size / 2);
			if (offsetModifier != null)
			{
				clipRect.Origin = clipRect.Origin + offsetModifier.Value;
			}
			bounds.ClipRect = clipRect;
		}
		if (bounds.ClipRect != null)
		{
			// Evaluated lazily. Each position is offset into a box, tested against the clip, then
			// mapped back to the same position.
			positions = positions
				.Select(position => bounds.OffsetBounds(position))
				.Where(rect => bounds.IntersectsClip(rect))
				.Select(rect => bounds.GetOriginDelta(rect));
		}
		int limit = context.IsStill ? 10000 : 100;
		// Taking one more than the limit shows whether the limit is exceeded without enumerating
		// every tile.
		Vector2[] paths = positions.Take(limit + 1).ToArray();
		if (paths.Length == 0)
		{
			return;
		}
		// Small counts draw fragments directly. Larger counts switch to a single cached texture,
		// which costs the same however many tiles there are.
		if (paths.Length <= limit)
		{
			DrawSimple(context, tileSize, bricks, mitsudo, horizontal, vertical, tileOrigin, paths, bounds.Path);
		}
		else
		{
			DrawAdvanced(context, tileSize, bricks, mitsudo, horizontal, vertical, tileOrigin, paths, bounds.Path);
		}
	}
	#endregion

	#region PathBounds
	private sealed class PathBounds
	{
		public Rect2D Bounds;
		public Rect2D? ClipRect;
		public GdiRectFigure Path;

		/// <summary>
		/// Used as the GetElementBounds2D callback. When a matrix is given, it is converted to GDI+
		/// and the path's bounds are measured after that transform.
		/// </summary>
		public Rect2D GetBounds(Matrix2D? m)
		{
			GdiMatrix gdiMatrix;
			GdiRectangleF figureBounds;
			if (m != null)
			{
				gdiMatrix = GeometryConverter.ToGdi(m.Value);
				figureBounds = Path.GetBounds(gdiMatrix);
			}
			else
			{
				figureBounds = Path.GetBounds();
			}
			return new Rect2D(
				(double)figureBounds.Left,
				(double)figureBounds.Top,
				(double)figureBounds.Width,
				(double)figureBounds.Height);
		}

		public Rect2D OffsetBounds(Vector2 position)
		{
			return new Rect2D(position + this.Bounds.Origin, this.Bounds.Size);
		}

		public bool IntersectsClip(Rect2D rect2D)
		{
			// Callers must check that ClipRect is set first; Value throws when it is null.
			return rect2D.IntersectsWith(this.ClipRect.Value);
		}

		public Vector2 GetOriginDelta(Rect2D clippedBounds)
		{
			return clippedBounds.Origin - this.Bounds.Origin;
		}
	}
	#endregion
}
