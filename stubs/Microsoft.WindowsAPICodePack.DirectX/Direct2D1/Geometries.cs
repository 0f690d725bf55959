// A stand-in for the Windows API Code Pack DirectX library (Direct2D geometries): each keeps its
// figures or shape, and its bounds are worked out from what it keeps.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct2D1
{
	using System;
	using System.Collections.Generic;

	public abstract class Geometry : DirectObject
	{
		/// <summary>Hands the geometry's outline points, transformed, to add.</summary>
		internal abstract void CollectPoints(Matrix3x2F transform, Action<Point2F> add);

		/// <summary>Writes the geometry's figures into sink.</summary>
		internal abstract void WriteTo(GeometrySink sink);

		public RectF GetBounds() { return this.GetBounds(Matrix3x2F.Identity); }

		/// <summary>The bounds of the kept points (curves count by their end and control points).</summary>
		public RectF GetBounds(Matrix3x2F worldTransform)
		{
			var bounds = new RectF(float.PositiveInfinity, float.PositiveInfinity, float.NegativeInfinity, float.NegativeInfinity);
			this.CollectPoints(worldTransform, p =>
			{
				bounds.Left = Math.Min(bounds.Left, p.X); bounds.Top = Math.Min(bounds.Top, p.Y);
				bounds.Right = Math.Max(bounds.Right, p.X); bounds.Bottom = Math.Max(bounds.Bottom, p.Y);
			});
			return bounds;
		}

		/// <summary>
		/// The stand-in does no area arithmetic: the sink gets this geometry's own figures, which
		/// bound the result of an intersection or exclusion.
		/// </summary>
		public void CombineWithGeometry(Geometry inputGeometry, CombineMode combineMode, GeometrySink geometrySink, float flatteningTolerance)
		{
			this.WriteTo(geometrySink);
		}
	}

	public sealed class RectangleGeometry : Geometry
	{
		internal RectangleGeometry(RectF rectangle) { this.Rectangle = rectangle; }

		internal RectF Rectangle { get; private set; }

		internal override void CollectPoints(Matrix3x2F transform, Action<Point2F> add)
		{
			var r = this.Rectangle;
			add(transform.TransformPoint(new Point2F(r.Left, r.Top)));
			add(transform.TransformPoint(new Point2F(r.Right, r.Top)));
			add(transform.TransformPoint(new Point2F(r.Right, r.Bottom)));
			add(transform.TransformPoint(new Point2F(r.Left, r.Bottom)));
		}

		internal override void WriteTo(GeometrySink sink)
		{
			var r = this.Rectangle;
			sink.BeginFigure(new Point2F(r.Left, r.Top), FigureBegin.Filled);
			sink.AddLines(new[] { new Point2F(r.Right, r.Top), new Point2F(r.Right, r.Bottom), new Point2F(r.Left, r.Bottom) });
			sink.EndFigure(FigureEnd.Closed);
		}
	}

	public sealed class EllipseGeometry : Geometry
	{
		internal EllipseGeometry(Ellipse ellipse) { this.Ellipse = ellipse; }

		internal Ellipse Ellipse { get; private set; }

		internal override void CollectPoints(Matrix3x2F transform, Action<Point2F> add)
		{
			var e = this.Ellipse;
			for (int i = 0; i < 64; i++)
			{
				double t = i * Math.PI / 32;
				add(transform.TransformPoint(new Point2F(e.Point.X + e.RadiusX * (float)Math.Cos(t), e.Point.Y + e.RadiusY * (float)Math.Sin(t))));
			}
		}

		internal override void WriteTo(GeometrySink sink)
		{
			var e = this.Ellipse;
			var size = new SizeF(e.RadiusX, e.RadiusY);
			sink.BeginFigure(new Point2F(e.Point.X + e.RadiusX, e.Point.Y), FigureBegin.Filled);
			sink.AddArc(new ArcSegment(new Point2F(e.Point.X - e.RadiusX, e.Point.Y), size, 0f, SweepDirection.Clockwise, ArcSize.Small));
			sink.AddArc(new ArcSegment(new Point2F(e.Point.X + e.RadiusX, e.Point.Y), size, 0f, SweepDirection.Clockwise, ArcSize.Small));
			sink.EndFigure(FigureEnd.Closed);
		}
	}

	public sealed class TransformedGeometry : Geometry
	{
		internal TransformedGeometry(Geometry source, Matrix3x2F transform) { this.SourceGeometry = source; this.Transform = transform; }

		internal Geometry SourceGeometry { get; private set; }

		internal Matrix3x2F Transform { get; private set; }

		internal override void CollectPoints(Matrix3x2F transform, Action<Point2F> add)
		{
			var t = this.Transform;
			this.SourceGeometry.CollectPoints(Matrix3x2F.Identity, p => add(transform.TransformPoint(t.TransformPoint(p))));
		}

		internal override void WriteTo(GeometrySink sink)
		{
			var path = new PathGeometry();
			using (var inner = path.Open()) this.SourceGeometry.WriteTo(inner);
			path.WriteTransformed(sink, this.Transform);
		}
	}

	public sealed class GeometryGroup : Geometry
	{
		internal GeometryGroup(Geometry[] geometries) { this.Geometries = geometries; }

		internal Geometry[] Geometries { get; private set; }

		internal override void CollectPoints(Matrix3x2F transform, Action<Point2F> add)
		{
			foreach (var g in this.Geometries) g.CollectPoints(transform, add);
		}

		internal override void WriteTo(GeometrySink sink)
		{
			foreach (var g in this.Geometries) g.WriteTo(sink);
		}
	}

	/// <summary>A geometry of figures written through the sink that Open hands out.</summary>
	public sealed class PathGeometry : Geometry
	{
		/// <summary>A figure: its start, how it begins and ends, and its segments (Point2F for a line, ArcSegment, BezierSegment).</summary>
		internal sealed class Figure
		{
			public Point2F Start;
			public FigureBegin Begin;
			public FigureEnd End;
			public readonly List<object> Segments = new List<object>();
		}

		internal readonly List<Figure> Figures = new List<Figure>();

		internal PathGeometry() { }

		public GeometrySink Open()
		{
			if (this.Figures.Count != 0) throw new InvalidOperationException("A path geometry is written once.");
			return new GeometrySink(this);
		}

		internal override void CollectPoints(Matrix3x2F transform, Action<Point2F> add)
		{
			foreach (var figure in this.Figures)
			{
				add(transform.TransformPoint(figure.Start));
				foreach (var segment in figure.Segments)
				{
					if (segment is Point2F) add(transform.TransformPoint((Point2F)segment));
					else if (segment is ArcSegment) add(transform.TransformPoint(((ArcSegment)segment).Point));
					else
					{
						var b = (BezierSegment)segment;
						add(transform.TransformPoint(b.Point1)); add(transform.TransformPoint(b.Point2)); add(transform.TransformPoint(b.Point3));
					}
				}
			}
		}

		internal override void WriteTo(GeometrySink sink) { this.WriteTransformed(sink, Matrix3x2F.Identity); }

		internal void WriteTransformed(GeometrySink sink, Matrix3x2F t)
		{
			foreach (var figure in this.Figures)
			{
				sink.BeginFigure(t.TransformPoint(figure.Start), figure.Begin);
				foreach (var segment in figure.Segments)
				{
					if (segment is Point2F) sink.AddLine(t.TransformPoint((Point2F)segment));
					else if (segment is ArcSegment)
					{
						var a = (ArcSegment)segment;
						a.Point = t.TransformPoint(a.Point);
						sink.AddArc(a);
					}
					else
					{
						var b = (BezierSegment)segment;
						sink.AddBezier(new BezierSegment(t.TransformPoint(b.Point1), t.TransformPoint(b.Point2), t.TransformPoint(b.Point3)));
					}
				}
				sink.EndFigure(figure.End);
			}
		}
	}

	/// <summary>Writes figures into a path geometry; figures are begun and ended in turn, and Close ends the writing.</summary>
	public sealed class GeometrySink : DirectObject
	{
		readonly PathGeometry target;
		PathGeometry.Figure open;
		bool closed;

		internal GeometrySink(PathGeometry target) { this.target = target; }

		public void BeginFigure(Point2F startPoint, FigureBegin figureBegin)
		{
			if (this.closed || this.open != null) throw new InvalidOperationException("A figure is already open, or the sink is closed.");
			this.open = new PathGeometry.Figure { Start = startPoint, Begin = figureBegin };
		}

		void Add(object segment)
		{
			if (this.open == null) throw new InvalidOperationException("No figure is open.");
			this.open.Segments.Add(segment);
		}

		public void AddLine(Point2F point) { this.Add(point); }

		public void AddLines(IEnumerable<Point2F> points) { foreach (var p in points) this.Add(p); }

		public void AddArc(ArcSegment arc) { this.Add(arc); }

		public void AddBezier(BezierSegment bezier) { this.Add(bezier); }

		public void AddBeziers(IEnumerable<BezierSegment> beziers) { foreach (var b in beziers) this.Add(b); }

		public void EndFigure(FigureEnd figureEnd)
		{
			if (this.open == null) throw new InvalidOperationException("No figure is open.");
			this.open.End = figureEnd;
			this.target.Figures.Add(this.open);
			this.open = null;
		}

		public void Close()
		{
			if (this.open != null) throw new InvalidOperationException("A figure is still open.");
			this.closed = true;
		}
	}
}
