/*
 * Draws Bezier outlines and fills Bezier areas by handing the curve work to the drawer set's
 * Bezier drawer. An area is flattened into one polyline that serves as a stencil shape, and then
 * its rough bounds are filled with the brush inside that stencil.
 */
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

internal sealed class BezierGeometryDrawer
    : GeometryDrawerBase2, IBezierGeometryDrawer, GeometryDrawerBase
{
    public BezierGeometryDrawer(
        GeometryDrawers drawerSet)
        : base(drawerSet)
    {
    }

    void IBezierGeometryDrawer.DrawOutline(
        ElementPenDirect3D112D pen, Vector2[] points, bool loops)
    {
        // Drawer の委譲

        if (points.Length < 4)
        {
            // Arrays shorter than four points return here, before PolyBezier2D.GetEdges is called.
            return;
        }

        var edges = PolyBezier2D.GetEdges(points, loops);
        var bezierDrawer = DrawerSet.BezierDrawer;

        foreach (var edge in edges)
        {
            bezierDrawer.Draw(pen, edge);
        }
    }

    private void _DrawPrimitive(PolyBezierArea2D area)
    {
        var vs = new List<Vector2>();
        var bezierDrawer = DrawerSet.BezierDrawer;
        foreach (var p in area.Edges)
        {
            // Each edge's start is appended before the Bezier drawer writes into the same list, so
            // the points stay in edge order as one continuous outline.
            vs.Add(p.Start);
            bezierDrawer.Draw(p, (ICollection<Vector2>)vs);
        }
        DrawerSet.PolylineDrawer.Draw(vs.ToArray());
    }

    void IBezierGeometryDrawer.DrawArea(
        ElementBrushDirect3D112D brush, PolyBezierArea2D area)
    {
        if (area.Points.Length < 3)
        {
            return;
        }

        BeginStencil(() => _DrawPrimitive(area), false);

        try
        {
            var rb = area.RoughBounds;
            FillBounds(brush, rb);
        }
        finally
        {
            // EndStencil sits in finally so the stencil is closed even if FillBounds throws.
            EndStencil();
        }
    }
}
