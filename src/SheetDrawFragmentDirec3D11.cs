/*
 * Supports drawing colored circle markers and sheet bounds with Direct3D 11. SwatchRenderer
 * renders a 32×32 circle through WPF into a texture and caches the shader resource view,
 * rebuilding it only when the requested RGB color changes. Its Create picks UnitGeometryRenderer
 * below feature level 10 and MarkerRenderer otherwise. SheetSnapshot copies a view's clipping
 * sheet rectangles and screen matrix, shifted so the sheet's center sits at the origin, or returns
 * null when no clipping sheet exists.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

/// <summary>
/// 色付きの円のテクスチャを使用する描画フラグメントを表します。
/// </summary>
internal abstract class SwatchRenderer
{
    private ShaderResourceView swatchView;

    /// <summary>
    /// This is the color the cached swatchView was drawn with. It starts at 0, and that is harmless
    /// because a null view is always rebuilt.
    /// </summary>
    private uint swatchColor;

    /// <summary>
    /// 開放処理を実行します。
    /// </summary>
    public virtual void Release()
    {
        this.DisposeSwatchView();
    }

    /// <summary>
    /// 描画します。
    /// </summary>
    /// <param name="context">描画フラグメントの描画コンテキスト。</param>
    public void Render(ElementDrawFragmentContextDirect3D11 context)
    {
        this.Draw(context);
    }

    /// <summary>
    /// 色付きの円のシェーダリソースビューを開放します。
    /// </summary>
    private void DisposeSwatchView()
    {
        if (this.swatchView == null)
        {
            return;
        }

        this.swatchView.Dispose();
        this.swatchView = null;
    }

    /// <summary>
    /// 色付きの円のシェーダリソースビューを取得します。
    /// </summary>
    /// <param name="context">描画コンテキスト。</param>
    /// <param name="color">円の色 (RGB)。</param>
    /// <returns>色付きの円のシェーダリソースビュー。</returns>
    protected ShaderResourceView CreateSwatchView(
        ElementDrawFragmentContextDirect3D11 context,
        uint color)
    {
        // 色が変わった場合は作り直す
        if (color != this.swatchColor)
        {
            // The old view is dropped before swatchColor changes, so the cached view always
            // matches swatchColor.
            this.DisposeSwatchView();
        }

        this.swatchColor = color;

        if (this.swatchView == null)
        {
            var device = context.D3d11Device;
            // With 96 dpi, one WPF unit equals one pixel. The 20-unit circle centered at (16, 16)
            // with a 4-wide pen reaches from 4 to 28, which leaves a 4-pixel margin inside the
            // 32-pixel image.
            var imageSize = 32;
            var drawingVisual = new DrawingVisual();

            using (var drawingContext = drawingVisual.RenderOpen())
            {
                var brush = new SolidColorBrush(ColorType.RgbToColor(color));
                var pen = new Pen(Brushes.White, 4.0);
                var ellipse = new EllipseGeometry(new Rect(6.0, 6.0, 20.0, 20.0));

                drawingContext.DrawGeometry(brush, pen, ellipse);
            }

            var dpi = 96.0;
            var bitmap = new RenderTargetBitmap(
                imageSize,
                imageSize,
                dpi,
                dpi,
                PixelFormats.Pbgra32);
            bitmap.Render(drawingVisual);
            // Freeze makes the bitmap read-only before it is handed to TextureUtility for upload.
            bitmap.Freeze();

            // The texture wrapper is disposed once the view exists. Only swatchView is kept, and
            // DisposeSwatchView frees it on a color change or in Release.
            using (var texture = TextureUtility.CreateTexture(device, bitmap, 1))
            {
                this.swatchView = device.CreateShaderResourceView(texture);
            }
        }

        return this.swatchView;
    }

    /// <summary>
    /// 描画します。
    /// </summary>
    /// <param name="context">描画フラグメントの描画コンテキスト。</param>
    protected abstract void Draw(ElementDrawFragmentContextDirect3D11 context);

    /// <summary>
    /// Direct3D の機能レベルから描画フラグメントを取得します。
    /// </summary>
    /// <param name="featureLevel">ファイチャレベル。</param>
    /// <returns>描画フラグメント。</returns>
    public static SwatchRenderer Create(FeatureLevel featureLevel)
    {
        // The same feature-level split as the bounding renderers: level 10 and above use the
        // marker renderer.
        if (featureLevel < FeatureLevel.Ten)
        {
            return new UnitGeometryRenderer();
        }
        else
        {
            return new MarkerRenderer();
        }
    }
}

/// <summary>
/// 描画に使用するシートの情報を表します。
/// </summary>
internal sealed class SheetSnapshot
{
    /// <summary>
    /// 表示するかどうか。
    /// </summary>
    public readonly bool IsVisible;

    /// <summary>
    /// 中心を原点に移したシートの範囲。
    /// </summary>
    public readonly Rect2D ContentSheetRect;

    /// <summary>
    /// 中心を原点に移した印刷範囲。
    /// </summary>
    public readonly Rect2D ContentPrintRect;

    /// <summary>
    /// 画面のローカル座標からワールド座標への変換行列。
    /// </summary>
    public readonly Matrix4 LocalToWorld;

    private SheetSnapshot(
        bool isVisible,
        Rect2D contentSheetRect,
        Rect2D contentPrintRect,
        Matrix4 localToWorld)
    {
        this.IsVisible = isVisible;
        this.ContentSheetRect = contentSheetRect;
        this.ContentPrintRect = contentPrintRect;
        this.LocalToWorld = localToWorld;
    }

    /// <summary>
    /// ビューからシートの情報を作成します。
    /// </summary>
    /// <param name="view">ビュー。</param>
    /// <returns>シートの情報。描画しない場合は null。</returns>
    public static SheetSnapshot Create(View3D view)
    {
        var sheet = view.EnabledSheet;

        // There is no snapshot when the view has no enabled sheet or the sheet does not clip. A
        // clipping sheet that is hidden still gives a snapshot, with IsVisible false.
        if (sheet == null)
        {
            return null;
        }

        if (!sheet.Clips)
        {
            return null;
        }

        var isVisible = sheet.IsVisible;
        var contentSheetRect = sheet.ContentSheetRect;
        var contentPrintRect = sheet.ContentPrintRect;
        var localToWorld = view.ScreenMatrix.LocalToWorld;

        // シートの中心が原点になるように移動する
        var offset = -contentSheetRect.Center;
        contentSheetRect.Origin = contentSheetRect.Origin + offset;
        contentPrintRect.Origin = contentPrintRect.Origin + offset;

        return new SheetSnapshot(
            isVisible,
            contentSheetRect,
            contentPrintRect,
            localToWorld);
    }
}
