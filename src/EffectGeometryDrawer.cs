/*
 * Draws rectangles, rotated or not, with a pen or brush by writing point vertices into mapped
 * vertex memory and rendering them with passes of one effect. The effect and two input layouts are
 * created lazily on first use and released by ReleaseResources, after which the next draw
 * recreates them. Each draw binds its layout, point-list topology and pass only when ChangeStage
 * returns true. Brushes that cannot be drawn solid are drawn as a stencil of the rectangle, and
 * then the rotated bounds are filled inside it.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

internal sealed class EffectGeometryDrawer : GeometryDrawerBase2, IGeometryDrawer3, GeometryDrawerBase
{
    /// <summary>
    /// Layout for PenVertex, built against the input signature of _passLine.
    /// </summary>
    private InputLayout _inputLayout;
    /// <summary>
    /// Layout for BrushVertex, built against the _passDash signature but bound for both _passDash
    /// and _passLines.
    /// </summary>
    private InputLayout _instanceInputLayout;
    private Effect _effect;
    private EffectPass _passLine;
    private EffectPass _passDash;
    private EffectPass _passLines;

    public EffectGeometryDrawer(GeometryDrawers drawerSet)
        : base(drawerSet)
    {
    }

    /// <summary>
    /// Returns at once when the effect already exists, so every loader can call it first. Otherwise
    /// it binds the shared constant buffer as cbPerModel and the context's dash texture as txDash.
    /// </summary>
    private void _LoadEffect()
    {
        if (_effect != null)
        {
            return;
        }

        var dc = RenderContext;
        var device = FragmentContext.D3d11Device;

        _effect = ShaderUtility.CreateEffect(device,
            this.GetType(), "GeometryDrawerSolidLine.fx", EffectFlags.None);

        // Passes 0, 1 and 2 of the first technique serve the line, dash and lines draws. They are
        // reassigned whenever the effect is recreated.
        _passLine = _effect.Techniques[0].Passes[0];
        _passDash = _effect.Techniques[0].Passes[1];
        _passLines = _effect.Techniques[0].Passes[2];

        // コンスタント バッファ
        var cb0 = _effect.ConstantBuffers["cbPerModel"];

        // テクスチャ
        var texDash =
            _effect.Variables["txDash"].AsShaderResource;

        cb0.ConstantBuffer = ConstantBuffer;
        texDash.Resource = dc.DashStyleTexture;

        // Optimize comes last because the variable lookups above rely on the effect's reflection
        // data, which optimizing discards.
        _effect.Optimize();
    }

    private void _LoadInputLayout()
    {
        if (_inputLayout != null)
        {
            return;
        }

        InputElementDescription[] desc;

        // The effect must exist first because the pass description supplies the input signature
        // that the layout is checked against.
        _LoadEffect();

        var device = FragmentContext.D3d11Device;

        desc = new InputElementDescription[5];

        // The elements follow PenVertex field order with appended offsets. Origin and Size pack
        // into one four-float POSITION0 as x, y, width and height, StrokeWidth is POSITION1 and
        // Offset is POSITION2, followed by the background and foreground colors as COLOR0 and
        // COLOR1.
        desc[0] = new InputElementDescription
        {
            SemanticName = "POSITION",
            SemanticIndex = 0,
            Format = Format.R32G32B32A32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };

        desc[1] = new InputElementDescription
        {
            SemanticName = "POSITION",
            SemanticIndex = 1,
            Format = Format.R32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };

        desc[2] = new InputElementDescription
        {
            SemanticName = "POSITION",
            SemanticIndex = 2,
            Format = Format.R32G32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };

        desc[3] = new InputElementDescription
        {
            SemanticName = "COLOR",
            SemanticIndex = 0,
            Format = Format.B8G8R8A8UNorm,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };

        desc[4] = new InputElementDescription
        {
            SemanticName = "COLOR",
            SemanticIndex = 1,
            Format = Format.B8G8R8A8UNorm,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };

        var passDesc = _passLine.Description;

        _inputLayout = device.CreateInputLayout(
            desc,
            passDesc.IAInputSignature,
            passDesc.IAInputSignatureSize
        );
    }

    private void _LoadInputLayoutInstance()
    {
        if (_instanceInputLayout != null)
        {
            return;
        }

        InputElementDescription[] desc;

        _LoadEffect();

        var device = FragmentContext.D3d11Device;

        desc = new InputElementDescription[3];

        desc[0] = new InputElementDescription
        {
            SemanticName = "POSITION",
            SemanticIndex = 0,
            Format = Format.R32G32B32A32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };

        desc[1] = new InputElementDescription
        {
            SemanticName = "POSITION",
            SemanticIndex = 1,
            Format = Format.R32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };

        // With no SemanticIndex set this is COLOR0, and the three padding floats of BrushVertex
        // get no input element.
        desc[2] = new InputElementDescription
        {
            SemanticName = "COLOR",
            Format = Format.B8G8R8A8UNorm,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement
        };

        var passDesc = _passDash.Description;

        _instanceInputLayout = device.CreateInputLayout(
            desc,
            passDesc.IAInputSignature,
            passDesc.IAInputSignatureSize
        );
    }

    /// <summary>
    /// Disposes and nulls the effect and both layouts so the lazy loaders rebuild them on the next
    /// draw. The pass fields are left as they are because they are reassigned along with the
    /// effect.
    /// </summary>
    public override void ReleaseResources()
    {
        if (_effect != null)
        {
            _effect.Dispose();
            _effect = null;
        }
        if (_inputLayout != null)
        {
            _inputLayout.Dispose();
            _inputLayout = null;
        }
        if (_instanceInputLayout != null)
        {
            _instanceInputLayout.Dispose();
            _instanceInputLayout = null;
        }
    }

#pragma warning disable 0169

    /// <summary>
    /// One vertex describes a whole rectangle and is written through a pointer into mapped memory.
    /// Its field order must match the elements in _LoadInputLayout.
    /// </summary>
    private struct PenVertex
    {
        public Vector2 Origin;
        public Vector2 Size;
        public float StrokeWidth;
        public Vector2 Offset;
        public uint BackgroundColor;
        public uint ForegroundColor;
    }
    /// <summary>
    /// Vertex for the dash and lines passes, matching _LoadInputLayoutInstance field for field up
    /// to Color.
    /// </summary>
    private struct BrushVertex
    {
        public Vector2 Origin;
        public Vector2 Size;
        public float Width;
        public uint Color;
        private float _padding0;
        private float _padding1;
        private float _padding2;
    }

#pragma warning restore 0169

    private unsafe void _DrawPolyline(
        ElementPenDirect3D112D pen,
        Rect2D rect, double angle)
    {
        _LoadInputLayout();

        var dc = FragmentContext.D3d11Context;

        SetBlendMode(pen);

        // When ChangeStage returns false, the layout, topology and pass already on the context are
        // used as they are.
        if (ChangeStage(RenderStage.RectStroke, true, null))
        {
            // IA
            dc.IA.InputLayout = _inputLayout;
            dc.IA.PrimitiveTopology = PrimitiveTopology.PointList;

            // パス
            _passLine.Apply(0, dc);
        }

        var style = pen.GetCachedStrokeStyle(FragmentContext);
        // Without a cached stroke style the dash offset is zero.
        var uv = style != null
            ? new Vector2(style.OriginX, style.OriginY)
            : Vector2.Zero;

        uint count = 1;
        PenVertex* vp;
        // MapVertices gives room for count vertices. UnmapVertices then returns the start index
        // passed to Draw, so the pointer must not be used after unmapping.
        var pvp = MapVertices<PenVertex>(count);
        vp = (PenVertex*)pvp.ToPointer();

        vp->Origin = GeometryConverter.ToDirect3D(rect.Origin);
        vp->Size = GeometryConverter.ToDirect3D(rect.Size);
        vp->StrokeWidth = (float)angle;
        vp->Offset = uv;
        vp->BackgroundColor = pen.BackgroundColor;
        vp->ForegroundColor = pen.ForegroundColor;

        uint start = UnmapVertices();
        dc.Draw(count, start);
    }

    private unsafe void _DrawPolylines(
        Rect2D rect, double angle)
    {
        _LoadInputLayoutInstance();

        var dc = FragmentContext.D3d11Context;

        // Same lazy binding as the pen path, but for the RectFill stage with the instance layout
        // and _passLines.
        if (ChangeStage(RenderStage.RectFill, true, null))
        {
            // IA
            dc.IA.InputLayout = _instanceInputLayout;
            dc.IA.PrimitiveTopology = PrimitiveTopology.PointList;

            // パス
            _passLines.Apply(0, dc);
        }

        uint count = 1;
        BrushVertex* vp;
        var pvp = MapVertices<BrushVertex>(count);
        vp = (BrushVertex*)pvp.ToPointer();

        vp->Origin = GeometryConverter.ToDirect3D(rect.Origin);
        vp->Size = GeometryConverter.ToDirect3D(rect.Size);
        vp->Width = (float)angle;
        vp->Color = 0;

        uint start = UnmapVertices();
        dc.Draw(count, start);
    }

    private unsafe void _DrawDot(
        ElementBrushDirect3D112D brush,
        Rect2D rect, double angle)
    {
        _LoadInputLayoutInstance();

        var dc = FragmentContext.D3d11Context;

        SetBlendMode(true);

        // Dot draws use the RectBrush stage with _passDash, sharing the instance layout with
        // _DrawPolylines.
        if (ChangeStage(RenderStage.RectBrush, true, null))
        {
            // IA
            dc.IA.InputLayout = _instanceInputLayout;
            dc.IA.PrimitiveTopology = PrimitiveTopology.PointList;

            // パス
            _passDash.Apply(0, dc);
        }

        var origin = GeometryConverter.ToDirect3D(rect.Origin);
        var size = GeometryConverter.ToDirect3D(rect.Size);
        var width = (float)angle;
        // The colors are materialized once so that count and loop agree. For example, a brush with
        // three solid colors yields three vertices sharing origin, size and width, followed by
        // Draw(3, start).
        var colors = brush.SolidColors.ToArray();
        var count = (uint)colors.Length;

        BrushVertex* vp;
        var pvp = MapVertices<BrushVertex>(count);
        vp = (BrushVertex*)pvp.ToPointer();

        foreach (var color in colors)
        {
            vp->Origin = origin;
            vp->Size = size;
            vp->Width = width;
            vp->Color = color;
            // Advancing the pointer moves to the next BrushVertex slot in the mapped range.
            vp++;
        }

        uint start = UnmapVertices();
        dc.Draw(count, start);
    }

    private void _DrawPrimitive(
        ElementPenDirect3D112D pen,
        Rect2D rect, double angle)
    {
        _DrawPolyline(pen, rect, angle);
    }

    private void _DrawPrimitive(
        ElementBrushDirect3D112D brush, Rect2D rect, double angle)
    {
        // Brushes that can draw solid skip the stencil and go straight to the per-color point
        // draw.
        if (brush.CanDrawWithSolid)
        {
            _DrawDot(brush, rect, angle);
            return;
        }

        // _DrawPolylines draws the rectangle as the stencil shape, and the brush fills the bounds
        // of the rectangle rotated by angle, which enclose the rotated shape. EndStencil in
        // finally closes the stencil even if the fill throws.
        BeginStencil(() => _DrawPolylines(rect, angle), false);
        try
        {
            var rt = new RotatedRect2D(rect, angle);
            var br = rt.Bounds;
            FillBounds(brush, br);
        }
        finally
        {
            EndStencil();
        }
    }

    void IGeometryDrawer3.Draw(
        ElementBrushDirect3D112D brush, Rect2D rect)
    {
        // The unrotated brush draw goes directly to _DrawDot with angle 0, without the
        // CanDrawWithSolid check.
        _DrawDot(brush, rect, 0);
    }

    void IGeometryDrawer3.Draw(
        ElementPenDirect3D112D pen, Rect2D rect, double angle)
    {
        _DrawPrimitive(pen, rect, angle);
    }

    void IGeometryDrawer3.Draw(
        ElementBrushDirect3D112D brush, Rect2D rect, double angle)
    {
        _DrawPrimitive(brush, rect, angle);
    }

    /// <summary>
    /// The brush is drawn before the pen so the outline lands over the fill, and a null brush or
    /// pen is skipped.
    /// </summary>
    void IGeometryDrawer3.Draw(ElementBrushAndPenDirect3D112D brushAndPen, Rect2D rect, double angle)
    {
        if (brushAndPen.Brush != null)
        {
            _DrawPrimitive(brushAndPen.Brush, rect, angle);
        }
        if (brushAndPen.Pen != null)
        {
            _DrawPrimitive(brushAndPen.Pen, rect, angle);
        }
    }

}
