/*
 * Holds rendering quality settings for Direct2D1. Setting TotalQuality rewrites five individual
 * settings (anti-aliasing, text anti-aliasing, bitmap interpolation, line cap and line join) from
 * one of three presets, and the constructor starts at Normal. The individual settings have private
 * setters, so they change only through TotalQuality or CopyFrom. ApplyTo writes only the two
 * anti-aliasing modes to a render target; callers read the other settings.
 */
namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{

  using D2DL = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

  /// <summary>
  /// ターゲットレンダリング時に使用される品質設定を表します。
  /// </summary>
  /// <remarks>
  /// このクラスはレンダリングにおける品質の総合設定と、一部の品質設定を提供します。
  /// 総合設定を変更すると、それに関連する一部の品質設定を変更します。
  /// </remarks>
  public sealed class RenderQualityDirect2D1
  {
    #region Fields
    private D2DL.AntiAliasMode antiAliasMode;
    private D2DL.TextAntiAliasMode textAntiAliasMode;
    private D2DL.BitmapInterpolationMode bitmapInterpolationMode;
    private D2DL.CapStyle lineCap;
    private D2DL.LineJoin lineJoin;
    /// <summary>
    /// Records the preset last chosen. CopyFrom does not copy it, so after a copy it can disagree
    /// with the individual settings.
    /// </summary>
    private TotalRenderQualityDirect2D1 totalQuality;
    #endregion Fields

    #region Constructors

    /// <summary>
    /// <see cref="RenderQualityDirect2D1"/> の新しいインスタンスを初期化します。
    /// </summary>
    internal RenderQualityDirect2D1()
    {
      // Goes through the property setter so the individual settings are filled from a preset
      // rather than left at enum defaults.
      TotalQuality = TotalRenderQualityDirect2D1.Normal;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// アンチエイリアシングの種類を取得します。
    /// </summary>
    internal D2DL.AntiAliasMode AntiAliasMode
    {
      get { return antiAliasMode; }
      private set { antiAliasMode = value; }
    }

    /// <summary>
    /// テキストをレンダリングするときに使用するアンチエイリアシングの種類を取得します。
    /// </summary>
    internal D2DL.TextAntiAliasMode TextAntiAliasMode
    {
      get { return textAntiAliasMode; }
      private set { textAntiAliasMode = value; }
    }

    /// <summary>
    /// ピクセルのスケールおよび回転操作時の、補間の種類を取得します。
    /// </summary>
    public D2DL.BitmapInterpolationMode BitmapInterpolationMode
    {
      get { return bitmapInterpolationMode; }
      private set { bitmapInterpolationMode = value; }
    }

    /// <summary>
    /// ストローク セグメントの終端に、線の終端キャップのスタイルを取得します。
    /// </summary>
    internal D2DL.CapStyle LineCap
    {
      get { return lineCap; }
      private set { lineCap = value; }
    }

    /// <summary>
    /// 図形の線が交差する箇所の形状を取得します。
    /// </summary>
    internal D2DL.LineJoin LineJoin
    {
      get { return lineJoin; }
      private set { lineJoin = value; }
    }

    /// <summary>
    /// 総合品質設定を取得または設定します。
    /// </summary>
    public TotalRenderQualityDirect2D1 TotalQuality
    {
      get { return totalQuality; }
      set
      {
        totalQuality = value;
        switch (TotalQuality)
        {
          // default shares the Normal branch, so an undefined enum value yields the Normal
          // settings.
          case TotalRenderQualityDirect2D1.Normal:
          default:
            AntiAliasMode = D2DL.AntiAliasMode.PerPrimitive;
            TextAntiAliasMode = D2DL.TextAntiAliasMode.Grayscale;
            BitmapInterpolationMode = D2DL.BitmapInterpolationMode.NearestNeighbor;
            LineCap = D2DL.CapStyle.Triangle;
            LineJoin = D2DL.LineJoin.Bevel;
            break;

          // HighSpeed turns off anti-aliasing for shapes and text and uses flat line caps.
          case TotalRenderQualityDirect2D1.HighSpeed:
            AntiAliasMode = D2DL.AntiAliasMode.Aliased;
            TextAntiAliasMode = D2DL.TextAntiAliasMode.Aliased;
            BitmapInterpolationMode = D2DL.BitmapInterpolationMode.NearestNeighbor;
            LineCap = D2DL.CapStyle.Flat;
            LineJoin = D2DL.LineJoin.Bevel;
            break;

          // HighQuality differs from Normal only in linear bitmap interpolation and round caps and
          // joins.
          case TotalRenderQualityDirect2D1.HighQuality:
            AntiAliasMode = D2DL.AntiAliasMode.PerPrimitive;
            TextAntiAliasMode = D2DL.TextAntiAliasMode.Grayscale;
            BitmapInterpolationMode = D2DL.BitmapInterpolationMode.Linear;
            LineCap = D2DL.CapStyle.Round;
            LineJoin = D2DL.LineJoin.Round;
            break;

        }

      }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Copies the five individual settings only, leaving totalQuality as it was.
    /// </summary>
    internal void CopyFrom(RenderQualityDirect2D1 source)
    {
      AntiAliasMode = source.AntiAliasMode;
      TextAntiAliasMode = source.TextAntiAliasMode;
      BitmapInterpolationMode = source.BitmapInterpolationMode;
      LineCap = source.LineCap;
      LineJoin = source.LineJoin;
    }
    
    /// <summary>
    /// Sets only shape and text anti-aliasing on the target; interpolation, cap and join are not
    /// applied here.
    /// </summary>
    public void ApplyTo(D2DL.RenderTarget renderTarget)
    {
      renderTarget.AntiAliasMode = AntiAliasMode;
      renderTarget.TextAntiAliasMode = TextAntiAliasMode;
    }

    #endregion Methods


  }
}
