/*
 * Draws cursor overlays with Direct3D 11: a segment for each snap line, an image quad at each snap
 * position, and a crosshair. All three come from one shared vertex buffer of 2D points and one
 * effect with three passes. DrawFragment first creates the GPU resources through CreateResources
 * if they don't exist yet. It then fills the per-model constant buffer once from the context's
 * cursor source. Each shape is drawn with its own pass, input layout and topology, reading its own
 * slice of the vertex buffer by start index.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Direct3DColor = CyteNo.TrendX.Graphics.Direct3D.Color;
using GeometryVector4 = CyteNo.TrendX.Math.Geometry.Vector4;
using InputLayout = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputLayout;

internal sealed class CursorOverlayRenderer : FragmentRenderer2
{
    #region 静的変数

    // XY座標値の配列
    private static readonly sbyte[] coordinates =
    {
         0,  0,  1,  1,
         0,  0,  1,  0,
         0,  1,  1,  1,
        -1,  0,  1,  0,
         0, -1,  0,  1,
    };

    #endregion

    #region 変数

    /// <summary>
    /// Holds the coordinates table as ten Vector2 vertices. The line, marker and cross draws read
    /// them starting at indices 0, 2 and 6.
    /// </summary>
    private VertexBuffer<Vector2> vertexBuffer;
    private ConstantBuffer<CursorConstants> constantBuffer;
    private Effect effect;
    private EffectPass linePass;   // 直線カーソル
    private EffectPass markerPass; // マーカー
    private EffectPass crossPass;  // 十字線カーソル
    private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputLayout lineLayout;
    private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputLayout markerLayout;
    private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.InputLayout crossLayout;
    private EffectVectorVariable linePointVariable;           // 直線カーソルの座標値
    private EffectVectorVariable markerPointVariable;         // マーカーの座標値
    private EffectShaderResourceVariable markerImageVariable; // マーカー画像

    #endregion

    #region メソッド

    // リソースを生成します。
    private void CreateResources(ElementDrawFragmentContextDirect3D11 cxt)
    {
        // リソースが生成済みであるならここで処理を終了
        if (effect != null) return;
        // The early return above makes this run once per resource lifetime. ReleaseResources sets
        // effect back to null, which lets a later draw rebuild everything.
        D3DDevice device = cxt.D3d11Device;

        #region 変数

        // XY座標値を生成
        var values = new Vector2[coordinates.Length / 2];

        #endregion

        // XY座標値を設定
        for (int i = 0; i < values.Length; i++)
            values[i] = new Vector2(coordinates[i * 2 + 0], coordinates[i * 2 + 1]);

        // これらのリソースを生成
        vertexBuffer = new VertexBuffer<Vector2>(device, values);
        constantBuffer = new ConstantBuffer<CursorConstants>(device, true);
        // The passes below are looked up by position, so indices 0, 1 and 2 must match the pass
        // order in the effect's first technique.
        effect = ShaderUtility.CreateEffect(device, GetType(), "SystemCursorsD3D11.fx");

        // エフェクトパスを参照
        linePass = effect.Techniques[0].Passes[0];
        this.markerPass = effect.Techniques[0].Passes[1];
        this.crossPass = effect.Techniques[0].Passes[2];

        // コンスタントバッファを設定
        effect.ConstantBuffers["Common"].ConstantBuffer = cxt.CommonConstantBuffer;
        // Common comes from the context, while cbPerModel points at this renderer's own buffer.
        // SetData in DrawFragment then reaches the shader without rebinding.
        effect.ConstantBuffers["cbPerModel"].ConstantBuffer = constantBuffer.Buffer;

        // エフェクト変数を参照
        linePointVariable = effect.Variables["BasePoint"].AsVector;
        // Both point variables are looked up under the same name, BasePoint, so a write through
        // either sets the same effect variable.
        markerPointVariable = effect.Variables["BasePoint"].AsVector;
        this.markerImageVariable = effect.Variables["CursorImage"].AsShaderResource;

        // エフェクトを最適化
        effect.Optimize();

        // 各エフェクトパスに対する入力レイアウトの生成
        var inputLayout1 = new[]
        {
            new InputElementDescription { SemanticName = "POSITION", Format = Format.R32G32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },    // バーテックスバッファ
        };
        // The three element arrays are identical: one float2 POSITION per vertex, matching
        // Vector2. A layout is still made per pass because each is checked against that pass's own
        // input signature.
        var inputLayout2 = new[]
        {
            new InputElementDescription { SemanticName = "POSITION", Format = Format.R32G32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },    // バーテックスバッファ
        };
        var inputLayout3 = new[]
        {
            new InputElementDescription { SemanticName = "POSITION", Format = Format.R32G32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },    // バーテックスバッファ
        };

        // エフェクトパスディスクリプタを参照
        var desc1 = linePass.Description;
        var desc2 = this.markerPass.Description;
        var desc3 = this.crossPass.Description;

        // 入力レイアウト(IL:Input Layout)の生成
        this.lineLayout = device.CreateInputLayout(inputLayout1, desc1.IAInputSignature, desc1.IAInputSignatureSize);
        this.markerLayout = device.CreateInputLayout(inputLayout2, desc2.IAInputSignature, desc2.IAInputSignatureSize);
        this.crossLayout = device.CreateInputLayout(inputLayout3, desc3.IAInputSignature, desc3.IAInputSignatureSize);
    }

    // 使用するリソースを破棄します。
    public override void ReleaseResources()
    {
        #region リソースを破棄

        // 各種 Direct3D リソースを破棄
        if (lineLayout != null) lineLayout.Dispose();
        // Each field is nulled after disposal so a repeated call skips it. CreateResources tests
        // effect, so it will rebuild the full set.
        lineLayout = null;
        if (markerLayout != null) markerLayout.Dispose();
        markerLayout = null;
        if (crossLayout != null) crossLayout.Dispose();
        crossLayout = null;
        if (effect != null) effect.Dispose();
        effect = null;
        if (constantBuffer != null) constantBuffer.Dispose();
        constantBuffer = null;
        if (vertexBuffer != null) vertexBuffer.Dispose();
        vertexBuffer = null;

        #endregion

        // 基本メソッド呼び出し
        base.ReleaseResources();
    }

    // 描画します。
    protected override void DrawFragment(ElementDrawFragmentContextDirect3D11 cxt)
    {
        #region 変数

        // 描画に使う要素を参照
        var device = cxt.RenderTargetContext;
        var d3d11 = cxt.D3d11Context;
        var source = cxt.SystemCursorSource;
        // Gives 7.5 divided by half the viewport size on each axis. For example, an 800 by 600
        // viewport yields 0.01875 and 0.025, which are stored as PixelScale.
        var pxsz = new Vector2(
            7.5f / (device.ViewportWidth  / 2),
            7.5f / (device.ViewportHeight / 2));
        var buffer = new CursorConstants();

        #endregion

        // 各種リソースの生成
        CreateResources(cxt);

        // バーテックスバッファを設定
        d3d11.IA.SetVertexBuffers(0, new[] { vertexBuffer.Buffer });

        // コンスタントバッファのデータを設定
        buffer.Tint        = source.id.ToDirect3DColor();
        buffer.WorldMatrix = source.WorldMatrix.ToDirect3D();
        buffer.ViewMatrix  = source.SnapPositionsMatrix.ToDirect3D();
        buffer.PixelScale  = pxsz;
        buffer.Position    = source.SystemPosition.ToDirect3D();
        buffer.Thickness   = (float)source.MarkerSize;
        // This single write, made before any pass is applied, supplies tint, matrices, scale,
        // position and thickness to all three shape groups below.
        constantBuffer.SetData(d3d11, buffer);

        #region 直線カーソル

        // 直線カーソルの座標値配列が非 null であるなら
        if (source.SnapLines != null)
        {
            // 直線カーソルの座標値配列
            var lines = source.SnapLines;

            // 入力レイアウトおよび図形種別を設定
            d3d11.IA.InputLayout = this.lineLayout;
            d3d11.IA.PrimitiveTopology = PrimitiveTopology.LineStrip;

            // インデックス毎にカーソルを描画
            for (int i = 0; i < lines.Length; i++)
            {
                #region 変数

                // 直線カーソルを参照
                var line = lines[i];

                // カーソルの座標値および方向ベクトルを Direct3D 座標に変換
                var org = line.Origin.ToDirect3D();
                var vec = line.Vector.ToDirect3D();

                #endregion

                // 変数を設定して直線カーソルを描画
                linePointVariable.FloatVector = new Vector4(org.X, org.Y, vec.X, vec.Y);
                linePass.Apply(0, d3d11);
                // LineStrip with Draw(2, 0) gives one segment from (0,0) to (1,1). The line's
                // origin and vector reach the shader packed into BasePoint as x, y, vx, vy.
                d3d11.Draw(2, 0);
            }
        }

        #endregion

        #region マーカー

        // マーカーの座標値が非 null であるなら
        if (source.SnapPositions != null)
        {
            // 画像をセットして入力レイアウトおよび図形種別を設定
            this.markerImageVariable.Resource = GetOrCreateView(cxt, source.MarkerBitmap);
            d3d11.IA.InputLayout = this.markerLayout;
            d3d11.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;

            // 座標値毎にマーカーを描画
            foreach (var pos in source.SnapPositions.Select(pos => ((GeometryVector4)pos).ToDirect3D()))
            {
                // Each snap position is cast to the geometry Vector4 and converted, and the whole
                // vector becomes BasePoint for the pass applied next.
                markerPointVariable.FloatVector = pos;
                this.markerPass.Apply(0, d3d11);
                // TriangleStrip over vertices 2 to 5, which are (0,0), (1,0), (0,1) and (1,1),
                // forms one unit quad per marker.
                d3d11.Draw(4, 2);
            }
        }

        #endregion

        #region 十字線カーソル

        // 入力レイアウトおよび図形種別を設定して十字線カーソルを描画
        d3d11.IA.InputLayout = this.crossLayout;
        d3d11.IA.PrimitiveTopology = PrimitiveTopology.LineList;
        this.crossPass.Apply(0, d3d11);
        // The cross is drawn on every call, even when both snap collections are null. LineList
        // over vertices 6 to 9 gives two segments: (-1,0) to (1,0) and (0,-1) to (0,1).
        d3d11.Draw(4, 6);

        #endregion
    }

    #endregion

    #region 型

    // コンスタントバッファのデータ
    private struct CursorConstants
    {
        /// <summary>
        /// SetData copies this struct's bytes into cbPerModel, so field order and sizes must follow
        /// the effect's declaration.
        /// </summary>
        public Direct3DColor Tint;
        public Matrix WorldMatrix;
        public Matrix ViewMatrix;
        public Vector2 PixelScale;
        /// <summary>
        /// These two floats bring PixelScale's 8 bytes up to 16. Position and Thickness then share
        /// the next 16 bytes, as HLSL constant packing expects.
        /// </summary>
        public float PaddingA;
        public float PaddingB;
        public Vector3 Position;
        public float Thickness;
    }

    #endregion
}
