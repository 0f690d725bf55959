/*
 * Draws poly-curve outlines with a pen and fills poly-curve areas with a brush by passing the
 * geometry on to the line, polyline, circle, ellipse and Bezier drawers held in DrawerSet. An
 * outline whose edges are all linear goes to the polyline drawer in one call. Any other outline is
 * split by the type of the point that starts each edge, and each kind of edge goes to its own
 * drawer. A fill first draws a stencil from the boundary, with curved edges flattened into one
 * position list by the curve drawers. It then fills the rough bounds with the brush and ends the
 * stencil in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

// ReSharper disable CheckNamespace

/// <summary>
/// This class defines the way to draw poly-curve geometries.
/// </summary>
internal sealed class PolyCurvePenRenderer : GeometryDrawerBase2, IPolyCurveDrawer, GeometryDrawerBase
{
   /// <summary>
   /// Creates a new instance of <see cref="PolyCurvePenRenderer" /> class.
   /// </summary>
   /// <param name="parent">The parent object as <see cref="GeometryDrawers" />.</param>
   public PolyCurvePenRenderer(GeometryDrawers parent)
      : base(parent)
   {
   }

   /// <summary>
   /// Fast path: the point positions are joined directly, and the closed flag is passed on so the
   /// polyline drawer can add the closing edge.
   /// </summary>
   private void DrawPolyCurveOnRefreshWithPolylineDrawer(
      ElementPenDirect3D112D pen, PolyCurvePoint2D[] points, bool closed)
   {
      var positions = from point in points
         select point.Position;
      DrawerSet.PolylineDrawer.Draw(pen, positions.ToArray(), closed);
   }

   private void DrawPolyCurveOnRefreshWithDedicatedDrawers(
      ElementPenDirect3D112D pen, PolyCurvePoint2D[] points, bool closed)
   {
      // Materialized once because it is enumerated four times below; each index names the point
      // that starts an edge, and that point's GeometryType decides the edge kind, so each cast
      // throws if GetEdge returns a different type.
      var edgeIndices = PolyCurve2D.GetEdgeIndices(points, closed).ToArray();
      var lines = from index in edgeIndices
         where points[index].GeometryType == PolyCurvePointType2D.Linear
         select (Line2D) PolyCurve2D.GetEdge(points, index);
      DrawerSet.LineDrawer.Draw(pen, lines.ToArray(), true);
      // Arc and ReverseArc both produce Arc2D edges, so both directions share the circle drawer.
      var arcs = from index in edgeIndices
         where points[index].GeometryType == PolyCurvePointType2D.Arc
               || points[index].GeometryType == PolyCurvePointType2D.ReverseArc
         select (Arc2D) PolyCurve2D.GetEdge(points, index);
      var arcArray = arcs.ToArray();
      var circleDrawer = DrawerSet.CircleDrawer;
      // Arcs, ellipses and Beziers are drawn one call per edge. Output is grouped by kind in the
      // order lines, arcs, ellipses, Beziers, not in the order the edges run along the curve.
      foreach (Arc2D arc in arcArray)
      {
         circleDrawer.Draw(pen, arc);
      }
      var ellipses = from index in edgeIndices
         where points[index].GeometryType == PolyCurvePointType2D.Ellipse
               || points[index].GeometryType == PolyCurvePointType2D.ReverseEllipse
         select (EllipticalArc2D) PolyCurve2D.GetEdge(points, index);
      var ellipseArray = ellipses.ToArray();
      var ellipseDrawer = DrawerSet.EllipseDrawer;
      foreach (EllipticalArc2D ellipse in ellipseArray)
      {
         ellipseDrawer.Draw(pen, ellipse);
      }
      var beziers = from index in edgeIndices
         where points[index].GeometryType == PolyCurvePointType2D.Bezier
         select (Bezier2D) PolyCurve2D.GetEdge(points, index);
      var bezierArray = beziers.ToArray();
      var bezierDrawer = DrawerSet.BezierDrawer;
      foreach (Bezier2D bezier in bezierArray)
      {
         bezierDrawer.Draw(pen, bezier);
      }
   }

   private void DrawPolyCurveOnRefresh(ElementPenDirect3D112D pen, PolyCurvePoint2D[] points, bool closed)
   {
      var edgePoints = points.AsEnumerable();
      // An open curve's last point starts no edge, so its type is left out of the check. For
      // example, with four points and closed false, only the first three types are tested, so a
      // trailing Arc point still takes the polyline path.
      if (!closed)
      {
         edgePoints = edgePoints.Take(points.Length - 1);
      }
      if (edgePoints.All(point => point.GeometryType == PolyCurvePointType2D.Linear))
      {
         DrawPolyCurveOnRefreshWithPolylineDrawer(pen, points, closed);
         return;
      }
      DrawPolyCurveOnRefreshWithDedicatedDrawers(pen, points, closed);
   }

   /// <summary>
   /// Used as stencil geometry: all point positions are passed with no closing flag.
   /// </summary>
   private void DrawPolyCurveAreaWithoutInternalGeometry(PolyCurvePoint2D[] points)
   {
      var positions = from point in points
         select point.Position;
      DrawerSet.PolylineDrawer.Draw(positions.ToArray());
   }

   private void DrawPolyCurveAreaWithInternalGeometry(PolyCurvePoint2D[] points)
   {
      // Collects one flattened outline: each edge adds its start point, the curve drawers append
      // their samples into this same list, and then the edge's end point is added.
      var positions = new List<Vector2>();
      // The drawers are fetched lazily, so DrawerSet is only queried for the curve kinds that
      // actually occur.
      CircleEdgeDrawer circleDrawer = null;
      EllipseEdgeDrawer ellipseDrawer = null;
      BezierDrawer bezierDrawer = null;
      // Passing true includes the closing edge back to the first point, since an area boundary is
      // always closed.
      foreach (object edge in PolyCurve2D.GetPolyEdges(points, true))
      {
         if (edge is Line2D)
         {
            var line = (Line2D) edge;
            positions.Add(line.Start);
            continue;
         }
         if (edge is Arc2D)
         {
            var arc = (Arc2D) edge;
            positions.Add(arc.Start);
            if (circleDrawer == null)
            {
               circleDrawer = DrawerSet.CircleDrawer;
            }
            circleDrawer.Draw(arc, positions);
            positions.Add(arc.End);
            continue;
         }
         if (edge is EllipticalArc2D)
         {
            var ellipse = (EllipticalArc2D) edge;
            positions.Add(ellipse.Start);
            if (ellipseDrawer == null)
            {
               ellipseDrawer = DrawerSet.EllipseDrawer;
            }
            ellipseDrawer.Draw(ellipse, positions);
            positions.Add(ellipse.End);
            continue;
         }
         if (edge is Bezier2D)
         {
            var bezier = (Bezier2D) edge;
            positions.Add(bezier.Start);
            if (bezierDrawer == null)
            {
               bezierDrawer = DrawerSet.BezierDrawer;
            }
            bezierDrawer.Draw(bezier, positions);
            positions.Add(bezier.End);
            continue;
         }
         if (edge is Polyline2D)
         {
            var polyline = (Polyline2D) edge;
            var polylinePoints = polyline.Points;
            positions.AddRange(polylinePoints);
            continue;
         }
         // Each Bezier segment adds its start point before its samples, and only the last control
         // point is added at the end, so shared joints between segments are not repeated.
         if (edge is PolyBezier2D)
         {
            var polyBezier = (PolyBezier2D) edge;
            if (bezierDrawer == null)
            {
               bezierDrawer = DrawerSet.BezierDrawer;
            }
            foreach (var bezierEdge in polyBezier.Edges)
            {
               positions.Add(bezierEdge.Start);
               bezierDrawer.Draw(bezierEdge, positions);
            }
            var lastPoint = polyBezier.Points[polyBezier.Points.Length - 1];
            positions.Add(lastPoint);
         }
      }
      DrawerSet.PolylineDrawer.Draw(positions.ToArray());
   }

   private void DrawPolyCurveArea(PolyCurvePoint2D[] points)
   {
      // Unlike the outline check, every point is tested, including the last, because in a closed
      // shape every point starts an edge.
      if (points.All(point => point.GeometryType == PolyCurvePointType2D.Linear))
      {
         DrawPolyCurveAreaWithoutInternalGeometry(points);
         return;
      }
      DrawPolyCurveAreaWithInternalGeometry(points);
   }

   private void DrawPolyCurveAreaLoops(IEnumerable<PolyCurvePoint2D[]> loops)
   {
      foreach (var loop in loops)
      {
         // Every loop is drawn into the same stencil. Loops with fewer than three points are not
         // skipped here.
         if (loop.All(point => point.GeometryType == PolyCurvePointType2D.Linear))
         {
            DrawPolyCurveAreaWithoutInternalGeometry(loop);
            continue;
         }
         DrawPolyCurveAreaWithInternalGeometry(loop);
      }
   }

   /// <summary>
   /// Draws the specified <see cref="PolyCurve2D" /> for refreshing with a pen.
   /// </summary>
   /// <param name="pen">The <see cref="ElementPenDirect3D112D" /> that specifies how to draw the boundary.</param>
   /// <param name="points">The bounds of <see cref="PolyCurve2D" /> to be drawn as an array of points.</param>
   /// <param name="closed">True to draw a closed shape; and false to draw an opened shape.</param>
   void IPolyCurveDrawer.Draw(ElementPenDirect3D112D pen, PolyCurvePoint2D[] points, bool closed)
   {
      // Fewer than two points form no edge, so nothing is drawn.
      if (points.Length < 2)
      {
         return;
      }
      DrawPolyCurveOnRefresh(pen, points, closed);
   }

   /// <summary>
   /// Draws the specified <see cref="PolyCurveArea2D" /> with a properties for refreshing.
   /// </summary>
   /// <param name="brush">The <see cref="ElementBrushDirect3D112D" /> that specifies how to fill a shape.</param>
   /// <param name="area">The <see cref="PolyCurveArea2D" /> to be drawn.</param>
   void IPolyCurveDrawer.DrawArea(ElementBrushDirect3D112D brush, PolyCurveArea2D area)
   {
      // Fewer than three points cannot enclose an area, so neither the stencil nor the fill is
      // drawn.
      if (area.Points.Length < 3)
      {
         return;
      }
      // The callback draws the boundary as stencil geometry, and the rough bounds are filled while
      // the stencil is active. The finally block ensures EndStencil runs even if filling throws.
      base.BeginStencil(() => DrawPolyCurveArea(area.Points), false);
      try
      {
         var bounds = area.RoughBounds;
         FillBounds(brush, bounds);
      }
      finally
      {
         EndStencil();
      }
   }

   /// <summary>
   /// Draws the specified <see cref="HoledPolyCurveArea2D" /> with a properties for refreshing.
   /// </summary>
   /// <param name="brush">The <see cref="ElementBrushDirect3D112D" /> that specifies how to fill a shape.</param>
   /// <param name="area">
   /// The <see cref="HoledPolyCurveArea2D" /> that specifies the coordinates of a shape to be drawn.
   /// </param>
   void IPolyCurveDrawer.DrawHoledArea(ElementBrushDirect3D112D brush, HoledPolyCurveArea2D area)
   {
      // The whole draw is skipped only when every loop has fewer than three points. If any loop is
      // large enough, all loops are drawn, including the smaller ones.
      if (area.Loops.All(loop => loop.Points.Length < 3))
      {
         return;
      }
      // Select is lazy, so the loop point arrays are only read when the stencil callback
      // enumerates them.
      var loops = area.Loops.Select(loop => loop.Points);
      base.BeginStencil(() => DrawPolyCurveAreaLoops(loops), false);
      try
      {
         var bounds = area.RoughBounds;
         FillBounds(brush, bounds);
      }
      finally
      {
         EndStencil();
      }
   }
}
