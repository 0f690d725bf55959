/*
 * Draws 2D line segments with Direct3D 11 by writing one point vertex per line into a mapped
 * vertex buffer and issuing a point-list draw through a dashed-line effect. Both Draw overloads
 * first call Assure_Effect, which lazily loads the effect, binds the shared constant buffer and
 * dash-style texture, and builds the input layout. ReleaseResources disposes the effect and layout
 * so that the next draw rebuilds them. Each draw maps vertices, fills LineVertex records, unmaps
 * to get the start offset and draws from it, so every MapVertices call is paired with an
 * UnmapVertices call.
 */
using System;
using D = Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using DGI = Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using G = CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

internal sealed class Direct3D11LineDrawer : GeometryDrawerBase2,
    IGeometryDrawer,
    GeometryDrawerBase
{
    private D.InputLayout mInputLayout;
    private Effect mEffect;
    /// <summary>
    /// First pass of the first technique, taken from mEffect and reassigned whenever the effect is
    /// rebuilt; it is not disposed separately.
    /// </summary>
    private EffectPass mEffectPass;
    public Direct3D11LineDrawer(GeometryDrawers AOwner) : base(AOwner)
    {
    }

    /// <summary>
    /// Only mEffect is checked, so a call after ReleaseResources recreates the effect, the pass and
    /// the input layout together.
    /// </summary>
    private void Assure_Effect()
    {
        if (mEffect != null) return;

        DeviceRenderContext RenderContext = this.RenderContext;
        D.D3DDevice Device = FragmentContext.D3d11Device;
        mEffect = ShaderUtility.CreateEffect(Device, GetType(), "#ML_Resources:TrendX/DashedLine.fxo", EffectFlags.None);
        mEffectPass = mEffect.Techniques[0].Passes[0];
        var ConstantBufferUsage = mEffect.ConstantBuffers["ElementConstants"];
        var PatternVariable = mEffect.Variables["PatternTexture"].AsShaderResource;
        // The effect's ElementConstants buffer is pointed at the drawer's shared ConstantBuffer
        // and the pattern texture at the render context's dash texture before Optimize is called.
        ConstantBufferUsage.ConstantBuffer = ConstantBuffer;
        PatternVariable.Resource = RenderContext.DashStyleTexture;
        mEffect.Optimize();

        // Every element uses AppendAlignedElement, so each one starts right after the previous
        // one; the layout is checked against the pass's input signature when it is created below.
        D.InputElementDescription[] InputElements = new D.InputElementDescription[5];
        InputElements[0] = new D.InputElementDescription
        {
            SemanticName = "Origin",
            SemanticIndex = 0,
            Format = DGI.Format.R32G32B32A32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
        };
        InputElements[1] = new D.InputElementDescription
        {
            SemanticName = "Origin",
            SemanticIndex = 1,
            Format = DGI.Format.R32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
        };
        InputElements[2] = new D.InputElementDescription
        {
            SemanticName = "Vector",
            Format = DGI.Format.R32G32Float,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
        };
        InputElements[3] = new D.InputElementDescription
        {
            SemanticName = "Color",
            SemanticIndex = 0,
            Format = DGI.Format.B8G8R8A8UNorm,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
        };
        InputElements[4] = new D.InputElementDescription
        {
            SemanticName = "Color",
            SemanticIndex = 1,
            Format = DGI.Format.B8G8R8A8UNorm,
            AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
        };
        mInputLayout = Device.CreateInputLayout(InputElements, mEffectPass.Description.IAInputSignature, mEffectPass.Description.IAInputSignatureSize);
    }

    /// <summary>
    /// Each resource is set to null after disposal, so repeated calls do nothing more and the next
    /// draw recreates both.
    /// </summary>
    public override void ReleaseResources()
    {
        if (mEffect != null)
        {
            mEffect.Dispose();
            mEffect = null;
        }

        if (mInputLayout != null)
        {
            mInputLayout.Dispose();
            mInputLayout = null;
        }
    }

    unsafe void IGeometryDrawer.Draw(ElementPenDirect3D112D APen, Line2D ALine)
    {
        Assure_Effect();
        D.DeviceContext DeviceContext = FragmentContext.D3d11Context;
        SetBlendMode(APen);

        // The input layout, point-list topology and effect pass are bound only when ChangeStage
        // returns true.
        if (ChangeStage(RenderStage.Lines, true, null))
        {
            DeviceContext.IA.InputLayout = mInputLayout;
            DeviceContext.IA.PrimitiveTopology = D.PrimitiveTopology.PointList;
            mEffectPass.Apply(0, DeviceContext);
        }

        // The cached stroke style's origin becomes the dash texture coordinate for every vertex;
        // without a cached entry it falls back to zero.
        CachedEntry Cached = APen.GetCachedStrokeStyle(FragmentContext);
        Vector2 TexCoord;
        if (Cached != null)
            TexCoord = new Vector2(Cached.OriginX, Cached.OriginY);
        else
            TexCoord = Vector2.Zero;

        Vector2 Origin = GeometryConverter.ToDirect3D(ALine.Origin);
        Vector2 Vector = GeometryConverter.ToDirect3D(ALine.Vector);
        uint BackgroundColor = APen.BackgroundColor;
        uint ForegroundColor = APen.ForegroundColor;
        uint Count = 1;
        IntPtr VertexDataPtr = MapVertices<LineVertex>(Count);
        LineVertex* Vertex = (LineVertex*)VertexDataPtr.ToPointer();
        Vertex->Origin = Origin;
        Vertex->Vector = Vector;
        // A single line always starts its dash pattern at distance zero.
        Vertex->Distance = 0f;
        Vertex->TexCoord = TexCoord;
        Vertex->BackgroundColor = BackgroundColor;
        Vertex->ForegroundColor = ForegroundColor;
        // UnmapVertices returns the offset of the vertex just written, which Draw uses as its
        // first vertex.
        uint StartVertex = UnmapVertices();
        DeviceContext.Draw(Count, StartVertex);
    }

    unsafe void IGeometryDrawer.Draw(ElementPenDirect3D112D APen, Line2D[] ALines, bool AClosed)
    {
        // An empty array returns before any effect creation or state change.
        if (ALines.Length == 0) return;

        Assure_Effect();
        D.DeviceContext DeviceContext = FragmentContext.D3d11Context;
        SetBlendMode(APen);

        if (ChangeStage(RenderStage.Lines, true, null))
        {
            DeviceContext.IA.InputLayout = mInputLayout;
            DeviceContext.IA.PrimitiveTopology = D.PrimitiveTopology.PointList;
            mEffectPass.Apply(0, DeviceContext);
        }

        CachedEntry Cached = APen.GetCachedStrokeStyle(FragmentContext);
        Vector2 TexCoord;
        if (Cached != null)
            TexCoord = new Vector2(Cached.OriginX, Cached.OriginY);
        else
            TexCoord = Vector2.Zero;

        uint BackgroundColor = APen.BackgroundColor;
        uint ForegroundColor = APen.ForegroundColor;
        uint ACount = (uint)ALines.Length;
        // Lines are sent in batches of at most 1000 vertices, so for 2500 lines the loop maps
        // 1000, then 1000, then 500.
        uint LimitedLineCount = System.Math.Min(ACount, 1000u);
        // Running path distance, kept across batches so that dashes continue from one batch to the
        // next.
        double Length = 0;
        uint Start = 0;
        while (Start < ACount)
        {
            uint Count = System.Math.Min(ACount - Start, LimitedLineCount);
            IntPtr VertexDataPtr = MapVertices<LineVertex>(Count);
            LineVertex* Vertex = (LineVertex*)VertexDataPtr.ToPointer();
            for (int Index = 0; Index < Count; ++Index)
            {
                Line2D Line = ALines[Start + Index];
                G.Vector2 Origin = Line.Origin;
                G.Vector2 Vector = Line.Vector;
                Vertex->Origin = GeometryConverter.ToDirect3D(Origin);
                Vertex->Vector = GeometryConverter.ToDirect3D(Vector);
                // Each vertex gets the distance before its own line is added; for example, lines
                // of length 3 and 4 get distances 0 and 3.
                Vertex->Distance = (float)Length;
                Vertex->TexCoord = TexCoord;
                Vertex->BackgroundColor = BackgroundColor;
                Vertex->ForegroundColor = ForegroundColor;
                ++Vertex;
                // The distance grows only for closed shapes that have a cached stroke style;
                // otherwise every vertex stays at zero. The length comes from the unconverted
                // geometry vector.
                if (AClosed && Cached != null)
                    Length += Vector.Length;
            }

            uint StartVertex = UnmapVertices();
            DeviceContext.Draw(Count, StartVertex);
            Start += Count;
        }
    }

    /// <summary>
    /// One vertex per line, written through a pointer into the mapped buffer, so the field order
    /// and sizes set the bytes that the input layout reads.
    /// </summary>
    private struct LineVertex
    {
        public Vector2 Origin;
        public Vector2 Vector;
        public float Distance;
        public Vector2 TexCoord;
        public uint BackgroundColor;
        public uint ForegroundColor;
    }
}
