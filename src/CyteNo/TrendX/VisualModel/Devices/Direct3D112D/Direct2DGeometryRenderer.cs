/*
 * Draws the framework's 2D shapes on a Direct2D render target. Lines and rectangles go straight to
 * render target calls inside callbacks given to the pen or brush objects. Arcs, ellipses, Beziers
 * and poly curves are first flattened into vertex lists with GetVertices, then written as figures
 * into a PathGeometry through a geometry sink, and the finished path is passed to the pen, brush
 * or combined object. Entry points call EnsureDxInitialized before reading the factory or render
 * target from FragmentContext. Each call creates its own geometries and disposes them when it
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using MicrosoftWinAPI = Microsoft.WindowsAPICodePack.DirectX;
using MicrosoftWinAPI_Direct2D1 = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using MicrosoftWinAPI_DirectWrite = Microsoft.WindowsAPICodePack.DirectX.DirectWrite;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    internal sealed partial class Direct2DGeometryRenderer : GeometryDrawerBase2, IGeometryDrawer, IGeometryDrawer3, CircleEdgeDrawer, EllipseEdgeDrawer, BezierDrawer, IGeometryDrawer2, IBezierGeometryDrawer, GlyphRunGeometryDrawer, IPolyCurveDrawer, GeometryDrawerBase
    {
        public Direct2DGeometryRenderer(GeometryDrawers drawContext) : base(drawContext)
        {
        }

        /// <summary>
        /// Both end points are converted before the callback, so the anonymous method captures
        /// ready Direct2D points. The pen hands the callback a brush, width and stroke style, and
        /// the callback draws one line with them.
        /// </summary>
        void IGeometryDrawer.Draw(ElementPenDirect3D112D pen, Line2D line)
        {
            this.EnsureDxInitialized();
            Vector2 vector = line.Start;
            Vector2 vector2 = line.End;
            MicrosoftWinAPI_Direct2D1.Point2F start = GeometryConverter.ToDirect2D(vector);
            MicrosoftWinAPI_Direct2D1.Point2F end = GeometryConverter.ToDirect2D(vector2);
            MicrosoftWinAPI_Direct2D1.RenderTarget rt = this.FragmentContext.D2dRenderTarget;
            pen.DrawWithStroke(this.FragmentContext, delegate(MicrosoftWinAPI_Direct2D1.SolidColorBrush brush, float width, MicrosoftWinAPI_Direct2D1.StrokeStyle style)
            {
                rt.DrawLine(start, end, brush, width, style);
            });
        }

        /// <summary>
        /// Every segment is drawn inside one pen callback, so all segments share one brush, width
        /// and style; an empty array draws nothing. A loop value of true is not handled and throws
        /// NotSupportedException.
        /// </summary>
        void IGeometryDrawer.Draw(ElementPenDirect3D112D pen, Line2D[] lines, bool loop)
        {
            // The anonymous method below captures this local copy.
            Line2D[] lines_Ex = lines;
            if (loop)
            {
                throw new NotSupportedException();
            }
            else
            {
                this.EnsureDxInitialized();
                MicrosoftWinAPI_Direct2D1.RenderTarget rt = this.FragmentContext.D2dRenderTarget;
                pen.DrawWithStroke(this.FragmentContext, delegate(MicrosoftWinAPI_Direct2D1.SolidColorBrush brush, float width, MicrosoftWinAPI_Direct2D1.StrokeStyle style)
                {
                    Line2D[] lineArray = lines_Ex;
                    for (int i = 0; i < lineArray.Length; i++)
                    {
                        Line2D line = lineArray[i];
                        MicrosoftWinAPI_Direct2D1.Point2F start = GeometryConverter.ToDirect2D(line.Start);
                        MicrosoftWinAPI_Direct2D1.Point2F end = GeometryConverter.ToDirect2D(line.End);
                        rt.DrawLine(start, end, brush, width, style);
                    }
                });
            }
        }

        /// <summary>
        /// Axis-aligned outline: the rectangle converts straight to a RectF, and DrawRectangle
        /// strokes it with whatever the pen passes to the callback. No geometry object is created.
        /// </summary>
        private void HandleRect2d(ElementPenDirect3D112D pen, Rect2D rect)
        {
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.RectF rectf = GeometryConverter.ToDirect2D(rect);
            MicrosoftWinAPI_Direct2D1.RenderTarget rt = this.FragmentContext.D2dRenderTarget;
            pen.DrawWithStroke(this.FragmentContext, delegate(MicrosoftWinAPI_Direct2D1.SolidColorBrush brush, float width, MicrosoftWinAPI_Direct2D1.StrokeStyle style)
            {
                rt.DrawRectangle(rectf, brush, width, style);
            });
        }

        /// <summary>
        /// Rotated outline: a rectangle geometry is wrapped in a transformed geometry that rotates
        /// it about rect.Origin, and the pen draws that geometry. The using blocks dispose both
        /// geometries after drawing.
        /// </summary>
        private void HandleRect2d(ElementPenDirect3D112D pen, Rect2D rect, double angle)
        {
            MicrosoftWinAPI_Direct2D1.RectF rect_local = GeometryConverter.ToDirect2D(rect);
            MicrosoftWinAPI_Direct2D1.Point2F origin = GeometryConverter.ToDirect2D(rect.Origin);
            // Matrix3x2F.Rotation takes its angle in degrees, so the angle goes through
            // AngleType.ToDegree before the matrix is built.
            float num = (float)AngleType.ToDegree(angle);
            MicrosoftWinAPI_Direct2D1.Matrix3x2F trans = MicrosoftWinAPI_Direct2D1.Matrix3x2F.Rotation(num, origin);
            // The conversions above do not touch the Direct2D context, but initialization must
            // come before D2dFactory is read.
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            using (MicrosoftWinAPI_Direct2D1.RectangleGeometry original = factory.CreateRectangleGeometry(rect_local))
            {
                using (MicrosoftWinAPI_Direct2D1.TransformedGeometry geometry = factory.CreateTransformedGeometry(original, trans))
                {
                    pen.Draw(this.FragmentContext, geometry);
                }
            }
        }

        /// <summary>
        /// Fill without rotation. The brush gets two callbacks: one fills the RectF directly, and
        /// one builds and returns a rectangle geometry when the brush asks for it.
        /// </summary>
        private void HandleRect2d(ElementBrushDirect3D112D brush, Rect2D rect)
        {
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.RectF rect_local = GeometryConverter.ToDirect2D(rect);
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            MicrosoftWinAPI_Direct2D1.RenderTarget rt = this.FragmentContext.D2dRenderTarget;
            // The geometry callback sets this captured variable so the finally block can dispose
            // it. If the brush never asks for a geometry, it stays null and nothing is disposed.
            MicrosoftWinAPI_Direct2D1.Geometry original = null;
            try
            {
                brush.Draw(this.FragmentContext, delegate(MicrosoftWinAPI_Direct2D1.Brush fillBrush)
                {
                    rt.FillRectangle(rect_local, fillBrush);
                }, delegate()
                {
                    original = factory.CreateRectangleGeometry(rect_local);
                    return original;
                });
            }
            finally
            {
                if (original != null)
                {
                    original.Dispose();
                }
            }
        }

        /// <summary>
        /// A rotated fill uses the same rotate-about-origin construction as the rotated outline,
        /// and the transformed geometry goes to the brush.
        /// </summary>
        private void HandleRect2d(ElementBrushDirect3D112D brush, Rect2D rect, double angle)
        {
            MicrosoftWinAPI_Direct2D1.RectF rectf = GeometryConverter.ToDirect2D(rect);
            MicrosoftWinAPI_Direct2D1.Point2F origin = GeometryConverter.ToDirect2D(rect.Origin);
            float num2 = (float)AngleType.ToDegree(angle);
            MicrosoftWinAPI_Direct2D1.Matrix3x2F trans = MicrosoftWinAPI_Direct2D1.Matrix3x2F.Rotation(num2, origin);
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            using (MicrosoftWinAPI_Direct2D1.RectangleGeometry original = factory.CreateRectangleGeometry(rectf))
            {
                using (MicrosoftWinAPI_Direct2D1.TransformedGeometry geometry = factory.CreateTransformedGeometry(original, trans))
                {
                    brush.Draw(this.FragmentContext, geometry);
                }
            }
        }

        /// <summary>
        /// Fill and outline in one call: the combined object gets a fill callback, a stroke
        /// callback and a lazy geometry callback, all working on the same RectF. As in the
        /// brush-only variant, the finally block disposes any geometry that was built.
        /// </summary>
        private void HandleRect2d(ElementBrushAndPenDirect3D112D brushAndPen, Rect2D rect)
        {
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.RectF rect_local = GeometryConverter.ToDirect2D(rect);
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            MicrosoftWinAPI_Direct2D1.RenderTarget rt = this.FragmentContext.D2dRenderTarget;
            MicrosoftWinAPI_Direct2D1.Geometry original = null;
            try
            {
                brushAndPen.Draw(this.FragmentContext, delegate(MicrosoftWinAPI_Direct2D1.Brush fillBrush)
                {
                    rt.FillRectangle(rect_local, fillBrush);
                }, delegate(MicrosoftWinAPI_Direct2D1.SolidColorBrush brush, float width, MicrosoftWinAPI_Direct2D1.StrokeStyle style)
                {
                    rt.DrawRectangle(rect_local, brush, width, style);
                }, delegate()
                {
                    original = factory.CreateRectangleGeometry(rect_local);
                    return original;
                });
            }
            finally
            {
                if (original != null)
                {
                    original.Dispose();
                }
            }
        }

        /// <summary>
        /// Rotated variant of fill plus outline; one transformed geometry serves both the fill and
        /// the stroke.
        /// </summary>
        private void HandleRect2d(ElementBrushAndPenDirect3D112D brushAndPen, Rect2D rect, double angle)
        {
            MicrosoftWinAPI_Direct2D1.RectF rectf = GeometryConverter.ToDirect2D(rect);
            MicrosoftWinAPI_Direct2D1.Point2F origin = GeometryConverter.ToDirect2D(rect.Origin);
            float num2 = (float)AngleType.ToDegree(angle);
            MicrosoftWinAPI_Direct2D1.Matrix3x2F trans = MicrosoftWinAPI_Direct2D1.Matrix3x2F.Rotation(num2, origin);
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            using (MicrosoftWinAPI_Direct2D1.RectangleGeometry original = factory.CreateRectangleGeometry(rectf))
            {
                using (MicrosoftWinAPI_Direct2D1.TransformedGeometry geometry = factory.CreateTransformedGeometry(original, trans))
                {
                    brushAndPen.Draw(this.FragmentContext, geometry);
                }
            }
        }

        /// <summary>
        /// A brush fill without an angle throws NotSupportedException here; the overload that takes
        /// an angle covers the unrotated case when the angle is 0.
        /// </summary>
        void IGeometryDrawer3.Draw(ElementBrushDirect3D112D brush, Rect2D rect)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// An exact comparison with zero picks the axis-aligned path, which strokes the RectF
        /// directly. Any other value, however small, builds the rotated geometry. For example,
        /// angle 0 goes to DrawRectangle, while angle 0.001 goes through the transformed geometry.
        /// </summary>
        void IGeometryDrawer3.Draw(ElementPenDirect3D112D pen, Rect2D rect, double angle)
        {
            if (angle != 0d)
            {
                this.HandleRect2d(pen, rect, angle);
                return;
            }
            this.HandleRect2d(pen, rect);
        }

        /// <summary>
        /// Same dispatch on the angle as the pen overload, applied to fills.
        /// </summary>
        void IGeometryDrawer3.Draw(ElementBrushDirect3D112D brush, Rect2D rect, double angle)
        {
            if (angle != 0d)
            {
                this.HandleRect2d(brush, rect, angle);
                return;
            }
            this.HandleRect2d(brush, rect);
        }

        /// <summary>
        /// Same dispatch on the angle, applied to fill plus outline.
        /// </summary>
        void IGeometryDrawer3.Draw(ElementBrushAndPenDirect3D112D brushAndPen, Rect2D rect, double angle)
        {
            if (angle != 0d)
            {
                this.HandleRect2d(brushAndPen, rect, angle);
                return;
            }
            this.HandleRect2d(brushAndPen, rect);
        }

        /// <summary>
        /// The arc is flattened into a vertex list and stroked as an open, hollow polyline. The
        /// list must not be empty, because HandleLineString reads vertices[0].
        /// </summary>
        void CircleEdgeDrawer.Draw(ElementPenDirect3D112D pen, Arc2D arc)
        {
            this.EnsureDxInitialized();
            Vector2[] vertices = this.GetVertices(arc);
            this.HandleLineString(pen, vertices, false);
        }

        void EllipseEdgeDrawer.Draw(ElementPenDirect3D112D pen, EllipticalArc2D arc)
        {
            this.EnsureDxInitialized();
            Vector2[] vertices = this.GetVertices(arc);
            this.HandleLineString(pen, vertices, false);
        }

        /// <summary>
        /// Overloads that collect vertices into a collection throw NotSupportedException in this
        /// renderer.
        /// </summary>
        void CircleEdgeDrawer.Draw(Arc2D arc, ICollection<Vector2> vertices)
        {
            throw new NotSupportedException();
        }

        void EllipseEdgeDrawer.Draw(EllipticalArc2D arc, ICollection<Vector2> vertices)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A full circle becomes a filled, closed polygon through HandlePolyLineBuilder. Direct2D
        /// adds the closing edge from the last vertex back to the first, so the vertex list does
        /// not repeat the first vertex.
        /// </summary>
        void CircleEdgeDrawer.Draw(ElementBrushAndPenDirect3D112D brush, Circle2D circle)
        {
            this.EnsureDxInitialized();
            Vector2[] vertices = this.GetVertices(circle);
            this.HandlePolyLineBuilder(brush, vertices);
        }

        /// <summary>
        /// An ellipse gets the same flattening and filled polygon as a circle.
        /// </summary>
        void EllipseEdgeDrawer.Draw(ElementBrushAndPenDirect3D112D brush, Ellipse2D ellipse)
        {
            this.EnsureDxInitialized();
            Vector2[] vertices = this.GetVertices(ellipse);
            this.HandlePolyLineBuilder(brush, vertices);
        }

        /// <summary>
        /// A Bezier is flattened to vertices and stroked like an arc, open and not looped.
        /// </summary>
        void BezierDrawer.Draw(ElementPenDirect3D112D pen, Bezier2D bezier)
        {
            this.EnsureDxInitialized();
            Vector2[] vertices = this.GetVertices(bezier);
            this.HandleLineString(pen, vertices, false);
        }

        void BezierDrawer.Draw(Bezier2D bezier, ICollection<Vector2> vertices)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds one hollow, open figure that starts at vertices[0] and joins the remaining points
        /// with straight segments, then passes the path to the pen. With loop true the first point
        /// is appended at the end, so A, B, C becomes A→B→C→A. The figure still ends as Open, so
        /// the last segment is drawn but no join is added at the start point. At least one vertex
        /// is required.
        /// </summary>
        private void HandleLineString(ElementPenDirect3D112D pen, Vector2[] vertices, bool loop)
        {
            MicrosoftWinAPI_Direct2D1.Point2F first = GeometryConverter.ToDirect2D(vertices[0]);
            // This is a lazy query: the points are converted only when AddLines enumerates it
            // inside the open sink.
            IEnumerable<MicrosoftWinAPI_Direct2D1.Point2F> next = from point in vertices.Skip<Vector2>(1)
                                                                  select GeometryConverter.ToDirect2D(point);
            if (loop)
            {
                next = EnumerableUtility.Append<MicrosoftWinAPI_Direct2D1.Point2F>(next, first);
            }
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            using (MicrosoftWinAPI_Direct2D1.PathGeometry pathGeometry = factory.CreatePathGeometry())
            {
                using (MicrosoftWinAPI_Direct2D1.GeometrySink sink = pathGeometry.Open())
                {
                    sink.BeginFigure(first, MicrosoftWinAPI_Direct2D1.FigureBegin.Hollow);
                    sink.AddLines(next);
                    sink.EndFigure(MicrosoftWinAPI_Direct2D1.FigureEnd.Open);
                    // The sink must be closed before the path geometry can be drawn; the using
                    // block then disposes it.
                    sink.Close();
                }
                pen.Draw(this.FragmentContext, pathGeometry);
            }
        }

        /// <summary>
        /// Same construction as HandleLineString, but the figure is Filled and Closed, so Direct2D
        /// adds the closing edge and the combined object can fill and stroke the result. For
        /// example, vertices A, B, C give the triangle A→B→C→A without repeating A.
        /// </summary>
        private void HandlePolyLineBuilder(ElementBrushAndPenDirect3D112D brushAndPen, Vector2[] vertices)
        {
            MicrosoftWinAPI_Direct2D1.Point2F first = GeometryConverter.ToDirect2D(vertices[0]);
            IEnumerable<MicrosoftWinAPI_Direct2D1.Point2F> next = from point in vertices.Skip<Vector2>(1)
                                                                  select GeometryConverter.ToDirect2D(point);
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            using (MicrosoftWinAPI_Direct2D1.PathGeometry pathGeometry = factory.CreatePathGeometry())
            {
                using (MicrosoftWinAPI_Direct2D1.GeometrySink sink = pathGeometry.Open())
                {
                    sink.BeginFigure(first, MicrosoftWinAPI_Direct2D1.FigureBegin.Filled);
                    sink.AddLines(next);
                    sink.EndFigure(MicrosoftWinAPI_Direct2D1.FigureEnd.Closed);
                    sink.Close();
                }
                brushAndPen.Draw(this.FragmentContext, pathGeometry);
            }
        }

        /// <summary>
        /// Fewer than two vertices cannot form a segment, so the method returns before any Direct2D
        /// work.
        /// </summary>
        void IGeometryDrawer2.Draw(ElementPenDirect3D112D pen, Vector2[] vertices, bool loop)
        {
            if (vertices.Length < 2)
            {
                return;
            }
            this.EnsureDxInitialized();
            this.HandleLineString(pen, vertices, loop);
        }

        /// <summary>
        /// PolyBezier2D.GetEdges splits the vertex array into Bezier edges. Each edge is flattened,
        /// and all the flattened points go into one hollow, open figure that starts at vertices[0].
        /// Fewer than 4 vertices draw nothing.
        /// </summary>
        void IBezierGeometryDrawer.DrawOutline(ElementPenDirect3D112D pen, Vector2[] vertices, bool loop)
        {
            if (vertices.Length < 4)
            {
                return;
            }
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.Point2F start = GeometryConverter.ToDirect2D(vertices[0]);
            // Skip(1) drops the first vertex of each flattened edge, where the figure already sits
            // when edges chain end to start. The nested queries stay lazy until AddLines
            // enumerates them inside the sink.
            IEnumerable<IEnumerable<MicrosoftWinAPI_Direct2D1.Point2F>> edges = from edge in PolyBezier2D.GetEdges(vertices, loop)
                                                                                select from point in this.GetVertices(edge).Skip<Vector2>(1)
                                                                                       select GeometryConverter.ToDirect2D(point);
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            using (MicrosoftWinAPI_Direct2D1.PathGeometry pathGeometry = factory.CreatePathGeometry())
            {
                using (MicrosoftWinAPI_Direct2D1.GeometrySink sink = pathGeometry.Open())
                {
                    sink.BeginFigure(start, MicrosoftWinAPI_Direct2D1.FigureBegin.Hollow);
                    foreach (IEnumerable<MicrosoftWinAPI_Direct2D1.Point2F> edge in edges)
                    {
                        sink.AddLines(edge);
                    }
                    sink.EndFigure(MicrosoftWinAPI_Direct2D1.FigureEnd.Open);
                    sink.Close();
                }
                pen.Draw(this.FragmentContext, pathGeometry);
            }
        }

        void IBezierGeometryDrawer.DrawArea(ElementBrushDirect3D112D brush, PolyBezierArea2D area)
        {
            throw new NotSupportedException();
        }

        void IGeometryDrawer2.Draw(Vector2[] vertices)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Filled polygon from raw vertices; fewer than two vertices return early, before
        /// initialization.
        /// </summary>
        void IGeometryDrawer2.Draw(ElementBrushAndPenDirect3D112D pen, Vector2[] vertices)
        {
            if (vertices.Length < 2)
            {
                return;
            }
            this.EnsureDxInitialized();
            this.HandlePolyLineBuilder(pen, vertices);
        }

        /// <summary>
        /// Same edge flattening as DrawOutline, but over area.Edges and into one Filled, Closed
        /// figure. Areas with fewer than three points draw nothing.
        /// </summary>
        public void Draw(ElementBrushAndPenDirect3D112D brushAndPen, PolyBezierArea2D area)
        {
            if (area.Points.Length < 3)
            {
                return;
            }
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.Point2F start = GeometryConverter.ToDirect2D(area.Points[0]);
            IEnumerable<IEnumerable<MicrosoftWinAPI_Direct2D1.Point2F>> edges = from edge in area.Edges
                                                                                select from point in this.GetVertices(edge).Skip<Vector2>(1)
                                                                                       select GeometryConverter.ToDirect2D(point);
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            using (MicrosoftWinAPI_Direct2D1.PathGeometry pathGeometry = factory.CreatePathGeometry())
            {
                using (MicrosoftWinAPI_Direct2D1.GeometrySink sink = pathGeometry.Open())
                {
                    sink.BeginFigure(start, MicrosoftWinAPI_Direct2D1.FigureBegin.Filled);
                    foreach (IEnumerable<MicrosoftWinAPI_Direct2D1.Point2F> edge in edges)
                    {
                        sink.AddLines(edge);
                    }
                    sink.EndFigure(MicrosoftWinAPI_Direct2D1.FigureEnd.Closed);
                    sink.Close();
                }
                brushAndPen.Draw(this.FragmentContext, pathGeometry);
            }
        }

        /// <summary>
        /// Maps the font's style flags to DirectWrite values and asks RenderContext for a matching
        /// font. Returns null when no typefaces are given. Bit 1 of Style means bold and bit 2
        /// means italic, so a Style of 3 gives Bold weight with Italic style, and 0 gives Normal
        /// for both. Stretch is always Normal, and only the first family name is used.
        /// </summary>
        private CachedFontFace GetFontFace(Font font, Font.Typefaces typefaces)
        {
            if (typefaces == null)
            {
                return null;
            }
            DeviceRenderContext context = this.RenderContext;
            bool bold = ((int)font.Style & 1) != 0;
            bool italic = ((int)font.Style & 2) != 0;
            string familyName = typefaces.Typeface.FontFamily.FamilyNames.First().Value;
            MicrosoftWinAPI_DirectWrite.FontWeight weight = bold ? MicrosoftWinAPI_DirectWrite.FontWeight.Bold : MicrosoftWinAPI_DirectWrite.FontWeight.Normal;
            MicrosoftWinAPI_DirectWrite.FontStretch stretch = MicrosoftWinAPI_DirectWrite.FontStretch.Normal;
            MicrosoftWinAPI_DirectWrite.FontStyle style = italic ? MicrosoftWinAPI_DirectWrite.FontStyle.Italic : MicrosoftWinAPI_DirectWrite.FontStyle.Normal;
            return context.GetFont(familyName, weight, stretch, style);
        }

        /// <summary>
        /// The glyph-run transform from TextUtility is pushed before drawing and popped in the
        /// finally block, so the transform stack stays balanced even if drawing throws. A solid
        /// brush for the colour is created per call and disposed once the run is drawn.
        /// </summary>
        void GlyphRunGeometryDrawer.Draw(uint color, Font font, Font.Typefaces typefaces, Font.Typefaces fallbackTypefaces, double size, IEnumerable<TextUtility.Glyph> glyphs, RotatedRect2D bounds, Matrix2D transform, Rect2D clip, uint rangeStart, uint rangeLength)
        {
            Matrix2D glyphTransform = TextUtility.GetGlyphRunTransform(font, bounds, false);
            this.PushTransform(glyphTransform);
            try
            {
                this.EnsureDxInitialized();
                DeviceRenderTargetContext context = this.RenderTargetContext;
                MicrosoftWinAPI_Direct2D1.RenderTarget rt = this.FragmentContext.D2dRenderTarget;
                using (SolidColorBrushValue brush = context.CreateSolidColorBrush(color))
                {
                    this.DrawGlyphRun(rt, brush.Value, font, typefaces, fallbackTypefaces, size, glyphs, transform, clip, rangeStart, rangeLength);
                }
            }
            finally
            {
                this.PopTransform();
            }
        }

        /// <summary>
        /// Fast path for poly curves made only of straight segments: each point position is added
        /// as a line segment, in order. With loop true, a final segment back to positions[0] closes
        /// the outline.
        /// </summary>
        private void HandlePolyCurveLines(PolyCurvePoint2D[] points, bool loop, MicrosoftWinAPI_Direct2D1.GeometrySink sink)
        {
            MicrosoftWinAPI_Direct2D1.Point2F[] positions = (from point in points
                                                             select GeometryConverter.ToDirect2D(point.Position)).ToArray();
            sink.AddLines(positions);
            if (loop)
            {
                sink.AddLine(positions[0]);
            }
        }

        /// <summary>
        /// Gets typed edge objects from PolyCurve2D and adds each one to the sink according to its
        /// runtime type. Straight edges add only their end point. Arcs, elliptical arcs and Beziers
        /// are flattened and drop their first vertex. Polylines add every point after the first,
        /// and poly-Beziers add each flattened sub-edge the same way. An edge of any other type
        /// adds nothing.
        /// </summary>
        private void HandlePolyCurveEdges(PolyCurvePoint2D[] points, bool loop, MicrosoftWinAPI_Direct2D1.GeometrySink sink)
        {
            IEnumerable<object> edges = PolyCurve2D.GetPolyEdges(points, loop);
            foreach (object edge in edges)
            {
                if (edge is Line2D)
                {
                    Line2D line = (Line2D)edge;
                    sink.AddLine(GeometryConverter.ToDirect2D(line.End));
                }
                else if (edge is Arc2D)
                {
                    Arc2D arc = (Arc2D)edge;
                    sink.AddLines(from pos in this.GetVertices(arc).Skip<Vector2>(1)
                                  select GeometryConverter.ToDirect2D(pos));
                }
                else if (edge is EllipticalArc2D)
                {
                    EllipticalArc2D ellipticalArc = (EllipticalArc2D)edge;
                    sink.AddLines(from pos in this.GetVertices(ellipticalArc).Skip<Vector2>(1)
                                  select GeometryConverter.ToDirect2D(pos));
                }
                else if (edge is Bezier2D)
                {
                    Bezier2D bezier = (Bezier2D)edge;
                    sink.AddLines(from pos in this.GetVertices(bezier).Skip<Vector2>(1)
                                  select GeometryConverter.ToDirect2D(pos));
                }
                else if (edge is Polyline2D)
                {
                    Polyline2D polyline = (Polyline2D)edge;
                    sink.AddLines(from point in polyline.Points.Skip<Vector2>(1)
                                  select GeometryConverter.ToDirect2D(point));
                }
                else if (edge is PolyBezier2D)
                {
                    PolyBezier2D polyBezier = (PolyBezier2D)edge;
                    foreach (Bezier2D bezierEdge in polyBezier.Edges)
                    {
                        sink.AddLines(from pos in this.GetVertices(bezierEdge).Skip<Vector2>(1)
                                      select GeometryConverter.ToDirect2D(pos));
                    }
                }
            }
        }

        /// <summary>
        /// Chooses between plain segments and full edge flattening. When loop is false, the last
        /// point's type is left out of the test: with 4 points, only the first 3 are checked. If
        /// every checked point is Open, the straight-line path is used; otherwise the edges are
        /// built through PolyCurve2D.
        /// </summary>
        private void HandlePolyCurves(PolyCurvePoint2D[] points, bool loop, MicrosoftWinAPI_Direct2D1.GeometrySink sink)
        {
            IEnumerable<PolyCurvePoint2D> checkedPoints = points.AsEnumerable<PolyCurvePoint2D>();
            if (!loop)
            {
                checkedPoints = checkedPoints.Take<PolyCurvePoint2D>(points.Length - 1);
            }
            if (checkedPoints.All<PolyCurvePoint2D>(point => point.GeometryType == PolyCurvePointType2D.Open))
            {
                this.HandlePolyCurveLines(points, loop, sink);
                return;
            }
            this.HandlePolyCurveEdges(points, loop, sink);
        }

        /// <summary>
        /// Draws a poly curve's outline as one hollow, open figure that starts at the first point;
        /// fewer than two points draw nothing. The loop flag changes only the segments
        /// HandlePolyCurves adds, not how the figure ends.
        /// </summary>
        void IPolyCurveDrawer.Draw(ElementPenDirect3D112D pen, PolyCurvePoint2D[] points, bool loop)
        {
            if (points.Length < 2)
            {
                return;
            }
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.Point2F start = GeometryConverter.ToDirect2D(points[0].Position);
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;

            using (MicrosoftWinAPI_Direct2D1.PathGeometry path_local = factory.CreatePathGeometry())
            {
                using (MicrosoftWinAPI_Direct2D1.GeometrySink sink = path_local.Open())
                {
                    sink.BeginFigure(start, MicrosoftWinAPI_Direct2D1.FigureBegin.Hollow);
                    this.HandlePolyCurves(points, loop, sink);
                    sink.EndFigure(MicrosoftWinAPI_Direct2D1.FigureEnd.Open);
                    sink.Close();
                }
                pen.Draw(this.FragmentContext, path_local);
            }
        }

        void IPolyCurveDrawer.DrawArea(ElementBrushDirect3D112D brush, PolyCurveArea2D polyCurveArea)
        {
            throw new NotSupportedException();
        }

        void IPolyCurveDrawer.DrawHoledArea(ElementBrushDirect3D112D brush, HoledPolyCurveArea2D holedPolyCurveArea)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds a filled, closed area as one figure, with loop forced to true. Areas with fewer
        /// than three points draw nothing.
        /// </summary>
        public void Draw(ElementBrushAndPenDirect3D112D brushAndPen, PolyCurveArea2D polyCurveArea)
        {
            PolyCurveArea2D area = polyCurveArea;
            if (area.Points.Length >= 3)
            {
                this.EnsureDxInitialized();
                MicrosoftWinAPI_Direct2D1.Point2F start = GeometryConverter.ToDirect2D(area.Points[0].Position);
                MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;

                using (MicrosoftWinAPI_Direct2D1.PathGeometry path_local = factory.CreatePathGeometry())
                {
                    using (MicrosoftWinAPI_Direct2D1.GeometrySink sink = path_local.Open())
                    {
                        sink.BeginFigure(start, MicrosoftWinAPI_Direct2D1.FigureBegin.Filled);
                        this.HandlePolyCurves(area.Points, true, sink);
                        sink.EndFigure(MicrosoftWinAPI_Direct2D1.FigureEnd.Closed);
                        sink.Close();
                    }
                    brushAndPen.Draw(this.FragmentContext, path_local);
                }
            }
        }

        /// <summary>
        /// Each loop with at least three points becomes its own filled, closed figure in a single
        /// path geometry, and the whole path is drawn once. The sink's fill mode is never set, so
        /// Direct2D's default alternate mode applies and a loop lying inside another stays
        /// unfilled, forming a hole.
        /// </summary>
        public void Draw(ElementBrushAndPenDirect3D112D brushAndPen, HoledPolyCurveArea2D holedArea)
        {
            // Returns when no loop is usable; this includes an empty Loops collection, because All
            // is true when there are no elements. If at least one loop qualifies, loops with fewer
            // than three points are skipped below.
            if (holedArea.Loops.All<PolyCurveArea2D>(delegate (PolyCurveArea2D loop)
            {
                return loop.Points.Length < 3;
            }))
            {
                return;
            }
            this.EnsureDxInitialized();
            MicrosoftWinAPI_Direct2D1.D2DFactory factory = this.FragmentContext.D2dFactory;
            using (MicrosoftWinAPI_Direct2D1.PathGeometry localPathGeometry = factory.CreatePathGeometry())
            {
                using (MicrosoftWinAPI_Direct2D1.GeometrySink localGeometrySink = localPathGeometry.Open())
                {
                    using (IEnumerator<PolyCurveArea2D> enumerator = holedArea.Loops.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            PolyCurveArea2D local = enumerator.Current;
                            if (local.Points.Length >= 3)
                            {
                                MicrosoftWinAPI_Direct2D1.Point2F start = GeometryConverter.ToDirect2D(local.Points[0].Position);
                                localGeometrySink.BeginFigure(start, MicrosoftWinAPI_Direct2D1.FigureBegin.Filled);
                                this.HandlePolyCurves(local.Points, true, localGeometrySink);
                                localGeometrySink.EndFigure(MicrosoftWinAPI_Direct2D1.FigureEnd.Closed);
                            }
                        }
                    }
                    // Close is called once, after all figures, because every loop's figure shares
                    // this sink.
                    localGeometrySink.Close();
                }
                brushAndPen.Draw(this.FragmentContext, localPathGeometry);
            }
        }
    }
}
