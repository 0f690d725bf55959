/*
 * Draws a cursor overlay with Direct3D 11. A factory picks the implementation from the device
 * feature level. The shared base keeps one shader resource view for the most recent marker bitmap
 * and releases it together with the other device objects. EffectFragmentRenderer builds its
 * effect, passes, buffers and input layouts on the first draw. Each frame it writes one set of
 * constants, streams snap lines and then snap positions through fixed-size vertex buffers as point
 * lists in batches, and ends with a single-point edge pass. ReleaseResources drops every device
 * object, so the next draw rebuilds them.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using System.Windows.Media.Imaging;
using Direct3D = CyteNo.TrendX.Graphics.Direct3D;
using Geometry = CyteNo.TrendX.Math.Geometry;

/// <summary>
/// Base for cursor fragment renderers: subclasses implement DrawFragment and can call
/// GetOrCreateView to reuse one cached marker texture view across frames.
/// </summary>
internal abstract class FragmentRenderer2
{
    /// <summary>
    /// The view and the bitmap it was built from are kept as a pair, and textureSource decides
    /// whether the view can be reused.
    /// </summary>
    private ShaderResourceView textureResourceView;
    private BitmapSource textureSource;

    protected abstract void DrawFragment(ElementDrawFragmentContextDirect3D11 elementDrawFragmentContext);

    /// <summary>
    /// Devices below feature level 10.0 get CursorOverlayRenderer; feature level 10.0 and above get
    /// the effect-based EffectFragmentRenderer.
    /// </summary>
    public static FragmentRenderer2 Create(FeatureLevel featureLevel)
    {
        if (featureLevel < FeatureLevel.TenPointZero)
        {
            return new CursorOverlayRenderer();
        }
        else
        {
            return new EffectFragmentRenderer();
        }
    }

    /// <summary>
    /// Returns early when no view exists, so repeated calls do nothing extra.
    /// </summary>
    private void ReleaseTextureResourceView()
    {
        if (textureResourceView == null)
        {
            return;
        }

        textureResourceView.Dispose();
        textureResourceView = null;
    }

    /// <summary>
    /// Returns the cached view when the same bitmap object is passed again. Otherwise it releases
    /// the old view and builds a new one from a fresh texture. The Texture2D wrapper is disposed
    /// when the using block ends, so only the view is kept. textureSource is set before the texture
    /// is created. If creation throws, the view stays null, and the next call retries instead of
    /// returning a stale view.
    /// </summary>
    protected ShaderResourceView GetOrCreateView(ElementDrawFragmentContextDirect3D11 elementDrawFragmentContext, BitmapSource texture)
    {
        if (textureResourceView != null && textureSource == texture)
        {
            return textureResourceView;
        }

        ReleaseTextureResourceView();
        textureSource = texture;
        D3DDevice d3dDevice = elementDrawFragmentContext.D3d11Device;
        using (Texture2D d3dTexture = TextureUtility.CreateTexture(d3dDevice, texture, 1))
        {
            textureResourceView = d3dDevice.CreateShaderResourceView(d3dTexture);
        }

        return textureResourceView;
    }

    /// <summary>
    /// Public entry point for drawing; all per-frame work happens in the subclass.
    /// </summary>
    public void Render(ElementDrawFragmentContextDirect3D11 elementDrawFragmentContext)
    {
        DrawFragment(elementDrawFragmentContext);
    }

    /// <summary>
    /// EffectFragmentRenderer's override disposes its own objects first and then calls this to drop
    /// the cached texture view.
    /// </summary>
    public virtual void ReleaseResources()
    {
        ReleaseTextureResourceView();
    }
}

internal sealed class EffectFragmentRenderer
    : FragmentRenderer2
{
    /// <summary>
    /// Field order and sizes form the constant buffer layout the effect reads. Scale, Thickness and
    /// Padding fill one 16-byte block, and Position and Depth fill another, so reordering or
    /// resizing fields shifts what the shader sees.
    /// </summary>
    private struct ShaderConstants
    {
        public Direct3D.Color Color;
        public Direct3D.Matrix Transform;
        public Direct3D.Matrix Projection;
        public Direct3D.Vector2 Scale;
        public float Thickness;
        public float Padding;
        public Direct3D.Vector3 Position;
        public float Depth;
    }

    /// <summary>
    /// Vertex capacity of each buffer per batch. Longer arrays are drawn in several Map/Draw
    /// rounds; for example, 80 snap lines draw as 36, 36 and then 8.
    /// </summary>
    private const int cursorGridLinesVertexBufferSize = 36;
    private const int cursorTextureVertexBufferSize = 50;

    private VertexBuffer<Direct3D.Vector4> cursorGridLinesVertexBuffer;
    private VertexBuffer<Direct3D.Vector3> cursorTextureVertexBuffer;
    /// <summary>
    /// Written once per DrawFragment call and bound to the effect's pixel constant buffer slot.
    /// </summary>
    private ConstantBuffer<ShaderConstants> cursorConstantBuffer;

    private Effect cursorEffect;

    private EffectPass cursorGridLinesGeometryLinePass;
    private EffectPass cursorTexturePass;

    private EffectPass cursorEdgePass;

    private InputLayout cursorGridLinesGeometryLinePassInputLayout;
    private InputLayout cursorTexturePassInputLayout;

    private EffectShaderResourceVariable cursorTextureVariable;

    /// <summary>
    /// Builds everything lazily on the first draw. cursorEffect serves as the built flag, so once
    /// ReleaseResources sets it to null, the next draw rebuilds every object here.
    /// </summary>
    private void CreateResources(ElementDrawFragmentContextDirect3D11 elementDrawFragmentContext)
    {
        if ((cursorEffect != null))
        {
            return;
        }

        D3DDevice d3dDevice = elementDrawFragmentContext.D3d11Device;
        cursorGridLinesVertexBuffer = new VertexBuffer<Direct3D.Vector4>(d3dDevice, cursorGridLinesVertexBufferSize, false, true);
        cursorTextureVertexBuffer = new VertexBuffer<Direct3D.Vector3>(d3dDevice, cursorTextureVertexBufferSize, false, true);
        cursorConstantBuffer = new ConstantBuffer<ShaderConstants>(d3dDevice, true);

        Type type = GetType();
        string resourceName = "EFFECT_RESOURCE_NAME";
        cursorEffect = ShaderUtility.CreateEffect(d3dDevice, type, resourceName, EffectFlags.None);
        // Technique 0 must list its passes in this order: grid lines, texture, then edge.
        cursorGridLinesGeometryLinePass = cursorEffect.Techniques[0].Passes[0];
        cursorTexturePass = cursorEffect.Techniques[0].Passes[1];
        cursorEdgePass = cursorEffect.Techniques[0].Passes[2];

        // The vertex slot uses the context's shared CommonConstantBuffer. This class does not own
        // it, so ReleaseResources does not dispose it.
        EffectConstantBuffer vertexShaderConstantBuffer =
            cursorEffect.ConstantBuffers["VERTEX_CONSTANT_BUFFER"];
        vertexShaderConstantBuffer.ConstantBuffer = elementDrawFragmentContext.CommonConstantBuffer;

        EffectConstantBuffer pixelShaderConstantBuffer =
            cursorEffect.ConstantBuffers["PIXEL_CONSTANT_BUFFER"];
        // The pixel slot uses this renderer's own buffer, which DrawFragment refills each frame.
        pixelShaderConstantBuffer.ConstantBuffer = cursorConstantBuffer.Buffer;

        cursorTextureVariable =
            cursorEffect.Variables["TEXTURE_VARIABLE"]
                .AsShaderResource;

        cursorEffect.Optimize();

        PassDescription gridLinesPassDescription = cursorGridLinesGeometryLinePass.Description;
        PassDescription texturePassDescription = cursorTexturePass.Description;

        // Each layout is checked against its pass's input signature. The single element must match
        // the vertex type written later: a Vector4 holding the line origin in xy and its direction
        // in zw.
        cursorGridLinesGeometryLinePassInputLayout =
            d3dDevice.CreateInputLayout(
                new[]
                {
                    new InputElementDescription{
                        SemanticName = "GRID_LINE_SEMANTIC",
                        Format = Format.R32G32B32A32Float,
                        AlignedByteOffset = Direct3DConstants.AppendAlignedElement
                    }
                },
                gridLinesPassDescription.IAInputSignature,
                gridLinesPassDescription.IAInputSignatureSize
                );

        // One three-float element per vertex, matching the Vector3 snap positions copied into
        // cursorTextureVertexBuffer.
        cursorTexturePassInputLayout =
            d3dDevice.CreateInputLayout(
                new[]
                {
                    new InputElementDescription{
                        SemanticName = "TEXTURE_SEMANTIC",
                        Format = Format.R32G32B32Float,
                        AlignedByteOffset = Direct3DConstants.AppendAlignedElement
                    }
                },
                texturePassDescription.IAInputSignature,
                texturePassDescription.IAInputSignatureSize
                );
    }

    /// <summary>
    /// Each object is null-checked and then set to null, so a second release does nothing. The next
    /// draw recreates everything through CreateResources.
    /// </summary>
    public override void ReleaseResources()
    {
        if (cursorGridLinesGeometryLinePassInputLayout != null)
        {
            cursorGridLinesGeometryLinePassInputLayout.Dispose();
            cursorGridLinesGeometryLinePassInputLayout = null;
        }

        if (cursorTexturePassInputLayout != null)
        {
            cursorTexturePassInputLayout.Dispose();
            cursorTexturePassInputLayout = null;
        }

        if (cursorEffect != null)
        {
            cursorEffect.Dispose();
            cursorEffect = null;
        }

        if (cursorConstantBuffer != null)
        {
            cursorConstantBuffer.Dispose();
            cursorConstantBuffer = null;
        }

        if (cursorGridLinesVertexBuffer != null)
        {
            cursorGridLinesVertexBuffer.Dispose();
            cursorGridLinesVertexBuffer = null;
        }

        if (cursorTextureVertexBuffer != null)
        {
            cursorTextureVertexBuffer.Dispose();
            cursorTextureVertexBuffer = null;
        }

        base.ReleaseResources();
    }

    protected override unsafe void DrawFragment(ElementDrawFragmentContextDirect3D11 elementDrawFragmentContext)
    {
        // Does nothing after the first call until the resources are released.
        CreateResources(elementDrawFragmentContext);

        DeviceRenderTargetContext deviceRenderTargetContext = elementDrawFragmentContext.RenderTargetContext;
        DeviceContext d3dDeviceContext = elementDrawFragmentContext.D3d11Context;

        SnapOverlay cursorSource = elementDrawFragmentContext.SystemCursorSource;

        // Converts 7.5 pixels into normalized device units, which span 2 across the viewport. A
        // width of 1500 gives 7.5 / 750 = 0.01. The division is done in float, so a zero-sized
        // viewport gives infinity rather than an exception.
        Direct3D.Vector2 cursorAntiAliasSize =
            new Direct3D.Vector2(
                7.5f / (deviceRenderTargetContext.ViewportWidth / 2),
                7.5f / (deviceRenderTargetContext.ViewportHeight / 2)
                );

        // 定数
        ShaderConstants cursorProperty = new ShaderConstants
        {
            Color = ColorConverter.ToDirect3DColor(cursorSource.id),
            Transform = GeometryConverter.ToDirect3D(cursorSource.WorldMatrix),
            Projection = GeometryConverter.ToDirect3D(cursorSource.SnapPositionsMatrix),
            Scale = cursorAntiAliasSize,
            Position = GeometryConverter.ToDirect3D(cursorSource.SystemPosition),
            Depth = (float)cursorSource.MarkerSize
        };

        // Written once before all three passes, so grid lines, markers and edge all read the same
        // constants.
        cursorConstantBuffer.SetData(d3dDeviceContext, cursorProperty);

        // カーソル線
        if (cursorSource.SnapLines != null)
        {
            d3dDeviceContext.IA.SetVertexBuffers(0, new[] { cursorGridLinesVertexBuffer.Buffer });
            d3dDeviceContext.IA.InputLayout = cursorGridLinesGeometryLinePassInputLayout;
            // Each Vector4 vertex is a single point, so one point is drawn per snap line.
            d3dDeviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;

            // Applied after the input assembler state is set and before any Draw in this section.
            cursorGridLinesGeometryLinePass.Apply(0, d3dDeviceContext);

            Line2D[] cursorGridLines = cursorSource.SnapLines;
            int cursorGridLineCount = cursorGridLines.Length;

            int index = 0;
            while (index < cursorGridLineCount)
            {
                // The batch size is clamped to the buffer capacity of 36 vertices.
                int subdivTotalCount = Math.Min(cursorGridLineCount - index, cursorGridLinesVertexBufferSize);
                // The whole buffer is rewritten each batch, and Unmap must come before the Draw
                // that reads it.
                IntPtr vertexBufferPointer = cursorGridLinesVertexBuffer.Map(d3dDeviceContext, false);

                Direct3D.Vector4* cursorGridLinesVertices = (Direct3D.Vector4*)vertexBufferPointer.ToPointer();
                int subdivCount = 0;

                while (subdivCount < subdivTotalCount)
                {
                    Line2D line = cursorGridLines[index + subdivCount];
                    Direct3D.Vector2 origin = GeometryConverter.ToDirect3D(line.Origin);
                    Direct3D.Vector2 direction = GeometryConverter.ToDirect3D(line.Vector);

                    *cursorGridLinesVertices = new Direct3D.Vector4(origin.X, origin.Y, direction.X, direction.Y);

                    ++cursorGridLinesVertices;
                    ++subdivCount;
                }

                cursorGridLinesVertexBuffer.Unmap(d3dDeviceContext);
                // The vertex count drawn equals the number of vertices written in this batch, so
                // unused slots left from earlier batches are never drawn.
                d3dDeviceContext.Draw((uint)subdivTotalCount, 0);

                index += subdivTotalCount;
            }
        }

        // カーソルテクスチャ
        if (cursorSource.SnapPositions != null)
        {
            d3dDeviceContext.IA.SetVertexBuffers(0, new[] { cursorTextureVertexBuffer.Buffer });
            // The view is reused across frames as long as MarkerBitmap returns the same bitmap
            // object.
            cursorTextureVariable.Resource = GetOrCreateView(elementDrawFragmentContext, cursorSource.MarkerBitmap);
            d3dDeviceContext.IA.InputLayout = cursorTexturePassInputLayout;
            d3dDeviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;

            cursorTexturePass.Apply(0, d3dDeviceContext);

            Geometry.Vector3[] textureTriangles = cursorSource.SnapPositions;
            int textureTriangleCount = textureTriangles.Length;

            int index = 0;
            while (index < textureTriangleCount)
            {
                // Same batching as the lines, with capacity 50: for example, 120 positions draw as
                // 50, 50 and then 20.
                int subdivTotalCount = Math.Min(textureTriangleCount - index, cursorTextureVertexBufferSize);
                IntPtr vertexBufferPointer = cursorTextureVertexBuffer.Map(d3dDeviceContext, false);

                Direct3D.Vector3* cursorTextureVertices = (Direct3D.Vector3*)vertexBufferPointer.ToPointer();
                int subdivCount = 0;

                while (subdivCount < subdivTotalCount)
                {
                    *cursorTextureVertices =
                        GeometryConverter.ToDirect3D(textureTriangles[index + subdivCount]);

                    ++cursorTextureVertices;
                    ++subdivCount;
                }

                cursorTextureVertexBuffer.Unmap(d3dDeviceContext);
                d3dDeviceContext.Draw((uint)subdivTotalCount, 0);

                index += subdivTotalCount;
            }
        }

        // カーソルエッジ
        {
            // With no input layout, the single vertex carries no attributes. This pass runs every
            // frame, even when SnapLines and SnapPositions are both null.
            d3dDeviceContext.IA.InputLayout = null;
            d3dDeviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;

            cursorEdgePass.Apply(0, d3dDeviceContext);

            d3dDeviceContext.Draw(1, 0);
        }
    }
}
