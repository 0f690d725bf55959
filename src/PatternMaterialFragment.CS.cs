/*
 * Builds a frozen, tiled WPF DrawingBrush that repeats a vector pattern stroked with up to two
 * pens, for drawing and for previews. The fragment keeps pen widths, dashes, colors, five source
 * parameters, origin, scale and angle. Each brush request asks the material type for a brush
 * source, shifts the tiling origin, and lets the draw context adjust the pens. It then strokes the
 * source's geometries at the given scale and tiles them, rotated by the angle. Geometry conversion
 * is cached per fragment behind a spin lock, except for closed sources, which are converted on
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media;

using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;

internal sealed class DrawingPattern2DBrushFragment : ElementBrushFragmentWpf2D
{
	private readonly DrawingPattern2DMaterialType m_MaterialType;
	private readonly double m_FirstThickness;
	private readonly double m_SecondThickness;
	private readonly double[] m_FirstDashes;
	private readonly double[] m_SecondDashes;
	private readonly uint m_FirstColor;
	private readonly uint m_SecondColor;
	private readonly double m_SourceParameter1;
	private readonly double m_SourceParameter2;
	private readonly double m_SourceParameter3;
	private readonly double m_SourceParameter4;
	private readonly double m_SourceParameter5;
	private readonly Vector2 m_Origin;
	private readonly Vector2 m_Scale;
	private readonly double m_Angle;
	private readonly GeometryCache m_GeometryCache = new GeometryCache();

	internal DrawingPattern2DBrushFragment(uint identifier, DrawingPattern2DMaterialType materialType, double firstThickness, double[] firstDashes, Color firstColor, double secondThickness, double[] secondDashes, Color secondColor, double sourceParameter1, double sourceParameter2, double sourceParameter3, double sourceParameter4, double sourceParameter5, Vector2 origin, Vector2 scale, double angle)
		: base(identifier)
	{
		m_MaterialType = materialType;
		m_FirstThickness = firstThickness;
		m_SecondThickness = secondThickness;
		// Non-empty dash arrays are cloned, so later changes to the caller's array do not reach
		// this fragment; null or empty arrays are kept as given.
		m_FirstDashes = ((null != firstDashes) && (0 != firstDashes.Length)) ? (double[])firstDashes.Clone() : firstDashes;
		m_SecondDashes = ((null != secondDashes) && (0 != secondDashes.Length)) ? (double[])secondDashes.Clone() : secondDashes;
		// Colors are held as ARGB integers and turned back into colors on each brush creation.
		m_FirstColor = ColorType.ToArgb(firstColor);
		m_SecondColor = ColorType.ToArgb(secondColor);
		m_SourceParameter1 = sourceParameter1;
		m_SourceParameter2 = sourceParameter2;
		m_SourceParameter3 = sourceParameter3;
		m_SourceParameter4 = sourceParameter4;
		m_SourceParameter5 = sourceParameter5;
		m_Origin = origin;
		m_Scale = scale;
		m_Angle = angle;
	}

	public override ElementBrushWpf2D CreateBrush(ElementDrawFragmentContextWpf2D context, Vector2 position, Vector2? offset)
	{
		Brush brush = this.CreateWindowsBrush(context, position, offset);
		// A null brush comes back when the material yields no source, the scale is too small, or
		// neither pen has geometry to draw.
		if ((null == brush)) { return null; }

		return new ElementBrushWpf2D(this, brush);
	}

	public override ElementPreviewBrush CreatePreviewBrush(Model model)
	{
		// A preview has no draw context, so the pens are not adjusted, and it is tiled from the
		// zero position without an offset.
		Brush brush = this.CreateWindowsBrush(null, Vector2.Zero, null);
		if ((null == brush)) { return null; }

		return new ElementPreviewBrush(brush);
	}

	private Brush CreateWindowsBrush(ElementDrawFragmentContextWpf2D context, Vector2 position, Vector2? offset)
	{
		DrawingPattern2DMaterialType.BrushSource source = m_MaterialType.CreateBrushSource(m_SourceParameter1, m_SourceParameter2, m_SourceParameter3, m_SourceParameter4, m_SourceParameter5);
		if ((null == source)) { return null; }

		// A scale at or below the tiny value gives no brush; this also keeps the tile size and the
		// modulo divisor below from being zero.
		if ((m_Scale.X <= RealType.TinyValue) || (m_Scale.Y <= RealType.TinyValue)) { return null; }

		Vector2 origin = m_Origin;
		if (offset.HasValue) { origin += offset.Value; }

		double angle = AngleType.Regulate(m_Angle);
		Vector2 basePoint = position;
		// The offset is added to both points, so their distance does not depend on it.
		if (offset.HasValue) { basePoint += offset.Value; }

		Vector2 distance = origin - basePoint;
		// When the origin is 10000 or more from the base point on either axis, it is replaced by
		// an equivalent origin within one tile period of the base point. For example, a distance
		// of 25005 with FirstOffset.X 10 and scale.X 2 gives 25005 % 20 = 5.
		if ((System.Math.Abs(distance.X) >= 10000.0) || (System.Math.Abs(distance.Y) >= 10000.0))
		{
			if ((0.0 != angle))
			{
				// The inverse rotation expresses the points in the pattern's unrotated frame so
				// the modulo runs along the tile axes; the result is rotated back afterwards.
				Matrix2D inverse = Matrix2D.Rotation(-angle);
				basePoint.TransformPoint(inverse);
				distance.TransformVector(inverse);
			}

			origin.X = basePoint.X + distance.X % (source.FirstOffset.X * m_Scale.X);
			origin.Y = basePoint.Y + distance.Y % (source.FirstOffset.Y * m_Scale.Y);

			if ((0.0 != angle))
			{
				Matrix2D rotation = Matrix2D.Rotation(angle);
				origin.TransformPoint(rotation);
			}
		}

		double firstThickness = m_FirstThickness;
		double secondThickness = m_SecondThickness;
		double[] firstDashes = m_FirstDashes;
		double[] secondDashes = m_SecondDashes;
		Color firstColor = ColorType.ArgbToColor(m_FirstColor);
		Color secondColor = ColorType.ArgbToColor(m_SecondColor);

		if ((null != context))
		{
			// Locals are passed by ref, so any width or array the context substitutes does not
			// alter the stored fields.
			context.AdjustPen(ref firstThickness, ref firstDashes);
			context.AdjustPen(ref secondThickness, ref secondDashes);
		}

		return this.CreateWindowsBrush(source, firstThickness, firstDashes, firstColor, secondThickness, secondDashes, secondColor, origin, m_Scale, angle);
	}

	private Brush CreateWindowsBrush(DrawingPattern2DMaterialType.BrushSource source, double firstThickness, double[] firstDashes, Color firstColor, double secondThickness, double[] secondDashes, Color secondColor, Vector2 origin, Vector2 scale, double angle)
	{
		// A closed source gets a fresh cache each call; otherwise the shared cache is built once,
		// and later calls reuse that first geometry.
		GeometryCache cache = source.IsClosed ? new GeometryCache() : m_GeometryCache;
		cache.EnsureBuilt(source);

		Drawing drawing = null;

		// Each pen with geometry adds one stroked drawing; if both geometries are null the drawing
		// stays null.
		CreateBrushes2D(firstThickness, firstDashes, firstColor, source.LineCap, cache.FirstGeometry, scale, ref drawing);
		CreateBrushes2D(secondThickness, secondDashes, secondColor, source.LineCap, cache.SecondGeometry, scale, ref drawing);

		if ((null == drawing)) { return null; }

		// The scaled SecondOffset shifts the tile and the scaled FirstOffset is the tile size;
		// FirstOffset (10,5) at scale (2,2) gives a 20 by 10 tile.
		Vector2 tileOrigin = new Vector2(source.SecondOffset.X * scale.X, source.SecondOffset.Y * scale.Y);
		Vector2 tileSize = new Vector2(source.FirstOffset.X * scale.X, source.FirstOffset.Y * scale.Y);

		bool isRotated = !AngleType.IsTinyDirection(angle);
		if (isRotated) { tileOrigin.Rotate(angle); }

		tileOrigin = origin - tileOrigin;

		Rect viewbox = new Rect((Size)tileSize);
		// The viewport is centered on the tile origin: an origin of (100,50) with a 20 by 10 tile
		// gives a rectangle at (90,45).
		Rect viewport = new Rect((Point)(tileOrigin - tileSize / 2.0), (Size)tileSize);

		Transform transform = null;
		// The rotation turns the whole tiling about the tile origin, converted to degrees for WPF.
		if (isRotated) { transform = new RotateTransform(AngleType.ToDegree(angle), tileOrigin.X, tileOrigin.Y); }

		DrawingBrush brush = new DrawingBrush(drawing);
		brush.TileMode = TileMode.Tile;
		brush.ViewboxUnits = brush.ViewportUnits = BrushMappingMode.Absolute;
		brush.Viewbox = viewbox; brush.Viewport = viewport;
		brush.Stretch = Stretch.None; brush.Transform = transform;
		brush.Freeze();
		return brush;
	}

	/// <summary>
	/// Appends a stroked drawing to the ref argument: the first call stores it directly, the second
	/// wraps both in a DrawingGroup, and later calls add to that group.
	/// </summary>
	static void CreateBrushes2D(double thickness, double[] dashes, Color color, PenLineCap lineCap, Geometry geometry, Vector2 scale, ref Drawing drawing)
	{
		if ((null == geometry)) { return; }

		SolidColorBrush colorBrush = new SolidColorBrush(color);

		Pen pen = new Pen(colorBrush, thickness);
		pen.EndLineCap = pen.StartLineCap = lineCap;

		if ((null != dashes) && (0 != dashes.Length))
		{
			// The dash pattern starts half of the first dash in; dashes {4,2} give an offset of 2.
			pen.DashStyle = new DashStyle(dashes, dashes[0] / 2.0);
			pen.DashCap = PenLineCap.Flat;
		}

		pen.Freeze();
		GeometryGroup group = new GeometryGroup();
		// The scale is set on the geometry, not the pen, so WPF keeps the stroke width unscaled.
		group.Transform = new ScaleTransform(scale.X, scale.Y);
		group.Children.Add(geometry);
		Drawing newDrawing = new GeometryDrawing(null, pen, group);

		if (null == drawing) { drawing = newDrawing; return; }

		var geometryDrawing = drawing as GeometryDrawing;
		if (null == geometryDrawing)
		{
			DrawingGroup existingGroup = drawing as DrawingGroup;
			existingGroup.Children.Add(newDrawing);
			return;
		}

		DrawingGroup drawingGroup = new DrawingGroup();
		drawingGroup.Children.Add(drawing);
		drawingGroup.Children.Add(newDrawing);
		drawing = drawingGroup;
	}

	private sealed class GeometryCache
	{
		public Geometry FirstGeometry;
		public Geometry SecondGeometry;

		private volatile bool m_IsGenerated;

		/// <summary>
		/// Only Line2D, EllipticalArc2D and Ellipse2D segments are converted; any other object is
		/// skipped, and null segments give null geometry.
		/// </summary>
		private static Geometry ConvertToWindowsGeometry(IEnumerable<object> segments)
		{
			if ((null == segments)) { return null; }

			GeometryGroup group = new GeometryGroup();

			foreach (object segment in segments)
			{
				#region switch

				Line2D line;
				Geometry lineGeometry; if ((segment is Line2D)) { line = (Line2D)segment; lineGeometry = line.GetWindowsGeometry(); group.Children.Add(lineGeometry); continue; }

				EllipticalArc2D arc;
				Geometry arcGeometry; if ((segment is EllipticalArc2D)) { arc = (EllipticalArc2D)segment; arcGeometry = arc.GetWindowsGeometry(); group.Children.Add(arcGeometry); continue; }

				Ellipse2D ellipse;
				Geometry ellipseGeometry; if ((segment is Ellipse2D)) { ellipse = (Ellipse2D)segment; ellipseGeometry = ellipse.GetWindowsGeometry(); group.Children.Add(ellipseGeometry); continue; }

				#endregion
			}

			group.Freeze();
			return group;
		}
		private void CreateTextureSyncImpl(DrawingPattern2DMaterialType.BrushSource source)
		{
			var firstSegments = source.GetFirstSegments(true); var secondSegments = source.GetSecondSegments(true);

			this.FirstGeometry = ConvertToWindowsGeometry(firstSegments);
			this.SecondGeometry = ConvertToWindowsGeometry(secondSegments);
		}

		/// <summary>
		/// このインスタンスが保持する２次元ベクター図形の形状情報を保持するインスタンスを、２次元ベクター図形の形状を表すインスタンスから初期化されます。
		/// </summary>
		/// <param name="source">２次元ベクター図形の形状情報を表現するインスタンス。</param>
		internal void EnsureBuilt(DrawingPattern2DMaterialType.BrushSource source)
		{
			#region Parameter

			// The volatile flag allows a lock-free fast path; the second check inside the lock
			// stops two threads from building, and the flag is set only after both geometries are
			// assigned.
			if (m_IsGenerated) return;

			#endregion

			LockUtility.Lock(ref m_Lock, () =>
			{
				if (m_IsGenerated) return;

				CreateTextureSyncImpl(source);
				m_IsGenerated = true;
			});
		}

		/// <summary>
		/// SpinLock is a struct passed by ref, so this field must stay non-readonly for its state
		/// to persist; false turns off owner tracking.
		/// </summary>
		private SpinLock m_Lock = new SpinLock(false);
	}
}
