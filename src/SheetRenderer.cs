/*
 * Draws a sheet's print area and border with an effect that has a point pass and a sheet pass,
 * binding no vertex buffer or input layout. Draw creates the effect and constant buffer once, then
 * fills the constant buffer from the context's sheet source. It then runs the point pass, plus the
 * sheet pass only when the sheet is visible. Release disposes both resources and nulls them so the
 * next Draw rebuilds them.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Colors = System.Windows.Media.Colors;
using Direct3DColor = CyteNo.TrendX.Graphics.Direct3D.Color;

internal sealed class SheetRenderer : RendererBase
{
    #region 変数

    private ConstantBuffer<SheetConstants> constantBuffer;
    private Effect effect;
    private EffectPass pointPass;
    private EffectPass sheetPass;

    #endregion

    #region メソッド

    // リソースを生成します。
    private void CreateResources(ElementDrawFragmentContextDirect3D11 cxt)
    {
        // リソースが生成済みであるならここで処理を終了
        if (effect != null) return;
        var device = cxt.D3d11Device;

        // これらのリソースを生成
        constantBuffer = new ConstantBuffer<SheetConstants>(device, true);
        effect = ShaderUtility.CreateEffect(device, GetType(), "SystemCursorsGeo.fx");

        // エフェクトパスを参照
        pointPass = effect.Techniques[0].Passes[0];
        sheetPass = effect.Techniques[0].Passes[1];

        // コンスタントバッファを設定
        effect.ConstantBuffers["Common"].ConstantBuffer = cxt.CommonConstantBuffer;
        effect.ConstantBuffers["cbPerModel"].ConstantBuffer = constantBuffer.Buffer;

        // エフェクトを最適化
        effect.Optimize();
    }

    protected override void Draw(ElementDrawFragmentContextDirect3D11 cxt)
    {
        #region 変数

        // シートを参照
        var device = cxt.D3d11Context;
        var source = cxt.SheetSource;

        // 表示状態に応じて頂点数と色を決定
        var count = source.IsVisible ? 2u : 1u;
        // Count is 2 vertices when visible and 1 otherwise. When not visible, the border is also
        // white, matching the fill.
        var fillColor = Colors.White;
        var borderColor = source.IsVisible ? Colors.LightGray : Colors.White;

        #endregion

        // 各種リソースの生成
        CreateResources(cxt);

        // コンスタントバッファを設定
        constantBuffer.SetData(device, new SheetConstants
        {
            Transform = source.LocalToWorld.ToDirect3D(),
            SheetOrigin = source.ContentPrintRect.Origin.ToDirect3D(),
            SheetSize = source.ContentPrintRect.Size.ToDirect3D(),
            FillColor = fillColor.ToDirect3D(),
            BorderOrigin = source.ContentSheetRect.Origin.ToDirect3D(),
            BorderSize = source.ContentSheetRect.Size.ToDirect3D(),
            BorderColor = borderColor.ToDirect3D(),
        });

        // 入力レイアウトを設定
        device.IA.InputLayout = null;

        // 点を描画
        device.IA.PrimitiveTopology = PrimitiveTopology.PointList;
        // With the input layout cleared and no vertex buffer set here, the draws pass only vertex
        // counts. The point pass gets count vertices starting at 0.
        pointPass.Apply(0, device);
        device.Draw(count, 0);

        // 表示状態であるならシートの領域を描画
        if (source.IsVisible)
        {
            // Runs only when visible, after the point pass and with the same constant buffer data,
            // drawing a single vertex.
            sheetPass.Apply(0, device);
            device.Draw(1, 0);
        }
    }

    // 要素が非描画状態になるときに呼び出されます。
    public override void Release()
    {
        #region リソースを破棄

        // 各種 Direct3D リソースを破棄
        if (effect != null) effect.Dispose();
        // Nulling after disposal makes repeated Release calls harmless and lets CreateResources
        // rebuild, since it tests effect.
        effect = null;
        if (constantBuffer != null) constantBuffer.Dispose();
        constantBuffer = null;

        #endregion

        // 基本メソッド呼び出し
        base.Release();
    }

    #endregion

    #region 型

    // コンスタントバッファのデータ
    private struct SheetConstants
    {
        /// <summary>
        /// SetData copies this struct into cbPerModel, so field order must match the effect's
        /// declaration.
        /// </summary>
        public Matrix Transform;
        public Vector2 SheetOrigin;
        public Vector2 SheetSize;
        public Direct3DColor FillColor;
        public Vector2 BorderOrigin;
        public Vector2 BorderSize;
        public Direct3DColor BorderColor;
    }

    #endregion
}
