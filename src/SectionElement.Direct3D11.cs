/*
 * Holds three Direct3D 11 drawing pieces. BoxOutlineDrawResource creates a RectDrawer for its
 * context on first use, forwards each rect draw to it and releases it when the resource is
 * destroyed. ElementRendererBase picks a renderer by feature level and activates the context
 * transform before every draw. PointBatchRenderer, used at feature level 10 and above, uploads
 * tracker entries in chunks into a point buffer and draws each chunk as a point list, scaled from
 * the viewport size. Its GPU objects load on the first draw and are rebuilt after
 * ReleaseResources.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Device = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice;
using Rect3D = CyteNo.TrendX.Math.Geometry3D.Rect3D;

sealed class BoxOutlineDrawResource : CyteNo.TrendX.VisualModel.Devices.Direct3D11.ElementDrawFragmentTypeResourceDirect3D11
{

    RectDrawer drawingFragment;
    /// <summary>
    /// Created on first use; DestroyResource nulls it so that a later Draw creates a fresh one.
    /// </summary>
    RectDrawer Fragment { get { return this.drawingFragment ?? (this.drawingFragment = RectDrawer.Create(this.Context)); } }

    internal void Draw(uint fillColor, uint lineColor, Rect3D rect)
    {
        this.Fragment.RenderRect(fillColor, lineColor, rect);
    }


    protected override void DestroyResource()
    {
        if (this.drawingFragment != null)
        {
            this.drawingFragment.ReleaseResources();
            this.drawingFragment = null;
        }
    }

}

abstract class ElementRendererBase : DrawerBase
{

    protected abstract void DrawPrimitives(TrackerImageResourceDirect3D11 images, DrawEntries.TrackerEntry[] entries);

    protected ElementRendererBase(ElementDrawFragmentContextDirect3D11 drawingContext) : base(drawingContext) { }

    public static ElementRendererBase Create(ElementDrawFragmentContextDirect3D11 drawingContext)
    {
        DeviceRenderContext renderContext = drawingContext.RenderContext;
        // Below feature level 10 the LowFeatureRenderer is returned; at 10 or higher the
        // PointBatchRenderer is returned.
        if (renderContext.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Ten)
        {
            return new LowFeatureRenderer(drawingContext);
        }
        else
        {
            return new PointBatchRenderer(drawingContext);
        }
    }

    /// <summary>
    /// The transform is activated before the subclass draws, so every renderer draws under it.
    /// </summary>
    public void Draw(TrackerImageResourceDirect3D11 images, DrawEntries.TrackerEntry[] entries)
    {
        this.Context.ActivateTransform();

        this.DrawPrimitives(images, entries);
    }

}

sealed class PointBatchRenderer : ElementRendererBase
{

    /// <summary>
    /// Capacity of the vertex buffer in entries and the chunk size used by DrawPrimitives; each
    /// entry becomes one point vertex.
    /// </summary>
    const int LinesCountInBuffer = 100;

    VertexBuffer<BatchVertex> lbuffer;
    ConstantBuffer<ViewConstants> tbuffer;
    InputLayout layout;

    Effect effect;
    EffectPass pass;

    public PointBatchRenderer(ElementDrawFragmentContextDirect3D11 drawingContext) : base(drawingContext) { }

    private void LoadBasicResource()
    {
        Device device = this.Context.D3d11Device;
        this.lbuffer = new VertexBuffer<BatchVertex>(device, LinesCountInBuffer, false, true);
    }

    private void LoadConstantBuffer()
    {
        Device device = this.Context.D3d11Device;
        this.tbuffer = new ConstantBuffer<ViewConstants>(device, true);
    }

    private void ReleaseBasicResource()
    {
        if (this.lbuffer != null)
        {
            this.lbuffer.Dispose();
            this.lbuffer = null;
        }
    }

    private void ReleaseConstantsBuffer()
    {
        if (this.tbuffer != null)
        {
            this.tbuffer.Dispose();
            this.tbuffer = null;
        }
    }

    /// <summary>
    /// Loads once, gated on effect being null. The images argument is read only on this first load:
    /// its shader view is bound here, and later calls keep that binding.
    /// </summary>
    private unsafe void InvalidateResource(TrackerImageResourceDirect3D11 images)
    {
        if (this.effect == null)
        {
            this.LoadBasicResource();
            this.LoadConstantBuffer();

            Device device = base.Device;
            Type type = this.GetType();
            string typeName = type.FullName;

            this.effect = ShaderUtility.CreateEffect(device, type, typeName, EffectFlags.None);
            this.pass = this.effect.Techniques[0].Passes[0];

            EffectConstantBuffer effectCBuffer0 = this.effect.ConstantBuffers[typeName];
            EffectConstantBuffer effectCBuffer1 = this.effect.ConstantBuffers[typeName];
            EffectShaderResourceVariable shaderResource = this.effect.Variables[typeName].AsShaderResource;

            effectCBuffer0.ConstantBuffer = base.Context.CommonConstantBuffer;
            effectCBuffer1.ConstantBuffer = this.tbuffer.Buffer;
            shaderResource.Resource = images.GetShaderView(device);

            this.effect.Optimize();

            InputElementDescription[] layoutDescription = new InputElementDescription[] 
            {
                new InputElementDescription() { SemanticName=typeName, Format=Format.R32G32B32Float, AlignedByteOffset=Direct3DConstants.AppendAlignedElement },
                new InputElementDescription() { SemanticName=typeName, Format=Format.R32G32B32Float, AlignedByteOffset=Direct3DConstants.AppendAlignedElement },
                new InputElementDescription() { SemanticName=typeName, Format=Format.R32UInt, AlignedByteOffset=Direct3DConstants.AppendAlignedElement },
            };

            PassDescription passDesc = this.pass.Description;
            this.layout = device.CreateInputLayout(layoutDescription, passDesc.IAInputSignature, passDesc.IAInputSignatureSize);
        }
    }

    /// <summary>
    /// Releases the effect, the layout and both buffers, leaving effect null so the next
    /// DrawPrimitives reloads all of them, buffers included.
    /// </summary>
    public override void ReleaseResources()
    {
        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }

        if (this.layout != null)
        {
            this.layout.Dispose();
            this.layout = null;
        }

        this.ReleaseConstantsBuffer();
        this.ReleaseBasicResource();
    }

    protected override unsafe void DrawPrimitives(TrackerImageResourceDirect3D11 images, DrawEntries.TrackerEntry[] entries)
    {
        this.InvalidateResource(images);

        DeviceRenderTargetContext renderTargetContext = base.Context.RenderTargetContext;
        DeviceContext deviceContext = base.ImmediateContext;

        // Scale turns a 10-pixel size into normalized device units, where the viewport spans 2
        // units per axis: for an 800 by 600 viewport that is 10 / 400 = 0.025 horizontally and 10
        // / 300 ≈ 0.033 vertically.
        float width = 10f, vwidth = renderTargetContext.ViewportWidth, vheight = renderTargetContext.ViewportHeight;
        Vector2 dim = new Vector2(width / (vwidth / 2), width / (vheight / 2));

        ViewConstants tvalue = new ViewConstants()
        {
            Scale = dim,
            ColorValue = (uint)CyteNo.TrendX.VisualModel.Elements.Standard.TrackerImages.bz,
        };
        // Uploaded once per call, before the chunk loop, so every chunk shares the same scale.
        this.tbuffer.SetData(deviceContext, tvalue);

        //  頂点バッファを作成
        VertexBuffer[] vBuffers = new VertexBuffer[] { this.lbuffer.Buffer };

        deviceContext.IA.SetVertexBuffers(0, vBuffers);
        deviceContext.IA.InputLayout = this.layout;
        deviceContext.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.PointList;
        this.pass.Apply(0, deviceContext);

        // Entries are sent in chunks of at most LinesCountInBuffer: 250 entries give chunks of
        // 100, 100 and 50, each mapped, filled and drawn in turn. An empty array draws nothing.
        int LinesCount = entries.Length;
        for (int index = 0; index < LinesCount; index += LinesCountInBuffer)
        {
            int length = Math.Min(LinesCount - index, LinesCountInBuffer);

            {
                // Each chunk is written from the buffer's start. Because length never exceeds
                // LinesCountInBuffer, the count lbuffer was created with, the writes stay inside
                // the buffer.
                void* mapped = this.lbuffer.Map(deviceContext, false).ToPointer();
                BatchVertex* ptr = (BatchVertex*)(mapped);

                for (int i = 0; i < length; i++)
                {
                    DrawEntries.TrackerEntry entry = entries[index + i];
                    ptr->StartPosition = entry.Position.ToDirect3D();
                    ptr->EndPosition = entry.Offset.ToDirect3D();
                    ptr->Color = (uint)entry.Tracker;
                    ptr++;
                }
                // Unmap must come before Draw so the device can read the written vertices.
                this.lbuffer.Unmap(deviceContext);
            }

            // Draws one point per entry; the start vertex is 0 because every chunk is written from
            // the buffer's start.
            deviceContext.Draw((uint)length, 0);
        }
    }

    /// <summary>
    /// One point vertex, made of two positions and a uint color, in the same order as the three
    /// elements of the input layout.
    /// </summary>
    struct BatchVertex
    {
        public Vector3 StartPosition;
        public Vector3 EndPosition;
        public uint Color;
    }

    /// <summary>
    /// The Vector2, the uint and the float pad together fill one 16-byte constant register.
    /// </summary>
    struct ViewConstants
    {
        public Vector2 Scale;
        public uint ColorValue;
        float pad0;
    }

}
