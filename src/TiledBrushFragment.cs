/*
 * Builds a repeating WPF tile brush by drawing a set of draw fragments once per grid cell into a
 * drawing group, then tiling that drawing across a rotated plane. CreateBrush and
 * CreatePreviewBrush both go through BuildBrush, which picks the grid cells from patternValue,
 * sizes the tile and anchors its origin. BuildBrush then hands off to BuildTiledBrush, which
 * records the drawing and configures the frozen DrawingBrush. Rendering supplies a device context
 * and no model; preview supplies a model and no context. Either path yields null when a cell
 * dimension is tiny.
 */
using System;
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using M2D = CyteNo.TrendX.Math.Geometry2D;

/// <summary>
/// A brush fragment of the Wpf2D rendering framework.
/// This tiles draw fragments over a grid for Wpf2D elements.
/// </summary>
internal sealed class TiledBrushFragment :
  ElementBrushFragmentWpf2D
{
  /// <summary>
  /// Subtracted from every cell translation inside the drawing and added back to the brush
  /// viewport.
  /// </summary>
  private readonly Vector2                    drawOffset;
  private readonly ElementDrawFragmentWpf2D[] fragments;
  private readonly Vector2                    baseOrigin;
  private readonly Vector2                    cellSize;
  private readonly Double                     angle;
  /// <summary>
  /// Passed to TileGrid.BuildDigitPattern, which yields the row count and the cells to fill.
  /// </summary>
  private readonly Double                     patternValue;

  internal TiledBrushFragment(
    uint                       id,
    Vector2                    drawOffset,
    ElementDrawFragmentWpf2D[] fragments,
    Vector2                    baseOrigin,
    Vector2                    cellSize,
    Double                     angle,
    Double                     patternValue) :
    base(id)
  {
    this.drawOffset   = drawOffset;
    this.fragments    = fragments;
    this.baseOrigin   = baseOrigin;
    this.cellSize     = cellSize;
    this.angle        = angle;
    this.patternValue = patternValue;
  }

  /// <summary>
  /// Return the brush for this component.
  /// </summary>
  /// <param name="context">The drawing context, or null on preview.</param>
  /// <param name="model">The model for the preview. null if on rendering.</param>
  /// <param name="tileSize">The size of a texture.</param>
  /// <param name="cells">The grid cells at which
  /// the fragments are drawn.</param>
  /// <param name="tileOrigin">The origin of a texture.</param>
  /// <param name="tileAngle">The angle from the x-axis of the plane.</param>
  /// <returns>The brush ( resource ) handle.</returns>
  private Brush BuildTiledBrush(
    ElementDrawFragmentContextWpf2D context,
    Model                           model,
    Vector2                         tileSize,
    TileGrid.GridCell[]             cells,
    Vector2                         tileOrigin,
    Double                          tileAngle)
  {
    // The group's content is recorded through the DrawingContext below and only committed once
    // that context is closed.
    var group = new DrawingGroup();
    DrawingContext drawingContext = null;
    DeviceRenderContext renderContext = null;
    try {
      drawingContext = group.Open();
      Double rootScale;
      Double scaling;
      Double maxPenThickness;
      Boolean capsPenDashStyle;
      // Null context means preview: unit scaling, a preview pen thickness from the model's map,
      // and the render context taken from RenderTarget.
      if (context == null) {
        rootScale = 1.0;
        scaling   = 1.0;
        maxPenThickness =
          model.PenThicknessMap.MaxThickness;
        maxPenThickness =
          PenThicknessMap.GetPreviewThickness(maxPenThickness);
        capsPenDashStyle = false;
        renderContext =
          RenderTarget.GetContext<DeviceRenderContext>();
      }
      else {
        rootScale        = ((ElementDrawFragmentContext2D)context).RootScale;
        scaling          = ((ElementDrawFragmentContext2D)context).SectionToDeviceScaling;
        maxPenThickness  = ((ElementDrawFragmentContext2D)context).MaxPenThickness;
        capsPenDashStyle = ((ElementDrawFragmentContext2D)context).CapsPenDashStyle;
        renderContext =
          context.RenderContext;
      }
      // Pixel size is rounded up and clamped to at least 1, so an empty or sub-pixel tile still
      // gets a valid surface; tile (10, 0.4) at scaling 1 gives (10, 1).
      Vector2 deviceSize = tileSize*scaling;
      var pixelSize =
        new System.Windows.Size(
          (Int32)System.Math.Ceiling( deviceSize.X ),
          (Int32)System.Math.Ceiling( deviceSize.Y ));
      if ( pixelSize.Width < 1.0 ) {
        pixelSize.Width = 1.0;
      }
      if ( pixelSize.Height < 1.0 ) {
        pixelSize.Height = 1.0;
      }
      var drawContext =
        new DumbElementDrawFragmentContextWpf2D(
          drawingContext,
          rootScale,
          (Int32)pixelSize.Width,
          (Int32)pixelSize.Height,
          scaling,
          maxPenThickness,
          capsPenDashStyle);
      try {
        drawContext.BeginRender(renderContext);
        try {
          // Every fragment is drawn at every cell, so the drawing holds fragments.Length ×
          // cells.Length copies.
          foreach (var fragment in fragments) {
            foreach (var cell in cells) {
              // Example: cellSize (4, 6) at column 5, row 10 gives (2, 6) minus drawOffset.
              Vector2 translation =
                new Vector2(
                  cellSize.X*cell.Column/10,
                  cellSize.Y*cell.Row/10)
                -drawOffset;
              ((ElementDrawFragmentContextWpf2D)drawContext).PushTransform(translation);
              // PopTransform sits in finally so a failed draw cannot leave a translation stacked
              // under the next cell.
              try {
                fragment.DrawSafely((ElementDrawFragmentContextWpf2D)drawContext);
              }
              finally {
                ((ElementDrawFragmentContextWpf2D)drawContext).PopTransform();
              }
            }
          }
        }
        finally {
          drawContext.EndRender();
        }
      }
      finally {
        if (drawContext != null) {
          ((IDisposable)drawContext).Dispose();
        }
      }
    }
    finally {
      // Closing commits the recorded drawing into the group; the brush below is built from the
      // group only after this point.
      if ( drawingContext != null ) drawingContext.Close();
    }

    // The viewbox and viewport have the same size with Stretch.None, so the drawing repeats at its
    // recorded scale with period tileSize.
    var viewbox =
      new M2D.Rect2D(Vector2.Zero, tileSize);
    var viewport =
      new M2D.Rect2D(tileOrigin + drawOffset, tileSize);

    RotateTransform rotation = null;
    // Rotation is skipped for near-zero angles and otherwise pivots on tileOrigin.
    if ( !AngleType.IsTinyDirection( tileAngle ) ) {
      rotation =
        new RotateTransform(
          AngleType.ToDegree( tileAngle ),
          tileOrigin.X,
          tileOrigin.Y);
    }

    var brush =
      new DrawingBrush(group);
    brush.TileMode = TileMode.Tile;
    brush.ViewportUnits = BrushMappingMode.Absolute;
    brush.ViewboxUnits = BrushMappingMode.Absolute;
    brush.Viewbox = (System.Windows.Rect)viewbox;
    brush.Viewport = (System.Windows.Rect)viewport;
    brush.Stretch = Stretch.None;
    brush.Transform = rotation;
    // Freezing makes the brush immutable, which WPF requires before a brush can be used from
    // another thread.
    brush.Freeze();
    return brush;
  }

  /// <summary>
  /// Internal implementation of the brush procurement.
  /// </summary>
  private Brush BuildBrush(
    ElementDrawFragmentContextWpf2D context,
    Model                           model,
    Vector2                         location,
    Nullable<Vector2>               shift)
  {
    // A tiny cell width or height yields no brush, and callers return null in turn.
    if ( cellSize.X <=
      CyteNo.TrendX.Math.Geometry.RealType.TinyValue ) {
      return null;
    }
    if ( cellSize.Y <=
      CyteNo.TrendX.Math.Geometry.RealType.TinyValue ) {
      return null;
    }

    Int32 rowCount;
    TileGrid.GridCell[] cells;
    TileGrid.BuildDigitPattern( patternValue,
      out rowCount,
      out cells);

    // The tile is one cell wide and rowCount cells tall.
    Vector2 tileSize =
      new Vector2(
        cellSize.X,
        cellSize.Y*rowCount);

    // This offset centres the stack of rows on the origin; with cellSize.Y 2 and 5 rows, the tile
    // is 10 tall and the offset is -5 + 1 = -4.
    Vector2 tileOffset =
      new Vector2(
        0,
        -tileSize.Y/2+cellSize.Y/2);

    Vector2 origin = baseOrigin;
    if ( shift.HasValue ) {
      origin += shift.Value;
    }

    Double regulatedAngle =
      AngleType.Regulate( angle );
    Vector2 reference = location;
    if ( shift.HasValue ) {
      reference += shift.Value;
    }
    Vector2 distance = origin - reference;

    // When the origin is 10000 or more from the reference on either axis, it is pulled to within
    // one tile of the reference. The pattern phase is kept because only whole tiles are dropped.
    if ( System.Math.Abs( distance.X ) >= 10000.0 ||
         System.Math.Abs( distance.Y ) >= 10000.0 ) {
      if ( regulatedAngle != 0.0 ) {
        CyteNo.TrendX.Math.Geometry.Matrix2D inverse =
          CyteNo.TrendX.Math.Geometry.Matrix2D.Rotation(
            -regulatedAngle );
        reference.TransformPoint( inverse );
        distance.TransformVector( inverse );
      }
      // C# % keeps the dividend's sign. With distance.X 12345 and tile width 10, origin.X becomes
      // reference.X + 5; with -12345, it becomes reference.X - 5.
      origin.X = reference.X+distance.X%tileSize.X;
      origin.Y = reference.Y+distance.Y%tileSize.Y;
      if ( regulatedAngle != 0.0 ) {
        CyteNo.TrendX.Math.Geometry.Matrix2D rotation =
          CyteNo.TrendX.Math.Geometry.Matrix2D.Rotation(
            regulatedAngle );
        origin.TransformPoint( rotation );
      }
    }

    Vector2 frameOrigin;
    Vector2 frameAxisU;
    Vector2 frameAxisV;
    TileGrid.ComputeRotatedFrame(
      tileOffset,
      tileSize,
      origin,
      regulatedAngle,
      out frameOrigin,
      out frameAxisU,
      out frameAxisV);

    // Only the frame origin from ComputeRotatedFrame is passed on as the tile origin.
    return BuildTiledBrush(
      context,
      model,
      tileSize,
      cells,
      frameOrigin,
      regulatedAngle);
  }

  /// <summary>
  /// This procures the brush fragment for the drawing device context.
  /// </summary>
  public override ElementBrushWpf2D CreateBrush(
    ElementDrawFragmentContextWpf2D context,
    Vector2                         location,
    Nullable<Vector2>               shift)
  {
    // Rendering path: the context drives scaling and pen limits, and no model is needed.
    Brush brush =
      BuildBrush(context, null, location, shift);
    if ( brush == null ) {
      return null;
    }
    var elementBrush =
      new ElementBrushWpf2D(this, brush);

    return elementBrush;
  }

  /// <summary>
  /// This procures the brush fragment for preview.
  /// </summary>
  public override ElementPreviewBrush CreatePreviewBrush(Model model)
  {
    // Preview path: no context, zero location and no shift, so the origin is baseOrigin itself.
    Brush brush =
      BuildBrush(null, model, Vector2.Zero, null);
    if ( brush == null ) {
      return null;
    }

    var previewBrush =
      new ElementPreviewBrush(brush);

    return previewBrush;
  }

}
