/*
 * Draws 2D polylines and polygons with Direct3D 11 by running three passes of one shader effect:
 * stroke, dash and fill. The effect and its two input layouts are built on first use and disposed
 * by ReleaseResources; the next draw rebuilds them. Each public Draw turns its points into a
 * vertex array and writes it into mapped vertex memory in batches of at most 1000 vertices.
 * Consecutive batches overlap so that line strips and triangle strips continue across batch
 * boundaries. Brushes go straight to the dash pass only when the brush allows solid drawing and
 * the outline is convex; otherwise the shape is masked into the stencil and the brush fills its
 * bounding rectangle.
 */
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using System;
using System.Linq;

/// <summary>
/// Implements the IGeometryDrawer2 draw calls. Shader state is fetched lazily through
/// CreateInputLayout and CreateInputLayoutDash, so callers need no separate setup step.
/// </summary>
internal sealed class Direct3D11GeometryRenderer : Direct3DPathBuilder, IGeometryDrawer2, GeometryDrawerBase
{
    /// <summary>
    /// Matches PenVertex and the stroke pass; null until the first stroke.
    /// </summary>
    private InputLayout m_inputLayout;
    /// <summary>
    /// Matches BrushVertex; shared by the dash and fill passes.
    /// </summary>
    private InputLayout m_inputLayoutDash;
    private Effect m_effect;
    /// <summary>
    /// The three passes are handles into m_effect and are reassigned whenever CreateEffect rebuilds
    /// it.
    /// </summary>
    private EffectPass m_passStroke;
    private EffectPass m_passDash;
    private EffectPass m_passFill;

    public Direct3D11GeometryRenderer(GeometryDrawers drawers)
        : base(drawers)
    {
    }

    #region Effect

    private void CreateEffect()
    {
        // The loop runs once; its break acts as an early return once the effect already exists.
        while (true)
        {
            if (m_effect != null)
                break;
            var context = RenderContext;
            var device = FragmentContext.D3d11Device;
            var type = this.GetType();
            string name = "";
            this.m_effect = ShaderUtility.CreateEffect(device, type, name);
            // The pass order in technique 0 fixes the roles: index 0 strokes, 1 draws solid
            // brushes, 2 writes fills.
            m_passStroke = m_effect.Techniques[0].Passes[0];
            m_passDash = m_effect.Techniques[0].Passes[1];
            m_passFill = m_effect.Techniques[0].Passes[2];
            var constant = m_effect.ConstantBuffers[""];
            var dashTexture = m_effect.Variables[""].AsShaderResource;
            // Binds the drawer's shared constant buffer and the context's dash-style texture to
            // the effect once, at creation.
            constant.ConstantBuffer = ConstantBuffer;
            dashTexture.Resource = context.DashStyleTexture;
            // Pass handles and variable bindings are taken before Optimize is called.
            this.m_effect.Optimize();
            break;
        }
    }

    #endregion Effect

    /// <summary>
    /// Builds the stroke layout once; it calls CreateEffect first because the layout is validated
    /// against the stroke pass's input signature.
    /// </summary>
    private void CreateInputLayout()
    {
        while (true)
        {
            if (m_inputLayout != null)
                break;
            CreateEffect();
            var device = FragmentContext.D3d11Device;
            do
            {
                // Elements are packed back to back in PenVertex field order: Position plus
                // Thickness fill the three-float element, Normal the two-float element, then the
                // background and foreground colors as two BGRA colors with semantic indices 0 and
                // 1.
                var elements = new InputElementDescription[]{
                    new InputElementDescription(){
                        SemanticName="" ,
                        Format =Format.R32G32B32Float,
                        AlignedByteOffset= Direct3DConstants.AppendAlignedElement
                    },
                    new InputElementDescription(){
                        SemanticName="" ,
                        Format =Format.R32G32Float,
                        AlignedByteOffset= Direct3DConstants.AppendAlignedElement
                    },
                    new InputElementDescription(){
                        SemanticName="" ,
                        SemanticIndex =0,
                        Format =Format.B8G8R8A8UNorm,
                        AlignedByteOffset= Direct3DConstants.AppendAlignedElement
                    },
                    new InputElementDescription(){
                        SemanticName="" ,
                        SemanticIndex =1,
                        Format =Format.B8G8R8A8UNorm,
                        AlignedByteOffset= Direct3DConstants.AppendAlignedElement
                    }};
                var descriptions = m_passStroke.Description;
                m_inputLayout = device.CreateInputLayout(elements, descriptions.IAInputSignature, descriptions.IAInputSignatureSize);
            }
            while (false);
            break;
        }
    }

    /// <summary>
    /// Same lazy pattern as CreateInputLayout, but checked against the dash pass signature.
    /// </summary>
    private void CreateInputLayoutDash()
    {
        while (true)
        {
            if (m_inputLayoutDash != null)
                break;
            CreateEffect();
            var device = FragmentContext.D3d11Device;
            do
            {
                // Reads only the leading Position and Color of BrushVertex.
                var elements = new InputElementDescription[]{
                    new InputElementDescription(){
                        SemanticName="" ,
                        Format =Format.R32G32Float,
                        AlignedByteOffset= Direct3DConstants.AppendAlignedElement
                    },
                    new InputElementDescription(){
                        SemanticName="" ,
                        Format =Format.B8G8R8A8UNorm,
                        AlignedByteOffset= Direct3DConstants.AppendAlignedElement
                    }};
                var descriptions = m_passDash.Description;
                m_inputLayoutDash = device.CreateInputLayout(elements, descriptions.IAInputSignature, descriptions.IAInputSignatureSize);
            }
            while (false);
            break;
        }
    }

    /// <summary>
    /// Disposes the effect and both layouts and sets them to null, so the next draw goes back
    /// through the lazy creators and rebuilds them.
    /// </summary>
    public override void ReleaseResources()
    {
        while (true)
        {
            if (m_effect != null)
            {
                m_effect.Dispose();
                m_effect = null;
            }
            if (m_inputLayout != null)
            {
                m_inputLayout.Dispose();
                m_inputLayout = null;
            }
            if (this.m_inputLayoutDash != null)
            {
                m_inputLayoutDash.Dispose();
                m_inputLayoutDash = null;
            }
            break;
        }
    }

    /// <summary>
    /// Draws one pen polyline as a line strip.
    /// </summary>
    private unsafe void DrawPenD3d(ElementPenDirect3D112D pen, StrokeVertex[] points)
    {
        do
        {
            CreateInputLayout();
            var context = FragmentContext.D3d11Context;
            ((GeometryDrawerBase2)this).SetBlendMode(pen);
            // The layout, topology and stroke pass are rebound only when ChangeStage returns true;
            // otherwise the stroke state already set is reused.
            if (ChangeStage(RenderStage.Stroke, true, null))
            {
                context.IA.InputLayout = m_inputLayout;
                context.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.LineStrip;
                this.m_passStroke.Apply(0, context);
            }
            var style = pen.GetCachedStrokeStyle(FragmentContext);
            // The stroke style origin, or zero without a style, goes into every vertex's Normal
            // field.
            var origin = style != null
                ? new CyteNo.TrendX.Graphics.Direct3D.Vector2(style.OriginX, style.OriginY)
                : CyteNo.TrendX.Graphics.Direct3D.Vector2.Zero;
            var background = pen.BackgroundColor;
            var foreground = pen.ForegroundColor;
            var total = (uint)points.Length;
            var limit = System.Math.Min(total, 1000u);
            var index = 0u;

            while (index < total)
            {
                // After the first batch, index steps back one vertex so each batch starts on the
                // last vertex of the one before, keeping the strip joined. With 2500 points the
                // batches cover 0–999, 999–1998 and 1998–2499.
                if (index != 0) index--;
                var count = System.Math.Min(total - index, limit);
                var map = ((GeometryDrawerBase2)this).MapVertices<PenVertex>(count);
                var it = (PenVertex*)map.ToPointer();

                for (int i = 0; i < count; i++, it++)
                {
                    var p = points[index + i];
                    it->Position = p.Position;
                    // The StrokeVertex Length is passed to the shader as Thickness.
                    it->Thickness = p.Length;
                    it->Normal = origin;
                    it->BackgroundColor = background;
                    it->ForegroundColor = foreground;
                }
                // UnmapVertices returns the start vertex, which Draw uses as its start location.
                var start = UnmapVertices();
                context.Draw(count, start);
                index += count;
            }

        } while (false);
    }

    /// <summary>
    /// Draws a convex solid brush with the dash pass as triangle strips, repeating the geometry
    /// once per solid color.
    /// </summary>
    private unsafe void DrawBrushD3d(ElementBrushDirect3D112D brush, CyteNo.TrendX.Graphics.Direct3D.Vector2[] points)
    {
        do
        {
            CreateInputLayoutDash();
            var context = FragmentContext.D3d11Context;
            ((GeometryDrawerBase2)this).SetBlendMode(true);
            if (ChangeStage(RenderStage.Brush, true, null))
            {
                context.IA.InputLayout = m_inputLayoutDash;
                context.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.TriangleStrip;
                this.m_passDash.Apply(0, context);
            }
            var colors = brush.SolidColors.ToArray();
            var solid = (uint)colors.Length;
            var total = (uint)points.Length;
            // Each batch holds solid × count vertices, so count is capped at 1000 / solid.
            // SolidColors must be non-empty, because with zero colors this uint division throws.
            var multiple = System.Math.Min(total, 1000u / solid);
            var index = 0u;
            while (index < total)
            {
                // Triangle strips need the previous two vertices, so each batch after the first
                // starts two vertices back. With 3 colors and 700 points, multiple is 333 and the
                // batches start at 0, 331 and 662, holding 999, 999 and 114 vertices.
                if (index != 0) index -= 2;
                var count = System.Math.Min(total - index, multiple);
                var set = solid * count;

                var map = ((GeometryDrawerBase2)this).MapVertices<BrushVertex>(set);
                var it = (BrushVertex*)map.ToPointer();

                // The vertices are written color by color: count positions in the first color,
                // then the same positions in the next color, and so on.
                foreach (var color in colors)
                {
                    for (int i = 0; i < count; i++, it++)
                    {
                        it->Position = points[index + i];
                        it->Color = color;
                    }
                }
                var start = UnmapVertices();
                context.Draw(set, start);
                index += count;
            }
        } while (false);
    }

    /// <summary>
    /// Writes the polygon as triangle strips with the fill pass and sets no blend mode. It is
    /// called directly for plain fills and as the stencil mask inside DrawBrush.
    /// </summary>
    private unsafe void DrawFillD3D(CyteNo.TrendX.Graphics.Direct3D.Vector2[] points)
    {
        while (true)
        {
            CreateInputLayoutDash();
            var context = FragmentContext.D3d11Context;
            if (ChangeStage(RenderStage.Fill, true, null))
            {
                context.IA.InputLayout = m_inputLayoutDash;
                context.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.TriangleStrip;
                this.m_passFill.Apply(0, context);
            }
            var total = (uint)points.Length;
            var limit = System.Math.Min(total, 1000u);
            var index = 0u;
            while (index < total)
            {
                // Uses the same two-vertex overlap as DrawBrushD3d, capped at 1000 vertices per
                // batch.
                if (index != 0) index -= 2;
                var count = System.Math.Min(total - index, limit);
                var map = ((GeometryDrawerBase2)this).MapVertices<BrushVertex>(count);
                var it = (BrushVertex*)map.ToPointer();

                for (int i = 0; i < count; i++, it++)
                {
                    it->Position = points[index + i];
                    // Fill vertices all carry color 0.
                    it->Color = 0;
                }
                var start = UnmapVertices();
                context.Draw(count, start);
                index += count;
            }
            break;
        }
    }

    private void DrawStroke(ElementPenDirect3D112D pen, StrokeVertex[] points)
    {
        DrawPenD3d(pen, points);
    }

    /// <summary>
    /// validate sees the caller's original points, while source holds the converted vertices that
    /// are drawn. bounds is evaluated only on the stencil path.
    /// </summary>
    private void DrawBrush(ElementBrushDirect3D112D brush, Vector2[] points, CyteNo.TrendX.Graphics.Direct3D.Vector2[] source, Func<Vector2[], bool> validate, Func<Rect2D> bounds)
    {
        if (brush.CanDrawWithSolid && validate(points))
        {
            DrawBrushD3d(brush, source);
            return;
        }
        // Otherwise DrawFillD3D masks the shape into the stencil, and FillBounds covers the
        // bounding rectangle with the brush. EndStencil runs in finally, so the stencil is closed
        // even if bounds or FillBounds throws.
        BeginStencil(() => DrawFillD3D(source), false);
        try
        {
            var rect = bounds();
            FillBounds(brush, rect);
        }
        finally
        {
            EndStencil();
        }
    }

    #region IGeometryDrawer2 メンバ

    void IGeometryDrawer2.Draw(ElementPenDirect3D112D pen, Vector2[] points, bool closed)
    {
        while (true)
        {
            // A stroke needs at least two points. closed is passed on to BuildVertices.
            if (points.Length < 2) break;
            var source = BuildVertices(pen, points, closed);
            DrawStroke(pen, source);
            break;
        }
    }

    void IGeometryDrawer2.Draw(Vector2[] points)
    {
        while (true)
        {
            // Fewer than three points enclose no area, so nothing is drawn.
            if (points.Length < 3) break;
            var source = ConvertPoints(points);

            DrawFillD3D(source);

            break;
        }
    }

    void IGeometryDrawer2.Draw(ElementBrushAndPenDirect3D112D brushAndPen, Vector2[] points)
    {
        while (true)
        {
            // The brush is drawn before the pen, so the outline is drawn after the fill. With only
            // two points the brush is skipped but the pen still strokes.
            if (points.Length >= 3 && brushAndPen.Brush != null)
            {
                var brush = brushAndPen.Brush;
                var value = ConvertPoints(points);
                this.DrawBrush(brush, points, value, PointsValidate, () => GetBounds(points));
            }
            if (points.Length < 2) break;
            var pen = brushAndPen.Pen;
            if (pen == null) break;
            // Shapes given with a brush and pen are always stroked as closed outlines.
            var cache = BuildVertices(pen, points, true);
            DrawStroke(pen, cache);

            break;
        }
    }

    #endregion IGeometryDrawer2 メンバ

    /// <summary>
    /// Only convex outlines qualify for the direct solid-brush path; all others go through the
    /// stencil.
    /// </summary>
    private static bool PointsValidate(Vector2[] points)
    {
        return IsConvex(points);
    }

    /// <summary>
    /// Layout of each mapped brush or fill vertex. The reserved floats follow the fields read by
    /// the dash input layout and are not used by it.
    /// </summary>
    private struct BrushVertex
    {
        public CyteNo.TrendX.Graphics.Direct3D.Vector2 Position;
        public uint Color;
        private float m_reserved0;
        private float m_reserved1;
        private float m_reserved2;
        private float m_reserved3;
        private float m_reserved4;
        private float m_reserved5;
    }

    /// <summary>
    /// Layout of each mapped stroke vertex. Its fields, in order, supply the stroke input layout,
    /// and the two trailing reserved floats are not read by it.
    /// </summary>
    private struct PenVertex
    {
        public CyteNo.TrendX.Graphics.Direct3D.Vector2 Position;
        public float Thickness;
        public CyteNo.TrendX.Graphics.Direct3D.Vector2 Normal;
        public uint BackgroundColor;
        public uint ForegroundColor;
        private float m_reserved0;
        private float m_reserved1;
    }
}
