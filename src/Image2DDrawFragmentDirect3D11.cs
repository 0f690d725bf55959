/*
 * Draws an image with Direct3D 11 as one point vertex holding the rotated rectangle and the alpha.
 * The effect, its first pass, its texture variable and the input layout are built on the first
 * textured draw. They are kept until Reset disposes them, and the next draw after that rebuilds
 * them. Without a texture, Draw fills the area with a solid brush and skips the effect.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

sealed class Image2DDrawFragmentDirect3D11 : Image2DDrawFragment
{
    #region struct RotatedRectVertex

    /// <summary>
    /// The single vertex Draw writes into the mapped common vertex buffer; its fields lie in memory
    /// in declaration order.
    /// </summary>
    private struct RotatedRectVertex
    {
        #region field

        public CyteNo.TrendX.Graphics.Direct3D.Vector2 Origin;

        public CyteNo.TrendX.Graphics.Direct3D.Vector2 Size;

        public float Angle;

        public float Opacity;

        /// <summary>
        /// Draw leaves these three floats unset; they only lengthen the vertex.
        /// </summary>
        private float W1;

        private float W2;

        private float W3;

        #endregion
    }

    #endregion

    private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputLayout _inputLayout;
    private CyteNo.TrendX.Graphics.Direct3D11.Effect _effect;
    private CyteNo.TrendX.Graphics.Direct3D11.EffectPass _pass;
    private CyteNo.TrendX.Graphics.Direct3D11.EffectShaderResourceVariable _image;

    public Image2DDrawFragmentDirect3D11(
        ElementDrawFragmentContextDirect3D112D context
    )
        : base(context)
    {
    }

    private void load()
    {
        // A non-null effect marks everything below as built; Reset clears it, so the next call
        // rebuilds all four fields.
        if(null != _effect) return;

        var device = FragmentContext.D3d11Device;

        _effect = CyteNo.TrendX.Graphics.Direct3D11.ShaderUtility.CreateEffect(
            device,
            GetType(),
            "Elements.Standard2D.Models.Image2D.fx"
        );

        _pass = _effect.Techniques[0].Passes[0];

        // Binds the context's common constant buffer to the effect's CBCommon block.
        var cb = _effect.ConstantBuffers["CBCommon"];
        cb.ConstantBuffer = FragmentContext.CommonConstantBuffer;

        _image = _effect.Variables["GInputTexture"].AsShaderResource;

        _effect.Optimize();

        var sh = new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputElementDescription[]
        {
            new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputElementDescription
            {
                SemanticName = "POSITION",
                SemanticIndex = 0,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32G32B32A32Float,
                AlignedByteOffset = CyteNo.TrendX.Graphics.Direct3D11.Direct3DConstants.
                    AppendAlignedElement
            },
            new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputElementDescription
            {
                SemanticName = "SIZE",
                SemanticIndex = 1,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32Float,
                AlignedByteOffset = CyteNo.TrendX.Graphics.Direct3D11.Direct3DConstants.
                    AppendAlignedElement
            },
            new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputElementDescription
            {
                SemanticName = "ANGLE",
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32Float,
                AlignedByteOffset = CyteNo.TrendX.Graphics.Direct3D11.Direct3DConstants.
                    AppendAlignedElement
            }
        };

        // The layout is matched against the first pass's input signature, so each semantic must
        // fit that pass's vertex input or creation fails.
        var desc = _pass.Description;
        _inputLayout =
            device.CreateInputLayout(
                sh,
                desc.IAInputSignature,
                desc.IAInputSignatureSize
            );
    }

    public override void Reset()
    {
        // _pass and _image are not cleared, but load reassigns both before they are used again.
        if(null != _effect)
        {
            _effect.Dispose();
            _effect = null;
        }

        if(null != _inputLayout)
        {
            _inputLayout.Dispose();
            _inputLayout = null;
        }
    }

    public override void Draw(
        Image2DElementResourceDirect3D112D resource,
        double alpha,
        CyteNo.TrendX.Math.Geometry2D.RotatedRect2D area
    )
    {
        var device = FragmentContext.D3d11Device;

        var srv = resource.Image.GetTexture(device);
        // A null view takes the brush path and returns before load, so an untextured image never
        // builds the effect.
        if(null == srv)
        {
            //
            //	drawだけ。
            //	輪郭線を出力しない。
            //
            var d2d_brush = FragmentContext.CreateSolidBrush(0x40808080);

            try
            {
                FragmentContext.FillRotatedRect(d2d_brush, area);
            }
            finally
            {
                if(d2d_brush != null)
                    (d2d_brush).Dispose();
            }
            return;
        }

        load();

        var context = FragmentContext.D3d11Context;

        this.FragmentContext.SetBlendMode(true);

        // The layout and the point-list topology are set only when SetGeometryMode returns true
        // for this type.
        if(FragmentContext.SetGeometryMode(GetType(), 0, true))
        {
            context.IA.InputLayout = _inputLayout;
            context.IA.PrimitiveTopology =
                Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.PointList;
        }

        // Set before Apply, which pushes the effect's variables to the context.
        _image.Resource = srv;

        _pass.Apply(0, context);
        var psb = 1u;
        // Maps room for one vertex; the pointer is valid only until the unmap below, so all writes
        // sit between them.
        var pv = FragmentContext.MapCommonVertexBuffer<RotatedRectVertex>(psb);
        unsafe
        {
            var p = (RotatedRectVertex*) pv.ToPointer();
            p->Origin = GeometryConverter.ToDirect3D(area.Origin);
            p->Size = GeometryConverter.ToDirect3D(area.Size);
            p->Angle = (float) area.Angle;
            p->Opacity = (float) alpha;
        }
        // Unmap's result is the draw's start vertex location, so the draw reads the vertex just
        // written.
        var pvb = FragmentContext.UnmapCommonVertexBuffer();
        context.Draw(psb, pvb);
    }
}
