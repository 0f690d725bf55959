/*
 * Draws grid lines with Direct3D 11 by turning up to ten graduations of the first grid area into
 * line records and issuing one single-point draw per record. Draw creates the effect and constant
 * buffer once, and rebuilds the record list only when NeedsUpdate returns true for the plane
 * matrix. Before each record's draw call, Draw uploads that record into the constant buffer. Each
 * record holds an origin, direction, spacing and count for a family of parallel lines, plus a
 * shared transform and colour. Release disposes the GPU objects, and the next Draw recreates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using D3DDevice = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice;
using DeviceContext = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.DeviceContext;
using PrimitiveTopology = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology;
using GeometryConverter = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter;
using ColorConverter = CyteNo.TrendX.Graphics.Direct3D.ColorConverter;
using D3DMatrix = CyteNo.TrendX.Graphics.Direct3D.Matrix;
using D3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using D3DColor = CyteNo.TrendX.Graphics.Direct3D.Color;

/// <summary>
/// Direct3D11用視覚化モデルコントロールのグリッドシェーダです。
/// </summary>
internal sealed class GridLineRenderer2 : GridRendererBase
{
   /// <summary>
   /// グリッド用データを格納する定数バッファです。
   /// </summary>
   private ConstantBuffer<LineInstance> constantBuffer;

   /// <summary>
   /// グリッドエフェクトです。
   /// </summary>
   private Effect effect;

   /// <summary>
   /// グリッドパスです。
   /// </summary>
   private EffectPass pass;

   /// <summary>
   /// グリッドを構成する線を格納するリストです。
   /// </summary>
   private List<LineInstance> lines;

   /// <summary>
   /// グリッドを構成する線を生成します。
   /// </summary>
   /// <param name="grid">
   /// 描画対象の<see cref="GridSnapshot" />。
   /// </param>
   /// <param name="area">
   /// 指定した<see cref="GridGraduation" />が所属する<see cref="GridArea" />。
   /// </param>
   /// <param name="graduation">
   /// 基準となる<see cref="GridGraduation" />。
   /// </param>
   /// <param name="bounds">
   /// グリッドの編集領域。
   /// </param>
   private void AddGraduationLines(GridSnapshot grid, GridArea area, GridGraduation graduation, Rect3D bounds)
   {
      // Axis graduations add no lines here; only other graduation types produce records.
      switch (graduation.Type)
      {
         case GridGraduationType.XAxis:
         case GridGraduationType.YAxis:
            return;
      }

      Matrix4 matrix = GetGraduationMatrix(grid, area, graduation);
      Vector2 interval = graduation.Interval;
      // Absolute values keep the spacing positive, so the sign of the graduation's interval cannot
      // reverse the offset applied from firstRow or firstColumn.
      interval.X = Math.Abs(interval.X);
      interval.Y = Math.Abs(interval.Y);
      bool isInfinity = graduation.IsInfinity;
      Line2D rowLine, columnLine;
      int step, firstRow, lastRow, firstColumn, lastColumn;
      GetGraduationRange(grid, area, graduation, interval, isInfinity, bounds, out rowLine, out columnLine, out step, out firstRow, out lastRow, out firstColumn, out lastColumn);
      // One struct is reused for both records. List.Add copies a struct value, so overwriting
      // Origin, Direction, Size and ItemCount for the columns does not change the row record
      // already in the list.
      LineInstance item = default(LineInstance);
      item.Transform = GeometryConverter.ToDirect3D(matrix);
      item.Color = ColorConverter.ToDirect3D(graduation.Color);

      // int.MinValue in firstRow marks that there are no row lines to add; firstColumn uses the
      // same marker below.
      if (firstRow != int.MinValue)
      {
         // Example: interval.Y 0.5 and step 2 give a spacing of 1.0; with firstRow -3 the origin
         // moves by -3.0, and lastRow 4 gives a count of 8. An infinite graduation uses zero
         // spacing, so its origin is not shifted.
         double rowInterval = isInfinity ? 0.0 : interval.Y * step;
         Line2D line = rowLine;
         line.Origin.Y += rowInterval * firstRow;
         item.Origin = GeometryConverter.ToDirect3D(line.Origin);
         item.Direction = GeometryConverter.ToDirect3D(line.Vector);
         // Row spacing goes in Y with X left at zero; the column record below uses the opposite
         // arrangement.
         item.Size = new D3DVector2(0f, (float)rowInterval);
         item.ItemCount = (uint)(lastRow - firstRow + 1);
         lines.Add(item);
      }

      if (firstColumn == int.MinValue)
      {
         return;
      }

      double columnInterval = isInfinity ? 0.0 : interval.X * step;
      Line2D line2 = columnLine;
      line2.Origin.X += columnInterval * firstColumn;
      item.Origin = GeometryConverter.ToDirect3D(line2.Origin);
      item.Direction = GeometryConverter.ToDirect3D(line2.Vector);
      item.Size = new D3DVector2((float)columnInterval, 0f);
      item.ItemCount = (uint)(lastColumn - firstColumn + 1);
      lines.Add(item);
   }

   /// <summary>
   /// グリッドを構成する線を生成します。
   /// </summary>
   /// <param name="context">
   /// 描画に使用する<see cref="ElementDrawFragmentContextDirect3D11" />。
   /// </param>
   private void BuildLines(ElementDrawFragmentContextDirect3D11 context)
   {
      // The list is cleared and reused rather than reallocated on every rebuild.
      if (lines != null)
      {
         lines.Clear();
      }
      else
      {
         lines = new List<LineInstance>();
      }

      GridSnapshot grid = context.GridSource;
      // Only the first area is read, and Take limits it to at most ten graduations.
      GridArea gridArea = grid.SnapGrid.Areas[0];
      IEnumerable<GridGraduation> enumerable = gridArea.Graduations.Take(10);
      Rect3D bounds = grid.EditArea;
      foreach (GridGraduation item in enumerable)
      {
         AddGraduationLines(grid, gridArea, item, bounds);
      }
   }

   /// <summary>
   /// 必要なリソースを作成します。
   /// </summary>
   /// <param name="context">
   /// 描画に使用する<see cref="ElementDrawFragmentContextDirect3D11" />。
   /// </param>
   private void CreateResources(ElementDrawFragmentContextDirect3D11 context)
   {
      // effect doubles as the created-flag; the constant buffer and pass are created and bound
      // only alongside it.
      if (effect != null)
      {
         return;
      }

      D3DDevice d3DDevice = context.D3d11Device;
      constantBuffer = new ConstantBuffer<LineInstance>(d3DDevice, false);
      effect = ShaderUtility.CreateEffect(d3DDevice, GetType(), ModelViewControlDirect3D11.b("㦱೩⮌䑅⍊浙ᡬ㤭⾰え┳乵谷٨装┪਼᳾㸿傀㭁➄䥆稈⭊殌$┎㰐㴒㠔᳖ᴘ䄚渜↞", 2), EffectFlags.None);
      pass = effect.Techniques[0u].Passes[0u];
      // The effect's two named constant buffers are bound here: the first to the context's shared
      // buffer, the second to this renderer's per-record buffer.
      EffectConstantBuffer effectConstantBuffer = effect.ConstantBuffers[ModelViewControlDirect3D11.b("㎷", 2)];
      EffectConstantBuffer effectConstantBuffer2 = effect.ConstantBuffers[ModelViewControlDirect3D11.b("㎣", 2)];
      effectConstantBuffer.ConstantBuffer = context.CommonConstantBuffer;
      effectConstantBuffer2.ConstantBuffer = constantBuffer.Buffer;
      effect.Optimize();
   }

   /// <summary>
   /// 破棄します。
   /// </summary>
   public override void Release()
   {
      if (effect != null)
      {
         // Setting the fields to null lets CreateResources rebuild everything on the next Draw,
         // because it checks effect.
         effect.Dispose();
         effect = null;
      }

      if (constantBuffer != null)
      {
         constantBuffer.Dispose();
         constantBuffer = null;
      }

      base.Release();
   }

   /// <summary>
   /// グリッドを描画します。
   /// </summary>
   /// <param name="context">
   /// 描画に使用する<see cref="ElementDrawFragmentContextDirect3D11" />。
   /// </param>
   protected override void Draw(ElementDrawFragmentContextDirect3D11 context)
   {
      CreateResources(context);
      DeviceContext deviceContext = context.D3d11Context;
      GridSnapshot grid = context.GridSource;
      // Lines are rebuilt only when NeedsUpdate returns true for the plane matrix; otherwise the
      // previous list is drawn again.
      if (NeedsUpdate(grid.PlaneMatrix))
      {
         BuildLines(context);
      }

      // lines stays null until the first rebuild, and is empty when every graduation was an axis
      // or had no range.
      if (lines == null || lines.Count == 0)
      {
         return;
      }

      // With no input layout and a point list, each draw call sends one vertex, so all line data
      // reaches the effect through the constant buffers.
      deviceContext.IA.InputLayout = null;
      deviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
      pass.Apply(0u, deviceContext);
      foreach (LineInstance item in lines)
      {
         // Uploading must come before each Draw call, because each record replaces the previous
         // contents of the shared buffer.
         constantBuffer.SetData(deviceContext, item);
         deviceContext.Draw(1u, 0u);
      }
   }

   public GridLineRenderer2()
   {
   }

   /// <summary>
   /// Field order sets the memory layout uploaded by SetData into the effect's constant buffer, so
   /// reordering or removing fields changes what the effect reads.
   /// </summary>
   private struct LineInstance
   {
      public D3DMatrix Transform;

      public D3DVector2 Origin;

      public D3DVector2 Direction;

      /// <summary>
      /// 線の間隔です。
      /// </summary>
      public D3DVector2 Size;

      /// <summary>
      /// 線の本数です。
      /// </summary>
      public uint ItemCount;

      private float padding;

      /// <summary>
      /// 色を取得・設定する。
      /// </summary>
      public D3DColor Color;
   }
}
