/*
 * Draws terminals on the GPU by writing one point vertex per terminal into the context's shared
 * vertex buffer and drawing it with a pass of the effect loaded from geometryshapes.fx. Init
 * creates the effect, binds its "Common" constant buffer to the context's shared one and builds
 * the input layout, running once until Reset disposes them. The pen overload sets the pen's blend
 * mode and picks the mirrored or normal pass. The penless overload writes a zero color and uses
 * the third pass.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;

/// <summary>シェーダーベースの描画フラグメントの実装を表します。</summary>
internal sealed class PointDrawFragment : TerminalDrawFragment
{
    private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputLayout m_inputLayout;
    private Effect m_effect;
    /// <summary>
    /// The three passes come from the first technique at indices 0, 1 and 2, the same numbers the
    /// draw methods hand to SetGeometryMode.
    /// </summary>
    private EffectPass m_normalPass, m_mirroredPass, m_plainPass;
    /// <summary>新しいインスタンスを初期化します。</summary>
    /// <param name="device">
    /// この描画図形フラグメント実装を保有する
    /// <see cref="ElementDrawFragmentContextDirect3D112D"/> 。
    /// </param>
    public PointDrawFragment(ElementDrawFragmentContextDirect3D112D device)
        : base(device)
    { }
    /// <summary>
    /// Only m_effect marks initialization, so Reset must clear it for Init to rebuild the effect
    /// and the layout.
    /// </summary>
    private void Init()
    {
        if (m_effect != null) // already initialized.
            return;
        var d3d11Device = FragmentContext.D3d11Device;
        m_effect = ShaderUtility.CreateEffect(d3d11Device,
            GetType(), @"geometryshapes.fx", EffectFlags.None);
        m_normalPass = m_effect.Techniques[0].Passes[0];
        m_mirroredPass = m_effect.Techniques[0].Passes[1];
        m_plainPass = m_effect.Techniques[0].Passes[2];
        var cbPerFrame = m_effect.ConstantBuffers["Common"];
        cbPerFrame.ConstantBuffer = FragmentContext.CommonConstantBuffer;
        m_effect.Optimize();
        // Appended offsets make the shader read these elements in order: 4 + 16 + 4 = 24 bytes per
        // vertex by their formats. PointVertex must keep a matching field order for the shader to
        // see the values written below.
        var vertexDescription = new[]
        {
            new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputElementDescription
            {                      
                SemanticName = "SV_POSITION",
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32UInt,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
            new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputElementDescription
            {                      
                SemanticName = "COLOR",
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32G32B32A32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
            new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputElementDescription
            {                      
                SemanticName = "SIZE",
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.B8G8R8A8UNorm,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
        };
        // The layout is checked against the normal pass's input signature only, then reused for
        // all three passes.
        var pp = m_normalPass.Description;
        m_inputLayout = d3d11Device.CreateInputLayout(vertexDescription, pp.IAInputSignature, pp.IAInputSignatureSize);
    }
    /// <summary>
    /// リソースを解放します。
    /// </summary>
    public override void Reset()
    {
        // Both objects are disposed and nulled, so a later draw runs Init again from scratch.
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
    }
    /// <summary>
    /// 端点型を指定して、端点を描画します。
    /// </summary>
    /// <param name="penInfo">描画に使用するペン。</param>
    /// <param name="terminalType">端点型。</param>
    /// <param name="position">端点の中心位置。</param>
    /// <param name="blushWidth">筆の幅。</param>
    /// <param name="angle">傾斜角度。ラジアン。</param>
    public unsafe override void DrawTerminal(ElementPenDirect3D112D penInfo, TerminalType terminalType, Vector2 position, double blushWidth, double angle)
    {
        Init();
        uint color = penInfo.ForegroundColor;
        const uint pointsPerFig = 1;
        // Exactly one vertex is mapped. Its pointer is used only until UnmapCommonVertexBuffer, so
        // every field is written before that call.
        var pMemory = FragmentContext.MapCommonVertexBuffer<PointVertex>(pointsPerFig);
        var points = (PointVertex*)pMemory.ToPointer();
        points[0].TerminalType = (uint)terminalType;
        points[0].Position = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter.ToDirect3D(position);
        // Width and angle are narrowed from double to float for the vertex.
        points[0].Scale = (float)blushWidth;
        points[0].Rotation = (float)angle;
        points[0].Color = color;
        // This return value becomes Draw's second argument, which in Direct3D 11 is the start
        // vertex location.
        var pointCount = FragmentContext.UnmapCommonVertexBuffer();
        var d3d11Context = FragmentContext.D3d11Context;
        // Only this overload sets the blend mode, and it takes it from the pen.
        FragmentContext.SetBlendMode(penInfo);
        var type = GetType();
        if (TerminalShapes.IsMirroredAt(terminalType))
        {
            // Layout, point-list topology and pass are bound only when SetGeometryMode returns
            // true. Draw below is issued either way, with whatever state the context holds.
            if (FragmentContext.SetGeometryMode(type, 1, true, null))
            {
                d3d11Context.IA.InputLayout = m_inputLayout;
                d3d11Context.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.PointList;
                m_mirroredPass.Apply(0, d3d11Context);
            }
        }
        else
        {
            if (FragmentContext.SetGeometryMode(type, 0, true, null))
            {
                d3d11Context.IA.InputLayout = m_inputLayout;
                d3d11Context.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.PointList;
                m_normalPass.Apply(0, d3d11Context);
            }
        }
        d3d11Context.Draw(pointsPerFig, pointCount);
    }
    /// <summary>
    /// 端点型を指定して、端点を描画します。
    /// </summary>
    /// <param name="terminalType">端点型。</param>
    /// <param name="position">端点の中心位置。</param>
    /// <param name="blushWidth">筆の幅。</param>
    /// <param name="angle">傾斜角度。ラジアン。</param>
    public unsafe override void DrawTerminal(TerminalType terminalType, Vector2 position, double blushWidth, double angle)
    {
        const uint pointsPerFig = 1;
        Init();
        var pMemory = FragmentContext.MapCommonVertexBuffer<PointVertex>(pointsPerFig);
        var points = (PointVertex*)pMemory.ToPointer();
        points[0].TerminalType = (uint)terminalType;
        points[0].Position = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter.ToDirect3D(position);
        points[0].Scale = (float)blushWidth;
        points[0].Rotation = (float)angle;
        // With no pen the color is zero, pass 2 is chosen and no blend mode is set here.
        points[0].Color = 0;
        var pointCount = FragmentContext.UnmapCommonVertexBuffer();
        var d3d11Context = FragmentContext.D3d11Context;
        if (FragmentContext.SetGeometryMode(GetType(), 2, true, null))
        {
            d3d11Context.IA.InputLayout = m_inputLayout;
            d3d11Context.IA.PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.PointList;
            m_plainPass.Apply(0, d3d11Context);
        }
        d3d11Context.Draw(pointsPerFig, pointCount);
    }
    private struct PointVertex
    {
        public uint TerminalType;
        public CyteNo.TrendX.Graphics.Direct3D.Vector2 Position;
        public float Scale;
        public float Rotation;
        
        public uint Color; // dword
        /// <summary>
        /// These private fields are never written here but still count in the struct's size.
        /// </summary>
        private float d2_0;
        private float d2_1;
        private float d2_2;
    }
}
