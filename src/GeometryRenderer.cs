/*
 * Draws a marker by selecting that marker type's slice of a shared line mesh and issuing one
 * indexed line-list draw, with position, size and color passed through a per-renderer constant
 * buffer. All marker meshes are packed into one vertex buffer and one index buffer, and a Batch
 * table indexed by marker type records where each mesh starts. Geometry, constant buffer, effect
 * and input layout are built lazily by the first DrawMarker call, with CreateShader creating the
 * first two before the effect. Reset disposes all of them, so the next draw rebuilds everything.
 */
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using d3d = CyteNo.TrendX.Graphics.Direct3D;

/// <summary>
/// マーカー形状のジオメトリを用いてマーカーを描画するネイティブ描画フラグメントを表します。
/// </summary>
internal sealed class GeometryRenderer : MarkerDrawer
{
    /// <summary>
    /// 頂点バッファです。
    /// </summary>
    private VertexBuffer<d3d.Vector2> vertexBuffer;

    /// <summary>
    /// インデックス バッファです。
    /// </summary>
    private IndexBuffer<ushort> indexBuffer;

    /// <summary>
    /// マーカーの種類ごとの描画範囲です。
    /// </summary>
    private Batch[] batches;

    /// <summary>
    /// 定数バッファです。
    /// </summary>
    private ConstantBuffer<ShaderConstants> constantBuffer;

    /// <summary>
    /// 入力レイアウトです。
    /// </summary>
    private InputLayout inputLayout;

    /// <summary>
    /// エフェクトです。
    /// </summary>
    private Effect effect;

    /// <summary>
    /// エフェクト パスです。
    /// </summary>
    private EffectPass effectPass;

    /// <summary>
    /// <see cref="GeometryRenderer"/> クラスの新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="context">描画フラグメント コンテキスト</param>
    public GeometryRenderer(ElementDrawFragmentContextDirect3D112D context)
        : base(context)
    {
    }

    /// <summary>
    /// ジオメトリリソースを確保します。
    /// </summary>
    private void CreateGeometry()
    {
        // Batches are assigned after both buffers are created, so a non-null table means the
        // buffers exist.
        if (this.batches != null)
        {
            return;
        }
        D3DDevice device = this.FragmentContext.D3d11Device;
        MarkerShapes.MarkerMesh[] meshes = MarkerShapes.GetAllMeshes();
        // Meshes are concatenated in GetAllMeshes order; indices stay local to each mesh, and the
        // batch's base vertex shifts them at draw time.
        d3d.Vector2[] geometryLines = meshes.SelectMany(geom => geom.Vertices).ToArray();
        ushort[] geometryIndices = meshes.SelectMany(geom => geom.Indices).ToArray();
        this.vertexBuffer = new VertexBuffer<d3d.Vector2>(device, geometryLines);
        this.indexBuffer = new IndexBuffer<ushort>(device, geometryIndices);
        this.batches = new Batch[meshes.Length];
        var cellIndex = 0;
        var indexIndex = 0;
        // Running totals give each batch its offsets. For example, a mesh with 4 vertices and 8
        // indices followed by one with 3 vertices and 6 indices gives batches (base vertex 0,
        // start 0, count 8) and (4, 8, 6).
        for (var i = 0; i < meshes.Length; i++)
        {
            var geom = meshes[i];
            var gc = geom.Vertices.Length;
            var gi = geom.Indices.Length;
            this.batches[i] = new Batch(cellIndex, indexIndex, gi);
            cellIndex += gc;
            indexIndex += gi;
        }
    }

    /// <summary>
    /// ジオメトリ情報リソースを開放します。
    /// </summary>
    private void DestroyGeometry()
    {
        if (this.vertexBuffer != null)
        {
            this.vertexBuffer.Dispose();
            this.vertexBuffer = null;
        }
        if (this.indexBuffer != null)
        {
            this.indexBuffer.Dispose();
            this.indexBuffer = null;
        }
        // Nulling batches is what lets CreateGeometry run again.
        this.batches = null;
    }

    /// <summary>
    /// 定数バッファを確保します。
    /// </summary>
    private void CreateConstantBuffer()
    {
        if (this.constantBuffer != null)
        {
            return;
        }
        D3DDevice device = this.FragmentContext.D3d11Device;
        this.constantBuffer = new ConstantBuffer<ShaderConstants>(device, true);
    }

    /// <summary>
    /// 定数バッファを開放します。
    /// </summary>
    private void DestroyConstantBuffer()
    {
        if (this.constantBuffer != null)
        {
            this.constantBuffer.Dispose();
            this.constantBuffer = null;
        }
    }

    /// <summary>
    /// シェーダーリソースを確保します。
    /// </summary>
    private void CreateShader()
    {
        if (this.effect != null)
        {
            return;
        }
        // Geometry and constant buffer are made before the effect, so once the effect exists
        // DrawMarker can rely on batches and buffers.
        this.CreateGeometry();
        this.CreateConstantBuffer();
        D3DDevice device = this.FragmentContext.D3d11Device;
        const int genericValue = 3;
        this.effect = ShaderUtility.CreateEffect(device, this.GetType(), @"res\shader\" + genericValue + @"\DrawArrowHead.fx", EffectFlags.None);
        this.effectPass = this.effect.Techniques[0].Passes[0];
        var effectConstantBuffer0 = this.effect.ConstantBuffers[genericValue + @"\DrawArrowHead.fx"];
        var effectConstantBuffer1 = this.effect.ConstantBuffers[genericValue + @"\DrawArrowHead.fx"];
        // The first effect buffer is bound to the context's shared common buffer, the second to
        // this renderer's own ShaderConstants buffer.
        effectConstantBuffer0.ConstantBuffer = this.FragmentContext.CommonConstantBuffer;
        effectConstantBuffer1.ConstantBuffer = this.constantBuffer.Buffer;
        this.effect.Optimize();
        // The single element reads two floats per vertex from input slot 1, the slot DrawMarker
        // binds the vertex buffer to.
        var elements = new InputElementDescription[1]
        {
            new InputElementDescription { SemanticName = genericValue + @"\DrawArrowHead.fx", Format = Format.R32G32Float, InputSlot = 1, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
        };
        this.inputLayout = device.CreateInputLayout(elements, this.effectPass.Description.IAInputSignature, this.effectPass.Description.IAInputSignatureSize);
    }

    /// <summary>
    /// リソースを解放します。
    /// </summary>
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
        // With the effect nulled and these disposed, the next CreateShader call recreates geometry
        // and constants too.
        this.DestroyConstantBuffer();
        this.DestroyGeometry();
    }

    /// <summary>
    /// マーカーを描画します。
    /// </summary>
    /// <param name="pen">ペン</param>
    /// <param name="type">マーカーの種類</param>
    /// <param name="position">マーカーの位置</param>
    /// <param name="width">描画の幅</param>
    /// <param name="height">描画の高さ</param>
    public override void DrawMarker(ElementPenDirect3D112D pen, MarkerType type, Vector2 position, double width, double height)
    {
        this.CreateShader();
        // The marker type's numeric value indexes the batch table, so enum values must follow the
        // mesh order from GetAllMeshes; values past the table end draw nothing.
        int index = (int)type;
        if (index >= this.batches.Length)
        {
            return;
        }
        Batch batch = this.batches[index];
        DeviceContext dx11Context = this.FragmentContext.D3d11Context;
        this.FragmentContext.SetBlendMode(pen);
        // Buffers, layout, topology and pass are rebound only when SetGeometryMode returns true;
        // otherwise the current bindings are used.
        if (this.FragmentContext.SetGeometryMode(this.GetType(), 0, null, false))
        {
            dx11Context.IA.SetVertexBuffers(1, new[] { this.vertexBuffer.Buffer });
            dx11Context.IA.IndexBuffer = this.indexBuffer.Buffer;
            dx11Context.IA.InputLayout = this.inputLayout;
            dx11Context.IA.PrimitiveTopology = PrimitiveTopology.LineList;
            this.effectPass.Apply(0, dx11Context);
        }
        d3d.Color color = d3d.ColorConverter.ToDirect3DColor(pen.ForegroundColor);
        ShaderConstants constants = new ShaderConstants();
        constants.Position = d3d.GeometryConverter.ToDirect3D(position);
        constants.Width = (float)width;
        constants.Height = (float)height;
        constants.Color = color;
        // Constants are written before every draw, so each marker needs its own DrawIndexed call.
        this.constantBuffer.SetData(dx11Context, constants);
        // Draws IndexCount indices starting at StartIndex, each offset by BaseVertex into the
        // shared vertex buffer.
        dx11Context.DrawIndexed(batch.IndexCount, batch.StartIndex, batch.BaseVertex);
    }

    /// <summary>
    /// マーカー1種類分の描画範囲を表します。
    /// </summary>
    private struct Batch
    {
        /// <summary>
        /// BaseVertex stays signed as DrawIndexed takes it, while start and count are stored as
        /// uint.
        /// </summary>
        public readonly int BaseVertex;
        public readonly uint StartIndex;
        public readonly uint IndexCount;

        internal Batch(int baseVertex, int startIndex, int indexCount)
        {
            this.BaseVertex = baseVertex;
            this.StartIndex = (uint)startIndex;
            this.IndexCount = (uint)indexCount;
        }
    }

    /// <summary>
    /// シェーダーの定数を表します。
    /// </summary>
    private struct ShaderConstants
    {
        /// <summary>
        /// Position, Width and Height fill the first 16 bytes ahead of Color, so field order
        /// matters for the shader's constant layout.
        /// </summary>
        public d3d.Vector2 Position;
        public float Width;
        public float Height;
        public d3d.Color Color;
    }
}
