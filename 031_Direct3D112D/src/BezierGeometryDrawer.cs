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

    void IBezierGeometryDrawer.ᜁ(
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
            l1.ᜀ(A_0, edge);
        }
    }

    private void _DrawPrimitive(PolyBezierArea2D A_0)
    {
        var vs = new List<Vector2>();
        var l1 = DrawerSet.BezierDrawer;
        foreach (var p in A_0.Edges)
        {
            vs.Add(p.Start);
            l1.ᜀ(p, (ICollection<Vector2>)vs);
        }
        DrawerSet.PolylineDrawer.ᜀ(vs.ToArray());
    }

    void IBezierGeometryDrawer.ᜀ(
        ElementBrushDirect3D112D A_0, PolyBezierArea2D A_1)
    {
        if (A_1.Points.Length < 3)
        {
            return;
        }

        ᜀ(() => _DrawPrimitive(A_1), false);

        try
        {
            var rb = A_1.RoughBounds;
            ᜂ(A_0, rb);
        }
        finally
        {
            ᜍ();
        }
    }
}
