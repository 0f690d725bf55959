/*
 * Turns an element's fill description into Direct2D1 drawing: a solid colour, a brush made on
 * demand by a callback, or a callback that draws content itself. Draw picks one of two paths. A
 * solid colour is merged with the background and state colours into one cached brush and filled
 * once. The other kinds are drawn as up to three fills in order: background, then the main brush
 * or content, then the state overlay, with the main brush optionally clipped through a layer.
 * Brushes are created lazily on first draw, cached in nested item objects, and released together
 * by Dispose.
 */
namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
    using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
    using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
  using System;
  using System.Linq;
  using D2DL = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
  using CyteNo.TrendX.Graphics.Direct3D;

  /// <summary>
  /// Pairs a brush with an optional rectangle; when ClipRect has a value, the main fill is drawn
  /// through a layer masked to that rectangle.
  /// </summary>
  public sealed class Direct2DBrush
  {
    public readonly D2DL.Brush Brush;
    public readonly D2DL.RectF? ClipRect;

    public Direct2DBrush(D2DL.Brush brush, D2DL.RectF? clipRect)
    {
      Brush = brush;
      ClipRect = clipRect;
    }
    /// <summary>
    /// Leaves ClipRect null, so the brush is drawn without clipping.
    /// </summary>
    public Direct2DBrush(D2DL.Brush brush)
    {
      Brush = brush;
    }
  }

  /// <summary>
  /// Direct2D1 での <see cref="ElementBrush"/> の実装を表します。
  /// </summary>
  public sealed class ElementBrushDirect2D1 : ElementBrush, IDisposable
  {
    #region Types
    /// <summary>
    /// 要素の塗りつぶしに使用される図形の取得を要求するメソッドを表します。
    /// </summary>
    /// <returns>
    /// Direct2D1 の幾何図形。
    /// </returns>
    public delegate D2DL.Geometry GetGeometryCallback();
		
    /// <summary>
    /// ブラシに Direct2D1 のブラシを使用するときに、ブラシの作成を要求するメソッドを表します。
    /// 作成されたブラシは <see cref="ElementBrush"/> に自動で解放されます。
    /// </summary>
    /// <returns>
    /// 作成したブラシと、そのブラシを適用するクリッピング領域。
    /// クリッピングがなければ null。
    /// </returns>
    public delegate Direct2DBrush CreateBrushCallback();
		
    /// <summary>
    /// ブラシに UI を描画する内容を使うときに、<see cref="ElementBrush"/> が UI を描くのに呼ぶメソッドを表します。
    /// </summary>
    /// <param name="elementGeometry">
    /// 描画先を示す図形。
    /// </param>
    public delegate void DrawContentCallback(D2DL.Geometry elementGeometry);
		
    /// <summary>
    /// <see cref="ElementBrushDirect2D1"/> の塗りつぶしに使用するブラシを取得するメソッドを表します。
    /// </summary>
    /// <param name="brush">
    /// 塗りつぶしに使用するブラシ <see cref="D2DL.Brush"/>。
    /// </param>
    public delegate void FillGeometryCallback(D2DL.Brush brush);
		
    #endregion

    #region Fields
    /// <summary>
    /// Supplies the state colour through StateColor.
    /// </summary>
    private readonly ElementBrushFragmentDirect2D1 source;
    /// <summary>
    /// Holds the main fill. The colour constructor sets it; otherwise it stays null until
    /// DrawWithNonSolid wraps the createBrush result. Its type decides the draw path in Draw.
    /// </summary>
    private ElementBrushItem brushType;

    /// <summary>
    /// Each constructor sets only one of brushType, createBrush and drawContent and leaves the
    /// others null; DrawWithNonSolid tests them in that order.
    /// </summary>
    private readonly CreateBrushCallback createBrush;
    private readonly DrawContentCallback drawContent;

    private SolidBrushItem backgroundBrushItem;
    private SolidBrushItem stateBrushItem;

    /// <summary>
    /// Cache for the merged background, main and state colour used by the solid path.
    /// </summary>
    private SolidBrushItem solidBrushItem;

    private bool isDisposed;
    private uint backgroundColor;
    #endregion Fields

    #region Constructors
		
    /// <summary>
    /// 塗りつぶしを行ったときのブラシから、<see cref="ElementBrushDirect2D1"/> の新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="source">
    /// <see cref="ElementBrushDirect2D1"/> のコンストラクタよりブラシを作成する <see cref="ElementBrushFragmentDirect2D1"/>。
    /// </param>
    /// <param name="color">
    /// 塗りつぶしを行ったときにブラシが作成する ARGB の色。
    /// </param>
    public ElementBrushDirect2D1(ElementBrushFragmentDirect2D1 source, uint color)
    {
      this.source = source;
      this.brushType = new SolidBrushItem(color);
    }
		
    /// <summary>
    /// DirectX のブラシから、<see cref="ElementBrushDirect2D1"/> の新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="source">
    /// <see cref="ElementBrushDirect2D1"/> のコンストラクタよりブラシを作成する <see cref="ElementBrushFragmentDirect2D1"/>。
    /// </param>
    /// <param name="createBrush">
    /// ブラシを作成するときに <see cref="ElementBrushDirect2D1"/> が呼ぶメソッド。
    /// このメソッドではブラシの作成のみを行い、ブラシの解放は <see cref="ElementBrushDirect2D1"/> が行います。
    /// </param>
    public ElementBrushDirect2D1(ElementBrushFragmentDirect2D1 source, CreateBrushCallback createBrush)
    {
      this.source = source;
      this.createBrush = createBrush;
    }
		
    /// <summary>
    /// UI を描画する内容から、<see cref="ElementBrushDirect2D1"/> の新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="source">
    /// <see cref="ElementBrushDirect2D1"/> のコンストラクタよりブラシを作成する <see cref="ElementBrushFragmentDirect2D1"/>。
    /// </param>
    /// <param name="drawContent">
    /// UI を描画する内容を持つメソッド。
    /// </param>
    public ElementBrushDirect2D1(ElementBrushFragmentDirect2D1 source, DrawContentCallback drawContent)
    {
      this.source = source;
      this.drawContent = drawContent;
    }
		
    #endregion Constructors

    #region Properties
		
    /// <summary>
    /// 要素に塗りつぶしに使用するブラシの背景色を取得または設定します。
    /// </summary>
    public uint BackgroundColor
    {
      get
      {
        return backgroundColor;
      }
      set
      {
        backgroundColor = value;
      }
    }
		
    /// <summary>
    /// 要素の背景色を取得します。
    /// </summary>
    private uint StateColor
    {
      get
      {
        return source.StateColor;
      }
    }

    /// <summary>
    /// Built once from BackgroundColor on first read, capturing the colour at that moment; later
    /// reads return the same item.
    /// </summary>
    private SolidBrushItem BackgroundBrushItem
    {
      get
      {
        if (backgroundBrushItem == null)
        {
          backgroundBrushItem = new SolidBrushItem(BackgroundColor);
        }
        return backgroundBrushItem;
      }
    }

    private SolidBrushItem StateBrushItem
    {
      get
      {
        if (stateBrushItem == null)
        {
          stateBrushItem = new SolidBrushItem(StateColor);
        }
        return stateBrushItem;
      }
    }

    /// <summary>
    /// True only after the colour constructor; the DirectBrushItem created later is not a
    /// SolidBrushItem, so a brush-callback instance stays on the non-solid path.
    /// </summary>
    private bool CanDrawWithSolid
    {
      get
      {
        return brushType is SolidBrushItem;
      }
    }

    private SolidBrushItem EntireSolidBrushItem
    {
      get
      {
        if (solidBrushItem == null)
        {
          // The cast holds because this property is reached only from DrawWithSolid, which Draw
          // calls only when brushType is a SolidBrushItem. Order matters: background is the base,
          // then the main colour, then the state colour on top.
          uint[] input = new uint[] { BackgroundColor, ((SolidBrushItem)brushType).Color, StateColor };

          // Colours with zero alpha are dropped before blending; if all three are zero, the result
          // is fully transparent.
          Color result = input
            .Where(col => (col & 0xFF000000) != 0)
            .Select(col => new Color(col))
            .DefaultIfEmpty(new Color(0u))
            .Aggregate(
              (result2, col) =>
              {
                // Each later colour is laid over the running result, weighted by its own alpha;
                // Aggregate seeds with the first kept colour, and a single colour passes through
                // unchanged. Example in fractions: a result of R=1, A=1 followed by R=0, A=0.5
                // gives R=1*0.5+0*0.5=0.5 and A=1*0.5+0.5=1.
                float a = col.A;
                float am = 1.0f - a;
                return new Color(
                  result2.R * am + col.R * a,
                  result2.G * am + col.G * a,
                  result2.B * am + col.B * a,
                  result2.A * am + col.A * 1.0f
                  );
              }
            );

          // Packs the fractions back into 0xAARRGGBB. In the example above, R becomes
          // Math.Round(127.5)=128 and A becomes 255.
          solidBrushItem = new SolidBrushItem(
            ((uint)Math.Round(result.R * 255) << 16) |
            ((uint)Math.Round(result.G * 255) << 8) |
            (uint)Math.Round(result.B * 255) |
            ((uint)Math.Round(result.A * 255) << 24));
        }
        return solidBrushItem;
      }
    }

    /// <summary>
    /// 現在の設定で描画して、背景と前景を足し合わせたブラシを、単一の色の ARGB で取得します。
    /// </summary>
    private uint EntireSolidColor
    {
      get
      {
        return EntireSolidBrushItem.Color;
      }
    }
		
    #endregion Properties

    #region Methods
		
    /// <summary>
    /// Fills the geometry once with the merged colour; if the merged colour has zero alpha,
    /// EnsureBrush yields no brush and nothing is drawn.
    /// </summary>
    private void DrawWithSolid(ElementDrawFragmentContextDirect2D1 context, FillGeometryCallback fillGeometry)
    {
      D2DL.Brush brush = null;

      if (EntireSolidBrushItem == null)
        return;

      brush = EntireSolidBrushItem.EnsureBrush(context);
      if (brush != null)
      {
        fillGeometry(brush);
      }
    }

    /// <summary>
    /// Draws up to three fills in order (background, main, state), each through fillGeometry, so
    /// later fills paint over earlier ones; a fill whose colour has zero alpha is skipped.
    /// </summary>
    private void DrawWithNonSolid(ElementDrawFragmentContextDirect2D1 context, FillGeometryCallback fillGeometry, GetGeometryCallback getElementGeometry)
    {
      var device = context.D2dFactory;
      var rt = context.D2dRenderTarget;

      // 1. background
      if (BackgroundBrushItem != null)
      {
        var brush = BackgroundBrushItem.EnsureBrush(context);
        if (brush != null)
        {
          fillGeometry(brush);
        }
      }
      // 2. main content
      if (brushType != null || createBrush != null)
      {
        // The callback runs only on the first draw. Its brush is then owned by the wrapping item
        // and disposed with this instance.
        if (brushType == null)
        {
          brushType = new DirectBrushItem(createBrush());
        }

        D2DL.Brush brush = brushType.EnsureBrush(context);
        if (brush != null)
        {
          D2DL.Geometry clipgeo = null;
          D2DL.Layer layer = null;
          try
          {
            // With a clip rectangle, the fill is drawn inside a layer with unlimited bounds whose
            // mask is the rectangle geometry. The mask is transformed by the brush's own
            // transform, aliased, and fully opaque.
            System.Nullable<D2DL.RectF> cliprect = brushType.ClipRect;
            if (cliprect.HasValue)
            { // clipped
              clipgeo = device.CreateRectangleGeometry(cliprect.Value);
              layer = rt.CreateLayer();
              D2DL.RectF layerbounds = new D2DL.RectF(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);
              D2DL.Matrix3x2F layermatrix = brush.Transform;
              D2DL.LayerParameters layerparams = new D2DL.LayerParameters(
                layerbounds,
                clipgeo,
                D2DL.AntiAliasMode.Aliased,
                layermatrix,
                1,
                null,
                D2DL.LayerOptions.None);
              rt.PushLayer(layerparams, layer);
            }
            fillGeometry(brush);
          }
          finally
          {
            // The finally block pops the layer and releases the temporary layer and geometry even
            // if fillGeometry throws, which keeps the render target's layer stack balanced.
            if (layer != null)
            {
              rt.PopLayer();
              layer.Dispose();
            }
            if (clipgeo != null)
            {
              clipgeo.Dispose();
            }
          }
        }
      }
      else if (drawContent != null)
      {
        // Reached only when neither a main brush nor a brush callback exists; the content callback
        // receives the element's geometry and draws it itself.
        drawContent(getElementGeometry());
      }
      // 3. state
      if (StateBrushItem != null)
      {
        var brush = StateBrushItem.EnsureBrush(context);
        if (brush != null)
        {
          fillGeometry(brush);
        }
      }


    }
    /// <summary>
    /// Chooses the path from the main fill's type; getGeometry is used only by the content-callback
    /// branch.
    /// </summary>
    public void Draw(ElementDrawFragmentContextDirect2D1 context, FillGeometryCallback fillGeometry, GetGeometryCallback getGeometry)
    {

      if (CanDrawWithSolid)
      { // solid
        this.DrawWithSolid(context, fillGeometry);
      }
      else
      { // non solid
        this.DrawWithNonSolid(context, fillGeometry, getGeometry);
      }
    }

    public void Draw(ElementDrawFragmentContextDirect2D1 context, D2DL.Geometry geometry)
    {
      var renderTarget = context.D2dRenderTarget;
      // Every fill targets the same geometry on the context's render target.
      this.Draw(context, element => renderTarget.FillGeometry(geometry, element), () => geometry);
    }

    /// <summary>
    /// Releases every created brush item, including a brush obtained from createBrush; items never
    /// created are still null and are skipped.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!disposing)
      {
        return;
      }

      if (brushType != null)
      {
        brushType.Dispose();
      }

      if (backgroundBrushItem != null)
      {
        backgroundBrushItem.Dispose();
      }

      if (stateBrushItem != null)
      {
        stateBrushItem.Dispose();
      }

      if (solidBrushItem != null)
      {
        solidBrushItem.Dispose();
      }
    }

    public void Dispose()
    {
      // Makes repeated Dispose calls do nothing.
      if (isDisposed)
      {
        return;
      }

      isDisposed = true;

      Dispose(true);

      GC.SuppressFinalize(this);
    }
		
    #endregion Methods

    /// <summary>
    /// Wraps one brush source. EnsureBrush returns null when there is nothing to draw, and ClipRect
    /// is null unless overridden.
    /// </summary>
    private abstract class ElementBrushItem
    {
      public abstract D2DL.Brush EnsureBrush(ElementDrawFragmentContextDirect2D1 context);
      public virtual D2DL.RectF? ClipRect {
        get
        {
          return null;
        }
      }
      public virtual void Dispose()
      { }
    }
    private sealed class SolidBrushItem : ElementBrushItem
    {
      private SolidColorBrushValue brushvalue;

      public SolidBrushItem(uint color)
      {
        this.Color = color;
      }

      public uint Color { get; private set; }

      /// <summary>
      /// Returns null when the alpha byte is zero. Otherwise it creates the solid brush on the
      /// first call, from that call's render target context, and returns the same brush on later
      /// calls.
      /// </summary>
      public override D2DL.Brush EnsureBrush(ElementDrawFragmentContextDirect2D1 context)
      {
        if ((Color & 0xFF000000) == 0)
        {
          return null;
        }
        else if (brushvalue==null)
        {
          // value is null
          var renderTargetContext = context.RenderTargetContext;
          brushvalue = renderTargetContext.CreateSolidColorBrush(this.Color);
        }
        return brushvalue.Value;
      }

      /// <summary>
      /// Clears the field after disposing, so a second call does nothing.
      /// </summary>
      public override void Dispose()
      {
        if (brushvalue != null)
        {
          brushvalue.Dispose();
          brushvalue = null;
        }
      }

    }
    /// <summary>
    /// Owns a brush returned by the create callback; EnsureBrush ignores the context and always
    /// returns that same brush.
    /// </summary>
    private sealed class DirectBrushItem : ElementBrushItem
    {
      D2DL.Brush brush;
      readonly Nullable<D2DL.RectF> clipRect;

      public DirectBrushItem(Direct2DBrush brushInfo)
      {
        brush = brushInfo.Brush;
        clipRect = brushInfo.ClipRect;
      }


      public override D2DL.Brush EnsureBrush(ElementDrawFragmentContextDirect2D1 context)
      {
        return brush;
      }

      public override D2DL.RectF? ClipRect
      {
        get
        {
          return clipRect;
        }
      }

      public override void Dispose()
      {
        if (brush != null)
        {
          brush.Dispose();
          brush = null;
        }
      }
    }

  }
}
