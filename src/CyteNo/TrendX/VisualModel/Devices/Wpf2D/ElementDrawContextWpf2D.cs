/*
 * Builds WPF pens and brushes for drawing elements, and returns null whenever nothing should be
 * drawn: a fully transparent color, zero thickness, an empty dash array, a material whose frame is
 * hidden, or, for brushes, an invisible referential block. CreatePen and CreateThinSolidPen get
 * color, thickness and dash from the element states through base-class getters. They send
 * system-state drawing to CreateSystemPen and otherwise finish in CreatePenImpl. When
 * ReferentialBlock is not visible, pens are still made but drawn in the view's enabled background
 * color made opaque, while brushes are not made at all. NeedsUpdateRender tells callers whether
 * rendering work is needed for the current draw method, cursor state and material.
 */
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
  /// <summary>
  /// Windows presentation foundation 2D ElementDrawContext
  /// </summary>
  public abstract class ElementDrawContextWpf2D : ElementDrawContext2D
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="renderTarget">描画先のレンダーターゲット</param>
    /// <param name="method">描画方法</param>
    /// <param name="drawsDumbly">簡易描画かどうか</param>
    protected ElementDrawContextWpf2D( RenderTarget2D renderTarget, ElementDrawMethod method, bool drawsDumbly ) : base( renderTarget, method, drawsDumbly )
    {
    }

    /// <summary>
    /// Add fragment
    /// </summary>
    /// <param name="fragment">fragment</param>
    public abstract void AddFragment( ElementDrawFragmentWpf2D fragment );

    /// <summary>
    /// システムペン生成
    /// </summary>
    /// <param name="color">色</param>
    /// <returns>ペン</returns>
    public ElementPenFragmentWpf2D CreateSystemPen( Color color )
    {
      //透明な色の場合は描かない
      if ( color.A == 0 )
      {
        return null;
      }

      // A visible block gets a two-layer pen: an opaque stroke in the background color at the
      // system background thickness, under the requested color at the system foreground thickness.
      if ( ReferentialBlock.IsVisible )
      {
        //前景の線の太さを取得
        var thickness = View.SystemForegroundPenThickness;
        //背景の色を取得（前景と背景の色）
        var backgroundColor = ( (View)View ).EnabledBackground.Color;
        var foregroundColor = color;
        // Only the under-stroke's alpha is forced to 255, so it stays opaque even on a translucent
        // view background; the foreground keeps the caller's alpha.
        backgroundColor.A = (byte)255;
        //ダッシュ（点線のリピート）は作成しないのでnullを渡しています
        return new ElementPenFragmentWpf2D( View.SystemBackgroundPenThickness, thickness, null, backgroundColor, foregroundColor );
      }
      else
      {
        //前景の線の太さを取得
        var thickness = View.SystemForegroundPenThickness;

        //背景の色で作成
        color = ( (View)View ).EnabledBackground.Color;
        // For an invisible block the requested color is discarded and only the opaque background
        // color is drawn, at the foreground thickness.
        color.A = (byte)255;

        //ダッシュ（点線のリピート）は作成しないのでnullを渡しています
        return ElementPenFragmentWpf2D.Create( thickness, null, color );
      }
    }

    /// <summary>
    /// アシスタントペン生成（輪郭線）
    /// </summary>
    /// <returns>ペン</returns>
    public ElementPenFragmentWpf2D CreateAssistantPen()
    {
      // A transparent assistant color makes CreateSystemPen return null, so callers must accept a
      // null pen.
      var color = GetAssistantPenColor();
      return CreateSystemPen( color );
    }

    /// <summary>
    /// ハイライトペン生成
    /// </summary>
    /// <returns>ペン</returns>
    public ElementPenFragmentWpf2D CreateHighlightedPen()
    {
      var color = GetHighlightedPenColor();
      return CreateSystemPen( color );
    }

    #region private

    /// <summary>
    /// Last pen step shared by CreatePen and CreateThinSolidPen. It repeats their zero-thickness,
    /// empty-dash and transparency checks, so each of those cases also gives null here. A null dash
    /// array means a solid line, while an empty one means no pen.
    /// </summary>
    private ElementPenFragmentWpf2D CreatePenImpl( double thickness, double[] dashStyle, Color color )
    {
      //線の太さがゼロの場合
      if ( thickness == 0.0 )
      {
        //なにも描かない
        return null;
      }
      //ダッシュが空の場合
      if ( ( dashStyle != null ) && ( dashStyle.Length == 0 ) )
      {
        return null;
      }
      //透明な色の場合
      if ( color.A == 0 )
      {
        return null;
      }
      if ( ReferentialBlock.IsVisible )
      {
        //ペンの生成
        return new ElementPenFragmentWpf2D( thickness, dashStyle, color );
      }
      //背景の色で作成
      color = ( (View)View ).EnabledBackground.Color;
      // An invisible block still gets a pen of the same thickness, but it is opaque, in the
      // background color, and solid, so any dash pattern is dropped.
      color.A = (byte)255;
      return ElementPenFragmentWpf2D.Create( thickness, null, color );
    }

    #endregion

    #region CreatePen

    /// <summary>
    /// ペンの作成
    /// </summary>
    /// <param name="states">ステート</param>
    /// <param name="thickness">太さ</param>
    /// <param name="dashStyle">ダッシュスタイル</param>
    /// <param name="color">色</param>
    /// <param name="material">マテリアル</param>
    /// <returns>ペン</returns>
    public ElementPenFragmentWpf2D CreatePen( ElementStates states, uint? thickness, uint? dashStyle, uint color, Material material )
    {
      //フレームが不可視の場合
      if ( ( material != null ) &&
          !material.FrameIsVisible )
      {
        return null;
      }

      //領域色を求める
      var colorValue = GetPenColor( states, thickness, dashStyle, color );
      // Color is checked before the system-state test and before thickness, so a transparent color
      // returns null without resolving thickness or dash.
      if ( colorValue.A == 0 )
      {
        return null;
      }

      //システム用の状態またはシステム用描画パターンの場合
      if ( ( ( states & ElementStates.SystemState ) != 0 ) ||
          ( ( states & ElementStates.SystemPenRenderingMode ) != 0 ) )
      {
        //システムペンの作成
        return CreateSystemPen( colorValue );
      }

      //線の太さを求める
      var thicknessValue = GetPenThickness( states, thickness );
      //太さがゼロの場合
      if ( thicknessValue == 0.0 )
      {
        return null;
      }

      //線の太さと状態に応じて線のダッシュ状態を求める
      var dashStyleValue = GetPenDashStyle( states, dashStyle, thicknessValue );
      // The dash is resolved only after a nonzero thickness is known, because GetPenDashStyle
      // takes that thickness as input.
      if ( ( dashStyleValue != null ) && ( dashStyleValue.Length == 0 ) )
      {
        return null;
      }
      return CreatePenImpl( thicknessValue, dashStyleValue, colorValue );
    }

    /// <summary>
    /// ペンの生成
    /// </summary>
    /// <param name="states">ステート</param>
    /// <param name="thickness">太さ</param>
    /// <param name="dashStyle">ダッシュスタイル</param>
    /// <param name="color">色</param>
    /// <returns>ペン</returns>
    public ElementPenFragmentWpf2D CreatePen( ElementStates states, uint? thickness, uint? dashStyle, uint color )
    {
      return CreatePen( states, thickness, dashStyle, color, null );
    }

    /// <summary>
    /// 細い実線の作成
    /// </summary>
    /// <param name="states">ステート</param>
    /// <param name="color">色</param>
    /// <param name="material">マテリアル</param>
    /// <returns>ペン</returns>
    public ElementPenFragmentWpf2D CreateThinSolidPen( ElementStates states, uint color, Material material )
    {
      //フレームが不可視の場合
      if ( ( material != null ) &&
          !material.FrameIsVisible )
      {
        return null;
      }

      //領域色を求める
      var colorValue = GetPenColor( states, color );
      // Unlike CreatePen, thickness comes from the states alone (null is passed below) and the
      // dash is always null, so any pen returned is solid.
      if ( colorValue.A == 0 )
      {
        return null;
      }

      //システム用の状態またはシステム用描画パターンの場合
      if ( ( ( states & ElementStates.SystemState ) != 0 ) ||
          ( ( states & ElementStates.SystemPenRenderingMode ) != 0 ) )
      {
        //システムペンの作成
        return CreateSystemPen( colorValue );
      }

      //線の太さを求める
      var thicknessValue = GetPenThickness( states, null );

      //太さが0でない場合
      if ( thicknessValue != 0.0 )
      {
        //ダッシュはなしとする
        double[] dash = null;

        //ペンの作成
        return CreatePenImpl( thicknessValue, dash, colorValue );
      }
      return null;
    }

    /// <summary>
    /// 細い実線の作成
    /// </summary>
    /// <param name="states">ステート</param>
    /// <param name="color">色</param>
    /// <returns>ペン</returns>
    public ElementPenFragmentWpf2D CreateThinSolidPen( ElementStates states, uint color )
    {
      return CreateThinSolidPen( states, color, null );
    }
    #endregion

    #region CreateBrush

    /// <summary>
    /// ブラシの作成
    /// </summary>
    /// <param name="color">色</param>
    /// <returns>ブラシ</returns>
    public SolidElementBrushFragmentWpf2D CreateSolidBrush( Color color )
    {
      // Unlike pens, brushes get no background-color substitute when the block is invisible; both
      // that case and a transparent color give null.
      if ( ReferentialBlock.IsVisible )
      {
        if ( color.A != 0 )
        {
          return new SolidElementBrushFragmentWpf2D( 0, color );
        }
      }
      else
      {
        return null;
      }

      return null;
    }

    /// <summary>
    /// ステートに基づくブラシを作成
    /// </summary>
    /// <param name="states">状態</param>        
    /// <returns>ブラシ</returns>
    public SolidElementBrushFragmentWpf2D CreateStateColorBrush( ElementStates states )
    {
      if ( ReferentialBlock.IsVisible )
      {
        var color = GetStateColor( states );
        // Alpha is the top byte of the packed uint, so 0x80FF0000 passes this test and 0x00FF0000
        // gives null.
        if ( ( color & 0xff000000 ) != 0 )
        {
          return new SolidElementBrushFragmentWpf2D( color, 0 );
        }
      }
      else
      {
        return null;
      }

      return null;
    }

    /// <summary>
    /// マテリアルブラシ作成
    /// </summary>
    /// <param name="modifier">オペレーション情報</param>
    /// <param name="states">ステート</param>
    /// <param name="material">マテリアル</param>
    /// <param name="getBounds">範囲の取得</param>
    /// <returns>ブラシ</returns>
    public ElementBrushFragmentWpf2D CreateMaterialBrush( OperationElementModifier modifier, ElementStates states, Material material, Material.GetElementBounds2D getBounds )
    {
      if ( ReferentialBlock.IsVisible )
      {
        //マテリアル表現のタイプがNoneでない場合
        if ( View.MaterialRepresentation != MaterialRepresentation.None )
        {
          //マテリアルがある場合
          if ( material != null )
          {
            // The state color is the background layer for both the system solid material and the
            // other material kinds.
            var objectBackgroundColor = GetStateColor( states );

            //SystemSolidMaterial?
            if ( material is SystemSolidMaterial )
            {
              //SystemSolidMaterialを変換します
              var systemSolidMaterial = (SystemSolidMaterial)material;
              var color = GetBrushColor( states, systemSolidMaterial.Color );

              //背景色または変換した色の`A`（アルファチャンネル：透明度）の値が0でない
              if ( ( ( objectBackgroundColor & 0xff000000 ) != 0 ) || ( color.A != 0 ) )
              {
                // A brush is made if either layer has nonzero alpha; for example, a transparent
                // state color with an opaque material color still yields a brush.
                return new SolidElementBrushFragmentWpf2D( objectBackgroundColor, color );
              }

              return null;
            }
            
            // Other materials build their own brush from this context, the modifier, the states,
            // the state color and the bounds callback. The result is cast, so a material must
            // return a WPF 2D brush fragment.
            var parameter = new ElementBrushParameterWpf2D( this, modifier, states, objectBackgroundColor, getBounds );
            var brush = (ElementBrushFragmentWpf2D)material.CreateBrush( parameter );
            //ブラシが作成されない場合はステートの色で作成
            if ( brush == null )
            {
              // This fallback is itself null when the state color is transparent.
              return CreateStateColorBrush( states );
            }
            return brush;
          }
          
          return null;
        }
        return null;
      }
      
      return null;
    }
            
    #endregion

    #region NeedsUpdateRender
    /// <summary>
    /// 更新処理が必要かどうか？
    /// </summary>
    /// <returns>true:更新処理が必要, false:不要</returns>
    public bool NeedsUpdateRender()
    {
      //描画方法
      var method = Method;
      // Both dumb tagging methods skip render updates whatever the cursor state.
      switch ( method )
      {
      case ElementDrawMethod.InteractiveDumbTagging:
      case ElementDrawMethod.SystemDumbTagging:
        return false;
      }
      //画面上のカーソル？
      if ( ReferentialBlock.IsCursor )
      {
        //更新処理不要
        return false;
      }
      //更新必要
      return true;
    }

    /// <summary>
    /// 更新処理が必要かどうか？
    /// </summary>
    /// <param name="material">マテリアル</param>
    /// <returns>true:更新処理が必要, false:不要</returns>
    public bool NeedsUpdateRender( Material material )
    {
      //基礎評価
      if ( NeedsUpdateRender() )
      {
        //マテリアルが描かれない場合
        if ( View.MaterialRepresentation == MaterialRepresentation.None )
        {
          //更新処理不要
          return false;
        }
        // Gives true only when the base check passes, materials are shown and a material is given;
        // a null material gives false.
        if ( material != null )
        {
          //更新処理が必要
          return true;
        }
      }
      return false;
    }
    #endregion
  }
}
