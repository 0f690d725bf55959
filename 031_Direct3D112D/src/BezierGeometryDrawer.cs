using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

internal sealed class BezierGeometryDrawer
    : GeometryDrawerBase2, IBezierGeometryDrawer, GeometryDrawerBase
{
    public BezierGeometryDrawer(
        GeometryDrawers A_0)
        : base(A_0)
    {
    }

    void IBezierGeometryDrawer.DrawOutline(
        ElementPenDirect3D112D A_0, Vector2[] A_1, bool A_2)
    {
        // Drawer の委譲

        if (A_1.Length < 4)
        {
            return;
        }

        var edges = PolyBezier2D.GetEdges(A_1, A_2);
        var l1 = DrawerSet.BezierDrawer;

        foreach (var edge in edges)
        {
            l1.Draw(A_0, edge);
        }
    }

    private void _DrawPrimitive(PolyBezierArea2D A_0)
    {
        var vs = new List<Vector2>();
        var l1 = DrawerSet.BezierDrawer;
        foreach (var p in A_0.Edges)
        {
            vs.Add(p.Start);
            l1.Draw(p, (ICollection<Vector2>)vs);
        }
        DrawerSet.PolylineDrawer.Draw(vs.ToArray());
    }

    void IBezierGeometryDrawer.DrawArea(
        ElementBrushDirect3D112D A_0, PolyBezierArea2D A_1)
    {
        if (A_1.Points.Length < 3)
        {
            return;
        }

        BeginStencil(() => _DrawPrimitive(A_1), false);

        try
        {
            var rb = A_1.RoughBounds;
            FillBounds(A_0, rb);
        }
        finally
        {
            EndStencil();
        }
    }
}
