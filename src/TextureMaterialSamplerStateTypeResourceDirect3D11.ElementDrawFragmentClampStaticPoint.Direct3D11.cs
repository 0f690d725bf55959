/*
 * Draws one textured quad through a Direct3D 11 effect. LoadResourceCore builds the effect, its
 * pass, variables and input layout on first use, and DrawTexturedQuad calls it first.
 * DrawTexturedQuad then builds a 2D texture transform, sets blend and geometry state, and binds
 * texture, matrix and sampler. It applies the pass, writes four vertices into the shared vertex
 * buffer and draws them as a triangle strip. Reset disposes the effect and layout, so the next
 * draw reloads them.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;
using D3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

internal sealed class TexturedQuadFragment : TileRendererBase
{
    /// <summary>
    /// Passed with this type to ShaderUtility.CreateEffect, and used as the lookup name for the
    /// constant buffer, the variables and every input semantic.
    /// </summary>
    static private readonly string vertexShaderCodeClampStaticPoint = "TextureMaterialSamplerStateTypeResourceDirect3D11.vertexShaderCodeClampStaticPoint";

    private InputLayout inputLayout;

    /// <summary>
    /// The pass and variables come from this effect and are fetched again whenever the effect is
    /// rebuilt.
    /// </summary>
    private Effect effect;
    private EffectPass effectPass;
    private EffectShaderResourceVariable textureVar;
    private EffectMatrixVariable transformVar;
    private EffectSamplerVariable samplerVar;

    public TexturedQuadFragment(ElementDrawFragmentContextDirect3D112D context)
        : base(context)
    { }

    private void LoadResourceCore()
    {
        // A null effect is the only reload trigger, so after Reset the next call rebuilds
        // everything.
        if (this.effect != null)
        {
            return;
        }

        D3DDevice device = this.DrawContext.D3d11Device;
        this.effect = ShaderUtility.CreateEffect(device, this.GetType(), vertexShaderCodeClampStaticPoint, EffectFlags.None);
        {
            {
                this.effectPass = this.effect.Techniques[0].Passes[0];

                {
                    EffectConstantBuffer varCBuffer = this.effect.ConstantBuffers[vertexShaderCodeClampStaticPoint];
                    // Binds the draw context's shared constant buffer, so values written there
                    // reach this effect.
                    varCBuffer.ConstantBuffer = this.DrawContext.CommonConstantBuffer;

                    this.textureVar = this.effect.Variables[vertexShaderCodeClampStaticPoint].AsShaderResource;
                    this.transformVar = this.effect.Variables[vertexShaderCodeClampStaticPoint].AsMatrix;
                    this.samplerVar = this.effect.Variables[vertexShaderCodeClampStaticPoint].AsSampler;
                }

                // Called only after every lookup by name has been done.
                this.effect.Optimize();
            }

            // Elements are appended in Vertex field order: 8 bytes of position, flags read as four
            // 8-bit unsigned values, then scale. The four padding floats lie outside the layout.
            InputElementDescription[] inputArray = new InputElementDescription[3]
            {
                new InputElementDescription()
                {
                    SemanticName = vertexShaderCodeClampStaticPoint,
                    Format = Format.R32G32Float,
                    AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
                },

                new InputElementDescription()
                {
                    SemanticName = vertexShaderCodeClampStaticPoint,
                    Format = Format.R8G8B8A8UInt,
                    AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
                },

                new InputElementDescription()
                {
                    SemanticName = vertexShaderCodeClampStaticPoint,
                    Format = Format.R32Float,
                    AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
                },
            };
            PassDescription passDesc = this.effectPass.Description;
            // The layout is checked against the pass input signature, so the pass must be fetched
            // first.
            this.inputLayout = device.CreateInputLayout(inputArray, passDesc.IAInputSignature, passDesc.IAInputSignatureSize);
        }
    }

    public override void Reset()
    {
        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }

        if (this.inputLayout != null)
        {
            this.inputLayout.Dispose();
            this.inputLayout = null;
        }

        // Own resources are released before the base reset runs.
        base.Reset();
    }


    public override unsafe void
        DrawTexturedQuad(
            ShaderResourceView texture,
            Vector2 drawSize,
            double opacity,
            TextureTileType tileType,

            Vector2 textureSize,
            Vector2 textureRenderSize,
            double textureRenderAngle,

            Rect2D textureUseRect)
    {
        float[] texTransform;
        DeviceContext context;
        {
            #region >>> Matrix Calculating

            this.LoadResourceCore();

            // With translation in M31/M32 the factors apply left to right. Example with angle 0,
            // textureSize (10,10), textureRenderSize (100,50), drawSize (200,100): point (60,35)
            // goes to (50,25), then (100,-50), then (200,0), and finally (1,0).
            Matrix2D transform = Matrix2D.Translation(-textureSize);
            if (AngleType.IsTinyDirection(textureRenderAngle) == false)
            {
                transform *= Matrix2D.Rotation(-textureRenderAngle);
            }

            // Negating Y flips the vertical axis.
            transform *= Matrix2D.Scaling(drawSize.X / textureRenderSize.X, -drawSize.Y / textureRenderSize.Y)
                * Matrix2D.Translation(drawSize / 2)
                * Matrix2D.Scaling(1 / drawSize);

            // The 2D affine matrix is packed into a 4x4 array, with translation in the third row
            // and zeros elsewhere.
            texTransform = new float[16]
            {
                (float)transform.M11, (float)transform.M12, 0, 0,
                (float)transform.M21, (float)transform.M22, 0, 0,
                (float)transform.M31, (float)transform.M32, 0, 0,
                0, 0, 0, 0,
            };
            #endregion <<< Matrix Calculating

            context = this.DrawContext.D3d11Context;
            this.DrawContext.SetBlendMode(true);

            // Input layout and topology are set only when SetGeometryMode returns true.
            if (this.DrawContext.SetGeometryMode(this.GetType(), 0, true, null))
            {
                context.IA.InputLayout = this.inputLayout;
                context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
            }
        }

        this.textureVar.Resource = texture;
        this.transformVar.Matrix = texTransform;

        SamplerState sampler = GetSampler(tileType);
        this.samplerVar.SetSampler(0, sampler);

        // Applied after texture, matrix and sampler are set, so the pass uses their current
        // values.
        this.effectPass.Apply(0u, context);


        #region >>> Draw

        D3DVector2 textureUseRect_Origin = GeometryConverter.ToDirect3D(textureUseRect.Origin);
        D3DVector2 textureUseRect_Size = GeometryConverter.ToDirect3D(textureUseRect.Size);

        // Corners go in strip order: top-left, top-right, bottom-left, bottom-right. For origin
        // (0,0) and size (1,1) this gives (0,0), (1,0), (0,1), (1,1), which forms two triangles.
        D3DVector2 stLeft = textureUseRect_Origin;
        D3DVector2 stRight = textureUseRect_Origin;
        D3DVector2 spLeft = textureUseRect_Origin;
        D3DVector2 spRight = textureUseRect_Origin;

        //(st) stLeft -> stRight
        //   |
        //   V
        //(sp) spLeft -> spRight
        stRight.X += textureUseRect_Size.X;
        spLeft.Y += textureUseRect_Size.Y;
        spRight += textureUseRect_Size;

        uint vertexCount = 4;
        // The mapped space holds vertexCount Vertex entries. All four are written before the
        // buffer is unmapped.
        IntPtr mappedPtr = this.DrawContext.MapCommonVertexBuffer<Vertex>(vertexCount);
        {
            Vertex* vertices = (Vertex*)(mappedPtr.ToPointer());
            Vertex vertex = new Vertex();
            {
                // Flags are 1 only for Tile, and opacity travels in scale. Both are identical for
                // all four vertices.
                vertex.flags = unchecked((uint)((tileType == TextureTileType.Tile) ? 1 : 0));
                vertex.scale = unchecked((float)opacity);

                vertex.Position = stLeft;
                *vertices++ = vertex;

                vertex.Position = stRight;
                *vertices++ = vertex;

                vertex.Position = spLeft;
                *vertices++ = vertex;

                vertex.Position = spRight;
                *vertices = vertex;
            }
        }
        // The value returned here is Draw's start vertex location, so the draw reads the vertices
        // just written.
        uint resultVertexCount = this.DrawContext.UnmapCommonVertexBuffer();

        context.Draw(vertexCount, resultVertexCount);
        #endregion <<< Draw
    }

    /// <summary>
    /// Position, flags and scale take 16 bytes, and the four padding floats bring the struct to 32
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct Vertex
    {
        public D3DVector2 Position;
        public uint flags;
        public float scale;
        private float _dummyUnused0;
        private float _dummyUnused1;
        private float _dummyUnused2;
        private float _dummyUnused3;
    }
}
