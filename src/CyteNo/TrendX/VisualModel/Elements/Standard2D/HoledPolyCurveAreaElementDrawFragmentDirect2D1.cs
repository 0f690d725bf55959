using System.Linq;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
  /// <summary>
  /// <see cref="HoledPolyCurveAreaElement2D"/>の要素描画フラグメントクラスです。
  /// </summary>
  /// <remarks>
  /// このクラスは、<see cref="HoledPolyCurveAreaElement2D"/>に対して、<c>Direct2D1</c>レンダリング システムを利用する
  /// <see cref="ElementDevice2D"/>実装のデバイス用の様式を定義します。
  /// </remarks>
  /// <threadsafety static="true" instance="false"/>
  /// <seealso cref="HoledPolyCurveAreaElement2D"/>
  public sealed class HoledPolyCurveAreaElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
  {
    private readonly ElementBrushFragmentDirect2D1 brush;
    private readonly ElementPenFragmentDirect2D1 pen;
    private readonly ElementPenFragmentDirect2D1[] holePens;
    private readonly Matrix2D? matrix;
    private readonly HoledPolyCurveArea2D holedPolyCurveArea;

    /// <summary>
    /// 指定したブラシや線、座標変換、折れ曲線領域の定義を使用して
    /// <see cref="HoledPolyCurveAreaElementDrawFragmentDirect2D1"/>クラスのインスタンスを初期化します。
    /// </summary>
    /// <param name="brush">設定するブラシです。</param>
    /// <param name="pen">設定する線です。</param>
    /// <param name="holePens">
    /// 設定する穴用の線です。
    /// </param>
    /// <param name="matrix">設定する変換行列です。</param>
    /// <param name="holedPolyCurveArea">設定する折れ曲線領域の定義です。</param>
    public HoledPolyCurveAreaElementDrawFragmentDirect2D1(
      ElementBrushFragmentDirect2D1 brush,
      ElementPenFragmentDirect2D1 pen,
      ElementPenFragmentDirect2D1[] holePens,
      Matrix2D? matrix,
      HoledPolyCurveArea2D holedPolyCurveArea)
    {
      this.brush = brush;
      this.pen = pen;
      // Copies the array so later changes by the caller to its own array do not reach this
      // fragment. The pens themselves are shared.
      this.holePens = holePens != null ? ((ElementPenFragmentDirect2D1[])holePens.Clone()) : null;
      this.matrix = matrix;
      // Takes a copy of the area, so later changes by the caller do not reach this fragment.
      this.holedPolyCurveArea = holedPolyCurveArea.Clone();
    }

    /// <summary>
    /// 指定した折れ曲線の情報を使用して<see cref="PathGeometry"/>クラスのインスタンスを初期化し、
    /// そのパスを描画します。
    /// </summary>
    /// <param name="context">描画するコンテキストです。</param>
    /// <param name="brushAndPen">描画するブラシと線です。</param>
    /// <param name="holedPolyCurveArea">使用する折れ曲線領域の情報です。</param>
    private static void DrawByFigure(
      ElementDrawFragmentContextDirect2D1 context,
      ElementBrushAndPenDirect2D1 brushAndPen,
      HoledPolyCurveArea2D holedPolyCurveArea)
    {
      D2DFactory d2dFactory = context.D2dFactory;

      using (var geometries = d2dFactory.CreatePathGeometry())
      {
        using (var geometrySink = geometries.Open())
        {
          foreach (PolyCurveArea2D polyCurveArea in holedPolyCurveArea.Loops)
          {
            // Each loop (the frame and every hole) becomes its own filled figure in the same
            // geometry, so the holes are cut out of the fill.
            geometrySink.BeginFigure(
              polyCurveArea.Points[0].Position.ToDirect2D(),
              FigureBegin.Filled);

            PolyCurveElementDrawFragmentDirect2D1.AddSegments(
              context, polyCurveArea.Points, true, geometrySink);

            geometrySink.EndFigure(FigureEnd.Closed);
          }
          geometrySink.Close();
        }

        brushAndPen.Draw(context, geometries);
      }
    }
    private static void DrawByFigure(
      ElementDrawFragmentContextDirect2D1 context,
      ElementPenDirect2D1 pen,
      PolyCurveArea2D figure)
    {
      // Assumes the figure has at least one point. Draw only checks the frame, so an empty hole
      // would fail here.
      var start = figure.Points[0].Position.ToDirect2D();

      D2DFactory d2dFactory = context.D2dFactory;

      using (var geometries = d2dFactory.CreatePathGeometry())
      {
        using (var geometrySink = geometries.Open())
        {
          // A hollow figure is for outlining only. Its closed end draws the segment from the last
          // point back to the first, which AddSegments leaves out when every edge is a line.
          geometrySink.BeginFigure(start, FigureBegin.Hollow);

          PolyCurveElementDrawFragmentDirect2D1.AddSegments(
            context, figure.Points, true, geometrySink);

          geometrySink.EndFigure(FigureEnd.Closed);
          geometrySink.Close();
        }

        pen.Draw(context, geometries);
      }
    }
    private static void DrawByLine(
      ElementDrawFragmentContextDirect2D1 context,
      ElementBrushFragmentDirect2D1 brush,
      ElementPenFragmentDirect2D1 pen,
      ElementPenFragmentDirect2D1[] holePens,
      HoledPolyCurveArea2D figure)
    {
      // 全体の範囲の座標が座標変換によりオーバー フローする可能性があるので、先に回避します。
      Vector2 center = figure.RoughBounds.Center;
      Vector2? translation = context.GetSuitableTranslation(center);

      if (translation != null)
      {
        // The pushed offset is the negation of the one added to the points below, so the two
        // cancel and the drawn position stays the same.
        context.PushTransform(-translation.Value);
        figure = figure.Clone();

        foreach (PolyCurveArea2D area in figure.Loops)
        {
          for (int i = 0; i < area.Points.Length; i++)
          {
            // Shifts every point of a copy of the frame and the holes, so the geometry sits near
            // the origin before Direct2D sees it, and the pushed transform moves it back on
            // screen. The area the caller passed in keeps its points.
            area.Points[i].Position += translation.Value;
          }
        }
      }

      try
      {
        // With hole pens, the fill pass gets no pen, because the frame and each hole are then
        // stroked separately below with their own pens.
        ElementPenFragmentDirect2D1 fillPen = holePens != null ? null : pen;
        var brushRestriction = context.GetDrawRestriction(fillPen);
        var nativeBrushAndPen = context.CreateBrushAndPen(
          brush, fillPen, center, brushRestriction, translation);

        if (nativeBrushAndPen != null)
        {
          using (nativeBrushAndPen)
          {
            DrawByFigure(context, nativeBrushAndPen, figure);
          }
        }

        if (holePens != null)
        {
          var penRestriction = context.GetDrawRestriction(pen);
          var nativePen = context.CreatePen(pen, penRestriction);

          if (nativePen != null)
          {
            using (nativePen)
            {
              DrawByFigure(context, nativePen, figure.Frame);
            }
          }

          if (figure.Holes != null)
          {
            // Stops at the shorter of the holes and the hole pens, so holes without a matching pen
            // get no outline and extra pens are ignored.
            for (int i = 0; i < figure.Holes.Length && i < holePens.Length; i++)
            {
              var holePenRestriction = context.GetDrawRestriction(holePens[i]);
              var nativeHolePen = context.CreatePen(holePens[i], holePenRestriction);

              if (nativeHolePen != null)
              {
                using (nativeHolePen)
                {
                  DrawByFigure(context, nativeHolePen, figure.Holes[i]);
                }
              }
            }
          }
        }
      }
      finally
      {
        if (translation != null)
        {
          // Pops only when a transform was pushed above, so the context's stack stays balanced
          // even if drawing throws.
          context.PopTransform();
        }
      }
    }

    /// <summary>
    /// 指定した線を使用して、折れ曲線領域の外周と穴の辺を描画します。
    /// </summary>
    /// <param name="context">描画するコンテキストです。</param>
    /// <param name="pen">描画する線です。</param>
    /// <param name="holePens">描画する穴用の線です。</param>
    /// <param name="figure">使用する折れ曲線領域の情報です。</param>
    private static void DrawByFigure(
      ElementDrawFragmentContextDirect2D1 context,
      ElementPenFragmentDirect2D1 pen,
      ElementPenFragmentDirect2D1[] holePens,
      HoledPolyCurveArea2D figure)
    {
      PolyCurveElementDrawFragmentDirect2D1.DrawEdges(
        context, pen, figure.Frame.Edges);

      if (figure.Holes == null)
      {
        return;
      }

      if (holePens != null)
      {
        // Draws the same pairing as in DrawByLine. Holes beyond the end of the pen array are left
        // unstroked.
        for (int i = 0; i < figure.Holes.Length && i < holePens.Length; i++)
        {
          PolyCurveElementDrawFragmentDirect2D1.DrawEdges(
            context, holePens[i], figure.Holes[i].Edges);
        }
      }
      else if (pen != null)
      {
        foreach (PolyCurveArea2D holePolyCurve in figure.Holes)
        {
          PolyCurveElementDrawFragmentDirect2D1.DrawEdges(
            context, pen, holePolyCurve.Edges);
        }
      }
    }

    /// <summary>
    /// 折れ曲線領域の大きさが現在のターゲットでサポートできるかどうかを判断します。
    /// </summary>
    /// <param name="context">描画するコンテキストです。</param>
    /// <param name="polyCurveArea">判断する折れ曲線領域です。</param>
    /// <returns>
    /// 折れ曲線領域の大きさが現在のターゲットでサポートできる場合は<c>true</c>、
    /// 大きすぎてサポートできない場合は<c>false</c>です。
    /// </returns>
    private static bool AttemptToDraw(
      ElementDrawFragmentContextDirect2D1 context,
      HoledPolyCurveArea2D polyCurveArea)
    {
      var size = polyCurveArea.RoughBounds.Size;
      return context.IsSafeSize(size);
    }

    private static void DrawClosed(
      ElementDrawFragmentContextDirect2D1 context,
      ElementBrushFragmentDirect2D1 brush,
      ElementPenFragmentDirect2D1 pen,
      ElementPenFragmentDirect2D1[] holePens,
      HoledPolyCurveArea2D figure)
    {
      // Areas too large for the target are drawn as edges only, with no fill, so no oversized
      // geometry is ever built.
      if (!AttemptToDraw(context, figure))
      {
        DrawByFigure(context, pen, holePens, figure);
        return;
      }

      bool isDashed = context.CapsDashStyle(pen);

      if (!isDashed && holePens != null)
      {
        // Any one dashed hole pen sends the whole area down the separate-edge path.
        isDashed = holePens.Any(holePen => context.CapsDashStyle(holePen));
      }

      if (isDashed)
      {
        // Dashed pens are drawn separately: the fill pass gets no pens, and the edges are then
        // drawn on their own.
        DrawByLine(context, brush, null, null, figure);
        DrawByFigure(context, pen, holePens, figure);
      }
      else
      {
        DrawByLine(context, brush, pen, holePens, figure);
      }
    }

    /// <summary>
    /// このフラグメントを描画する目的に使用する資源をできる限り維持し続けることを試みます。
    /// </summary>
    /// <returns>
    /// この<see cref="ElementDrawFragment"/>がいずれかの資源を維持し続け、
    /// それを<see cref="UnkeepResources"/>メソッドで後で解放する場合は<c>true</c>です。
    /// </returns>
    public override bool KeepResources()
    {
      bool result = true;

      if (brush != null)
      {
        // Only the brush keeps resources. The result is true when there is no brush, and false if
        // the brush cannot keep them.
        result &= brush.KeepResources();
      }

      return result;
    }

    /// <summary>
    /// 現在のこのインスタンスが<see cref="KeepResources"/>メソッドで維持し続けている
    /// 資源を解放します。
    /// </summary>
    public override void UnkeepResources()
    {
      if (brush != null)
      {
        brush.UnkeepResources();
      }
    }

    /// <summary>
    /// 指定したコンテキストを使用して、現在の形状を描画します。
    /// </summary>
    /// <param name="context">
    /// 描画する際に使用するデバイスで描画する空間を現すコンテキストです。
    /// </param>
    public override void Draw(ElementDrawFragmentContextDirect2D1 context)
    {
      var points = this.holedPolyCurveArea.Frame.Points;

      // Returns without drawing when the frame has fewer than two points, since such a frame has
      // no edge to outline or fill.
      if (points == null || points.Length < 2)
      {
        return;
      }

      HoledPolyCurveArea2D earea = this.holedPolyCurveArea;
      var matrix = this.matrix;

      if (matrix != null)
      {
        // Transforms a fresh copy, so the stored area keeps its points across calls to Draw.
        earea = earea.Clone();
        earea.Transform(matrix.Value);
      }

      DrawClosed(context, brush, pen, holePens, earea);
    }
  }
}
