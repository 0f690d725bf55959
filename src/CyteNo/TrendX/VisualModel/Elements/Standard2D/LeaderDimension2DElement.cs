/*
 * Models a leader dimension: a polyline whose first segment can carry a terminal, plus a text
 * component and an elliptical text frame, each switched on by a flag in Component. Draw picks one
 * of four device-specific methods by context type, and each emits the leader with its terminal,
 * then the text, then the frame. Every operation enters through OperateCore(ElementOperation),
 * which tests the operation's type and calls the matching typed overload; the Operate methods
 * marked obsolete forward to the same overloads. The terminal position is never stored but
 * recomputed from the first segment, so anything that moves the polyline also moves the terminal.
 * Text and font changes measure the text width before the change, then resize the leader's final
 * segment through AdjustLeaderLength.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
  /// <summary>
  /// 引出線寸法は、直線寸法から分離した寸法です。
  /// </summary>
  public class LeaderDimension2DElement : Dimension2DElement
  {
    /// <summary>
    /// 文字の基点トラッカーのタグです。
    /// </summary>
    private const uint TextOriginTrackerTag = 0x80000000u;

    /// <summary>
    /// 引出線を取得または設定します。
    /// </summary>
    public Polyline2D Polyline;

    /// <summary>
    /// 端子を取得または設定します。
    /// </summary>
    public DimensionTerminal2DElementComponent Terminal;

    /// <summary>
    /// 枠を取得または設定します。
    /// </summary>
    public DimensionTextFrame2DElementComponent TextFrame;

    /// <summary>
    /// 文字を取得または設定します。
    /// </summary>
    public Text2DElementComponent Text;

    #region Directx一時仕様
    /// <summary>
    /// Draws the leader, the text and the frame, in that order, through an
    /// ElementDrawContextDirect3D112D context. The leader and frame are emitted only when the
    /// context condition includes Normal, while the text is drawn whenever the Text flag is set.
    /// The other three device Draw methods follow the same steps with their own pen and fragment
    /// types, so a change here needs the same change in each of them.
    /// </summary>
    private void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
    {
      Model model = context.Model;
      // Element-to-section matrix. Null means the stored coordinates are drawn as they are, so no
      // copy of the polyline is made.
      Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
      // 引出線
      if ((context.Condition & ElementDrawCondition2D.Normal) != 0)
      {
        ElementPenFragmentDirect3D112D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
        // CreatePen may return null. Then the leader and its terminal are skipped, but the text
        // and frame below are still handled.
        if (pen != null)
        {
          Polyline2D polyline = Polyline;
          if (matrix != null)
          {
            // Transform changes the polyline it is called on, so a clone is transformed.
            // Transforming Polyline directly would move the stored element each time it is drawn.
            polyline = polyline.Clone();
            polyline.Transform(matrix.Value);
          }
          // Values passed to the fragment when the terminal flag is off or there is no first line:
          // type None, zero position, zero size and zero angle.
          TerminalType terminalType = TerminalType.None;
          Vector2 position = Vector2.Zero;
          double size = 0d;
          double angle = 0d;
          if ((Component & DimensionComponents2D.Terminal0) != 0)
          {
            // Taken from the transformed copy, so the terminal position and angle are in section
            // coordinates, matching the polyline the fragment draws.
            Line2D? line = GetFirstLine(polyline);
            if (line != null)
            {
              // 端子を描画します。
              size = GetTerminalSize(model, Terminal);
              // Terminal.Position scales the first segment's vector from its origin, so it places
              // the terminal along the segment that starts at point 0.
              position = line.Value.Origin + line.Value.Vector * Terminal.Position;
              Vector2 direction = line.Value.Vector;
              // Adds π to the direction of the first segment, so the terminal faces from point 1
              // back toward point 0.
              angle = direction.Angle + AngleType.Pi;
              terminalType = Terminal.Type;
            }
          }
          TerminalPolylineElementDrawFragmentDirect3D112D fragment = new TerminalPolylineElementDrawFragmentDirect3D112D(pen, polyline, terminalType, position, size, angle);
          context.AddFragment(fragment);
        }
      }
      // 文字
      if ((Component & DimensionComponents2D.Text) != 0)
        Text.Draw(context, modifier, States, true);
      // 枠
      if ((context.Condition & ElementDrawCondition2D.Normal) != 0)
      {
        // The frame is drawn with the leader's PenColor and the same element-to-section matrix as
        // the leader, and only under the Normal condition.
        if ((Component & DimensionComponents2D.TextFrame) != 0)
          TextFrame.Draw(context, States, PenColor, matrix);
      }
    }

    #endregion

    #region OperateCore(GetTrackersElementOperation,OperationElementModifier )
    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
    {
      // Move trackers carry the vertex index as their tag, and the Track handler reads it back. A
      // null or empty point array returns false without adding any tracker.
      Vector2[] points = Polyline.Points;
      IEnumerable<Line2D> edges = Polyline.Edges;
      if (points == null)
        return false;
      if (points.Length == 0)
        return false;
      // Trackers are placed through the element-to-section matrix; the Track handler maps the drag
      // back with the section-to-element matrix.
      Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
      // The text-origin tracker is added only when the Text flag is set and the text is not empty,
      // and it comes before any vertex tracker.
      if ((Component & DimensionComponents2D.Text) != 0)
      {
        if (!string.IsNullOrEmpty(Text.Text))
          Text.AddOriginTracker(operation, modifier, TextOriginTrackerTag);
      }
      TrackerType trackerType = TrackerType.Move;
      TrackerType edgeTrackerType = TrackerType.Edge;

      uint tag = 0u;
      // A single point gets one Move tracker tagged 0 and no Edge tracker.
      if (points.Length == 1)
      {
        operation.AddTracker(matrix, trackerType, points[0], tag);
        return true;
      }
      // Each edge adds a Move tracker at its start, tagged with the running counter. From the
      // second edge on, it also adds an Edge tracker at the edge's centre with the same tag, so an
      // Edge tag is never 0 and the first edge, which carries the terminal, cannot be dragged as a
      // whole. Example: with three points and two edges, Move tags 0 and 1 go to points 0 and 1,
      // Edge tag 1 goes to the middle of the segment from point 1 to point 2, and the last point
      // gets Move tag 2 below.
      foreach (Line2D edge in edges)
      {
        Vector2 position = edge.Start;
        Vector2 center = edge.Center;
        operation.AddTracker(matrix, trackerType, position, tag, true);
        if (tag != 0u)
          operation.AddTracker(matrix, edgeTrackerType, center, tag, true);
        tag++;
      }
      {
        // The last point gets a Move tracker whose tag is the number of edges enumerated. That
        // equals the last index when the edges are the n−1 segments of n points.
        Vector2 position = points[points.Length - 1];
        operation.AddTracker(matrix, trackerType, position, tag, true);
      }

      return true;
    }
    #endregion

    #region OperateCore(TrackElementOperation,OperationElementModifier )
    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
    {
      // The text-origin tracker is tried first. If Text.Track handles it, the method returns at
      // once and the polyline is not touched.
      if (Text.Track(operation, modifier, TextOriginTrackerTag))
        return true;
      Vector2[] points = Polyline.Points;
      if (points == null)
        return false;
      if (points.Length == 0)
        return false;
      // The tracker tag is read as a vertex index, which for an Edge tracker is the edge's start
      // index. A tag outside the point array returns false.
      int index = (int)operation.Tracker.Tag;
      if (index < 0)
        return false;
      if (index >= points.Length)
        return false;
      bool success = false;
      int endIndex = points.Length - 1;
      // The last point before the move. Its displacement is applied to the text afterwards, so the
      // text follows the end of the leader.
      Vector2 oldVector = points[endIndex];
      // The drag vector arrives in section coordinates and is mapped back with the
      // section-to-element matrix. TransformVector is used because the value is a displacement,
      // not a position.
      Vector2 vector = (Vector2)operation.Vector;
      Matrix2D? matrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
      if (matrix != null)
        vector.TransformVector(matrix.Value);
      switch (operation.Tracker.Type)
      {
        // With Restricts set, the restricted move is tried first. If it returns false, the plain
        // move is applied instead, so a Move or Edge drag with a valid tag always changes the
        // points. Other tracker types leave success false.
        case TrackerType.Move:
          if (operation.Restricts)
            success = MovePointRestricted(points, index, vector);
          if (!success)
            success = MovePoint(points, index, vector);
          break;
        // An Edge tag moves the points at index and index+1 together.
        case TrackerType.Edge:
          if (operation.Restricts)
            success = MoveEdgeRestricted(points, index, vector);
          if (!success)
            success = MoveEdge(points, index, vector);
          break;
      }
      // Only a change of the last point moves the text. Example: dragging the last vertex by (5,
      // 0) moves points[endIndex] by (5, 0) and the text by the same amount. A restricted move of
      // the vertex before it can also slide the last point, and the text follows that change too.
      if (success)
        Text.Translate(points[endIndex] - oldVector);
      return success;
    }
    #endregion

    #region プライベート メソッド
    #region 端子位置
    /// <summary>
    /// Returns the first segment of the given polyline. It gives null for no points, a zero-length
    /// line from point 0 to itself for one point, and the line from point 0 to point 1 otherwise.
    /// </summary>
    private static Line2D? GetFirstLine(Polyline2D polyline)
    {
      if (polyline.Points == null)
        return null;
      if (polyline.Points.Length == 0)
        return null;
      int startIndex = 0, endIndex = 0;
      if (polyline.Points.Length >= 2)
        endIndex = 1;
      return Line2D.FromStartEnd(
        polyline.Points[startIndex],
        polyline.Points[endIndex]
      );
    }
    /// <summary>
    /// Uses the stored Polyline, so the result is in element coordinates, unlike the Draw methods,
    /// which pass the transformed copy.
    /// </summary>
    private Line2D? GetFirstLine()
    {
      return GetFirstLine(Polyline);
    }
    /// <summary>
    /// 端子位置を取得します。
    /// </summary>
    /// <returns>端子位置。</returns>
    private Vector2? GetTerminalPosition()
    {
      // Terminal position in element coordinates, or null when the terminal flag is off or the
      // polyline has no points. GetGeometries and SetGeometries use it in place of point 0 in the
      // exchanged geometry.
      if ((Component & DimensionComponents2D.Terminal0) == 0)
        return null;
      Line2D? line = GetFirstLine();
      if (line == null)
        return null;
      return line.Value.Origin + line.Value.Vector * Terminal.Position;
    }
    /// <summary>
    /// Frame centre, or null when the frame flag is off. Whether it is null decides whether a frame
    /// point appears in the geometry list.
    /// </summary>
    private Vector2? GetTextFrameCenter()
    {
      if ((Component & DimensionComponents2D.TextFrame) != 0)
        return TextFrame.Ellipse.Center;
      else
        return null;
    }
    /// <summary>
    /// Alignment origin of the text rectangle for the current alignment, or null when the Text flag
    /// is off. Like the frame centre, whether it is null decides whether a text point appears in
    /// the geometry list.
    /// </summary>
    private Vector2? GetTextAlignmentOrigin()
    {
      if ((Component & DimensionComponents2D.Text) != 0)
        return TextUtility.GetAlignmentOrigin(Text.AlignmentRect, Text.Alignment);
      else
        return null;
    }
    #endregion

    #region OperateCore(GetGeometriesElementOperation,OperationElementModifier )
    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
    {
      // Adds up to three geometries in a fixed order: the polyline, then the frame centre if the
      // frame flag is set, then the text alignment origin if the Text flag is set. SetGeometries
      // reads the list in the same order with the same flag tests, so the flags must not change
      // between the two calls.
      Polyline2D polyline = Polyline.Clone();
      Vector2? beginVector, textVector, textAlignmentVector;
      beginVector = GetTerminalPosition();
      textVector = GetTextFrameCenter();
      textAlignmentVector = GetTextAlignmentOrigin();
      // Point 0 of the clone is replaced by the terminal position, so an editor sees the terminal
      // rather than the raw leader start. This happens only when a first line exists, which needs
      // at least one point, so index 0 is in range.
      if (beginVector != null)
      {
        Vector2 fixedBeginVector = beginVector.Value;
        polyline.Points[0] = fixedBeginVector;
      }
      operation.Geometries.Add(polyline);
      if (textVector != null)
        operation.Geometries.Add(textVector.Value);
      if (textAlignmentVector != null)
        operation.Geometries.Add(textAlignmentVector.Value);
      return true;
    }
    #endregion

    #region OperateCore(SetGeometriesElementOperation,OperationElementModifier )
    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
    {
      // Reads items from the front of operation.Geometries in the order GetGeometries wrote them
      // and removes each one it reads. The first item is always taken; the frame and text items
      // are taken only when the current flags show they were written.
      bool success = false;
      Vector2? beginVector, textVector, textAlignmentVector;
      beginVector = GetTerminalPosition();
      textVector = GetTextFrameCenter();
      textAlignmentVector = GetTextAlignmentOrigin();
      // Index 0 is read without checking the list's length, so the caller must supply at least one
      // item.
      object geometry = operation.Geometries[0];
      operation.Geometries.RemoveAt(0);
      if (geometry is Polyline2D)
      {
        Polyline2D polyline = (Polyline2D)geometry;
        if (beginVector != null)
        {
          Vector2 fixedBeginVector = beginVector.Value;
          // The incoming point 0 is the edited terminal position. Its offset from the current
          // terminal position is added to the stored point 0. Example: with the current terminal
          // at (5,0) and an incoming point 0 of (7,1), the delta is (2,1), so a stored point 0 of
          // (0,0) becomes (2,1). The terminal position is taken before Polyline is replaced, and
          // this step relies on that.
          Vector2 delta = polyline.Points[0] - fixedBeginVector;
          polyline.Points[0] = Polyline.Points[0] + delta;
        }
        // The incoming polyline object becomes the element's leader; it is not cloned here.
        Polyline = polyline;
        success = true;
      }
      Vector2? textDelta = null;
      Vector2? textAlignmentDelta = null;
      if (textVector != null)
      {
        geometry = operation.Geometries[0];
        operation.Geometries.RemoveAt(0);
        if (geometry is Vector2)
          textDelta = (Vector2)geometry - textVector.Value;
      }
      if (textAlignmentVector != null)
      {
        geometry = operation.Geometries[0];
        operation.Geometries.RemoveAt(0);
        if (geometry is Vector2)
          textAlignmentDelta = (Vector2)geometry - textAlignmentVector.Value;
      }
      if (textDelta != null || textAlignmentDelta != null)
      {
        // Squared lengths compare the two moves. An absent move counts as −1, so a present one
        // always wins, and on a tie the frame move wins. The chosen move is applied to both the
        // frame centre and the text rectangle, so they stay together. Example: a frame move of
        // (3,4), squared 25, and an alignment move of (1,0), squared 1, apply (3,4) to both.
        double textDeltaLength = textDelta != null ? textDelta.Value.SquareLength : -1d;
        double textAlignmentDeltaLength = textAlignmentDelta != null ? textAlignmentDelta.Value.SquareLength : -1d;
        Vector2 delta = textDeltaLength >= textAlignmentDeltaLength ? textDelta.Value : textAlignmentDelta.Value;
        TextFrame.Ellipse.Center += delta;
        Text.AlignmentRect.Origin += delta;
        success = true;
      }

      // True when a polyline was taken or either text point moved.
      return success;
    }
    #endregion

    #region Devices
    /// <summary>
    /// Same steps as the Direct3D112D method, with ElementDrawContextDirect2D1 pen and fragment
    /// types. The leader and frame depend on the Normal condition; the text depends only on its
    /// flag.
    /// </summary>
    private void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
    {
      Model model = context.Model;
      Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
      // 引出線
      if ((context.Condition & ElementDrawCondition2D.Normal) != 0)
      {
        ElementPenFragmentDirect2D1 pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
        if (pen != null)
        {
          // Cloned before transforming, so the stored leader stays in element coordinates.
          Polyline2D polyline = Polyline;
          if (matrix != null)
          {
            polyline = polyline.Clone();
            polyline.Transform(matrix.Value);
          }
          TerminalType terminalType = TerminalType.None;
          Vector2 position = Vector2.Zero;
          double size = 0d;
          double angle = 0d;
          if ((Component & DimensionComponents2D.Terminal0) != 0)
          {
            // First line of the transformed copy, so the terminal is placed in section
            // coordinates.
            Line2D? line = GetFirstLine(polyline);
            if (line != null)
            {
              // 端子を描画します。
              size = GetTerminalSize(model, Terminal);
              position = line.Value.Origin + line.Value.Vector * Terminal.Position;
              Vector2 direction = line.Value.Vector;
              angle = direction.Angle + AngleType.Pi;
              terminalType = Terminal.Type;
            }
          }
          TerminalPolylineElementDrawFragmentDirect2D1 fragment = new TerminalPolylineElementDrawFragmentDirect2D1(pen, polyline, terminalType, position, size, angle);
          context.AddFragment(fragment);
        }
      }
      // 文字
      if ((Component & DimensionComponents2D.Text) != 0)
        Text.Draw(context, modifier, States, true);
      // 枠
      if ((context.Condition & ElementDrawCondition2D.Normal) != 0)
      {
        if ((Component & DimensionComponents2D.TextFrame) != 0)
          TextFrame.Draw(context, States, PenColor, matrix);
      }
    }
    /// <summary>
    /// Gdi2D version of the same drawing steps. Keep it in step with the other three Draw methods.
    /// </summary>
    private void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier)
    {
      Model model = context.Model;
      Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
      // 引出線
      if ((context.Condition & ElementDrawCondition2D.Normal) != 0)
      {
        ElementPenFragmentGdi2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
        if (pen != null)
        {
          Polyline2D polyline = Polyline;
          if (matrix != null)
          {
            polyline = polyline.Clone();
            polyline.Transform(matrix.Value);
          }
          TerminalType terminalType = TerminalType.None;
          Vector2 position = Vector2.Zero;
          double size = 0d;
          double angle = 0d;
          if ((Component & DimensionComponents2D.Terminal0) != 0)
          {
            Line2D? line = GetFirstLine(polyline);
            if (line != null)
            {
              // 端子を描画します。
              size = GetTerminalSize(model, Terminal);
              position = line.Value.Origin + line.Value.Vector * Terminal.Position;
              Vector2 direction = line.Value.Vector;
              angle = direction.Angle + AngleType.Pi;
              terminalType = Terminal.Type;
            }
          }
          TerminalPolylineElementDrawFragmentGdi2D fragment = new TerminalPolylineElementDrawFragmentGdi2D(pen, polyline, terminalType, position, size, angle);
          context.AddFragment(fragment);
        }
      }
      // 文字
      if ((Component & DimensionComponents2D.Text) != 0)
        Text.Draw(context, modifier, States, true);
      // 枠
      if ((context.Condition & ElementDrawCondition2D.Normal) != 0)
      {
        if ((Component & DimensionComponents2D.TextFrame) != 0)
          TextFrame.Draw(context, States, PenColor, matrix);
      }
    }
    /// <summary>
    /// Wpf2D version of the same drawing steps, with the same Normal-condition rules for the leader
    /// and frame.
    /// </summary>
    private void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier)
    {
      Model model = context.Model;
      Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
      // 引出線
      if ((context.Condition & ElementDrawCondition2D.Normal) != 0)
      {
        ElementPenFragmentWpf2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
        if (pen != null)
        {
          Polyline2D polyline = Polyline;
          if (matrix != null)
          {
            polyline = polyline.Clone();
            polyline.Transform(matrix.Value);
          }
          TerminalType terminalType = TerminalType.None;
          Vector2 position = Vector2.Zero;
          double size = 0d;
          double angle = 0d;
          if ((Component & DimensionComponents2D.Terminal0) != 0)
          {
            Line2D? line = GetFirstLine(polyline);
            if (line != null)
            {
              // 端子を描画します。
              size = GetTerminalSize(model, Terminal);
              position = line.Value.Origin + line.Value.Vector * Terminal.Position;
              Vector2 direction = line.Value.Vector;
              angle = direction.Angle + AngleType.Pi;
              terminalType = Terminal.Type;
            }
          }
          TerminalPolylineElementDrawFragmentWpf2D fragment = new TerminalPolylineElementDrawFragmentWpf2D(pen, polyline, terminalType, position, size, angle);
          context.AddFragment(fragment);
        }
      }
      // 文字
      if ((Component & DimensionComponents2D.Text) != 0)
        Text.Draw(context, modifier, States, true);
      // 枠
      if ((context.Condition & ElementDrawCondition2D.Normal) != 0)
      {
        if ((Component & DimensionComponents2D.TextFrame) != 0)
          TextFrame.Draw(context, States, PenColor, matrix);
      }
    }
    #endregion
    #region 頂点操作
    /// <summary>
    /// Returns the index when it lies within the array, otherwise −1. Callers test for −1 to detect
    /// the ends of the polyline.
    /// </summary>
    private static int ValidateIndex(Vector2[] points, int index)
    {
      if (index < 0)
        return -1;
      else if (index >= points.Length)
        return -1;
      else
        return index;
    }
    /// <summary>
    /// Unrestricted vertex move. It always succeeds, so it serves as the fallback when the
    /// restricted move fails.
    /// </summary>
    private static bool MovePoint(Vector2[] points, int index, Vector2 delta)
    {
      points[index] += delta;
      return true;
    }
    /// <summary>
    /// Unrestricted edge move: both ends of the edge that starts at index shift by the same delta.
    /// </summary>
    private static bool MoveEdge(Vector2[] points, int index, Vector2 delta)
    {
      int endIndex = ValidateIndex(points, index + 1);

      points[index] += delta;
      points[endIndex] += delta;
      return true;
    }
    /// <summary>
    /// Intersects the moved line with the line through points[index] and its neighbour on the far
    /// side. When there is no such neighbour, because index is an end of the polyline, the moved
    /// line's End is returned instead. A null from Intersect is passed on, and the caller decides
    /// how to handle it.
    /// </summary>
    private static Vector2? IntersectAdjacent(Vector2[] points, int index, int adjacentIndex, InfiniteLine2D line)
    {
      if (adjacentIndex >= 0)
      {
        InfiniteLine2D adjacentLine = InfiniteLine2D.FromStartEnd(points[index], points[adjacentIndex]);
        return line.Intersect(adjacentLine);
      }
      return line.End;
    }
    /// <summary>
    /// Moves a vertex while keeping the directions of the segments on either side. Each
    /// neighbouring segment's line is shifted by delta, and the neighbour is slid along its own
    /// next segment to meet it. A side whose neighbour cannot be solved is handled by keeping the
    /// vertex on that side's original line. Returns false with the points unchanged when neither
    /// side is solved or the fallback intersection fails.
    /// </summary>
    private static bool MovePointRestricted(Vector2[] points, int index, Vector2 delta)
    {
      int previousIndex = ValidateIndex(points, index - 1);
      int nextIndex = ValidateIndex(points, index + 1);
      Vector2? previousPoint = null;
      Vector2? nextPoint = null;
      // The side toward the previous vertex is skipped for index 1, so point 0, where the terminal
      // sits, is never slid. Instead, the branch below keeps point 1 on the line through points 0
      // and 1.
      if (index != 1 && previousIndex >= 0)
      {
        InfiniteLine2D line = InfiniteLine2D.FromStartEnd(points[index], points[previousIndex]);
        line.Origin = line.Origin + delta;
        int beforePreviousIndex = ValidateIndex(points, previousIndex - 1);
        previousPoint = IntersectAdjacent(points, previousIndex, beforePreviousIndex, line);
      }
      if (nextIndex >= 0)
      {
        InfiniteLine2D line = InfiniteLine2D.FromStartEnd(points[index], points[nextIndex]);
        line.Origin = line.Origin + delta;
        int afterNextIndex = ValidateIndex(points, nextIndex + 1);
        nextPoint = IntersectAdjacent(points, nextIndex, afterNextIndex, line);
      }
      // No neighbour was solved, which includes a vertex with no neighbours. The method reports
      // failure so the caller falls back to MovePoint.
      if (previousPoint == null && nextPoint == null)
        return false;
      // The previous side was not solved but the next one was. The vertex goes where its old
      // previous-segment line meets the line from its shifted position to the new next point.
      if (previousIndex >= 0 && previousPoint == null)
      {
        InfiniteLine2D fixedLine = InfiniteLine2D.FromStartEnd(points[index], points[previousIndex]);
        InfiniteLine2D movedLine = InfiniteLine2D.FromStartEnd(points[index] + delta, nextPoint.Value);
        Vector2? intersection = fixedLine.Intersect(movedLine);
        if (intersection == null)
          return false;
        points[index] = intersection.Value;
      }
      else if (nextIndex >= 0 && nextPoint == null)
      {
        // Mirror case for the next side: the vertex stays on its old next-segment line.
        InfiniteLine2D fixedLine = InfiniteLine2D.FromStartEnd(points[index], points[nextIndex]);
        InfiniteLine2D movedLine = InfiniteLine2D.FromStartEnd(points[index] + delta, previousPoint.Value);
        Vector2? intersection = fixedLine.Intersect(movedLine);
        if (intersection == null)
          return false;
        points[index] = intersection.Value;
      }
      else
        points[index] += delta;
      // All intersections were computed from the original points, so the neighbours are written
      // only after every value is known.
      if (previousPoint != null)
        points[previousIndex] = previousPoint.Value;
      if (nextPoint != null)
        points[nextIndex] = nextPoint.Value;
      return true;
    }
    /// <summary>
    /// Shifts a whole edge by delta while keeping the directions of the segments before and after
    /// it. Each end of the shifted edge line is intersected with its adjacent segment's line; at
    /// the last point, where no segment follows, the shifted line's End is used. Returns false with
    /// nothing changed if either intersection fails.
    /// </summary>
    private static bool MoveEdgeRestricted(Vector2[] points, int index, Vector2 delta)
    {
      int startIndex = index;
      int endIndex = ValidateIndex(points, index + 1);
      InfiniteLine2D line = InfiniteLine2D.FromStartEnd(points[startIndex], points[endIndex]);
      line.Origin = line.Origin + delta;
      // Edge trackers are created only for edges starting at index 1 or later, so for tracked
      // edges beforeIndex is a valid vertex.
      int beforeIndex = ValidateIndex(points, startIndex - 1);
      int afterIndex = ValidateIndex(points, endIndex + 1);
      Vector2? startPoint = IntersectAdjacent(points, startIndex, beforeIndex, line);
      if (startPoint == null)
        return false;
      Vector2? endPoint = IntersectAdjacent(points, endIndex, afterIndex, line);
      if (endPoint == null)
        return false;
      points[startIndex] = startPoint.Value;
      points[endIndex] = endPoint.Value;
      return true;
    }
    #endregion
    #endregion


    #region インターナル コンストラクタ
    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    protected LeaderDimension2DElement(ElementFactory factory, ElementStates states, ElementHeader header, DimensionPurpose purpose, DimensionComponents2D component, uint penThickness, uint penDashStyle, uint penColor,
      Polyline2D polyline, DimensionTerminal2DElementComponent terminal, DimensionTextFrame2DElementComponent textFrame, Text2DElementComponent text)
      : base(factory, states, header, purpose, component, penThickness, penDashStyle, penColor)
    {
      // Stores the given objects as they are; CloneCore passes clones of the polyline and text
      // through here.
      Polyline = polyline;
      Terminal = terminal;
      TextFrame = textFrame;
      Text = text;
    }
    #endregion
    #region プロテクテッド コンストラクタ
    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    /// <param name="factory">要素生成クラス。</param>
    protected LeaderDimension2DElement(ElementFactory factory)
      : base(factory)
    {
    }
    #endregion
    #region パブリック コンストラクタ
    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    public LeaderDimension2DElement()
      : this(LeaderDimension2DElementFactory.Instance)
    {
    }
    #endregion

    #region メソッド
    #region CloneCore, CloneResource
    /// <summary>
    /// 要素の複製を返します。
    /// </summary>
    /// <returns>このオブジェクトのコピーからなる新しいオブジェクトです。</returns>
    protected override Element CloneCore()
    {
      Polyline2D polyline = Polyline.Clone();
      Text2DElementComponent text = Text.Clone();
      // The polyline and text are cloned, while Terminal and TextFrame are passed as they are.
      LeaderDimension2DElement clone = new LeaderDimension2DElement(Factory, States, Header, Purpose, Component, PenThickness, PenDashStyle, PenColor, polyline, Terminal, TextFrame, text);
      return clone;
    }

    /// <summary>
    /// 要素の複製により生まれた要素に、複製元の要素が内包する資源の複製を与えます。
    /// </summary>
    /// <param name="source">このオブジェクトのコピーからなる新しいオブジェクトに、このオブジェクトが内包する資料のコピーからなる新しいオブジェクトを与えるために、複製元であるオブジェクトを指定します。</param>
    protected override void CloneResource(Element source)
    {
      // The argument is the element this one was cloned from. Only the text's resource is copied
      // here.
      LeaderDimension2DElement sourceElement = (LeaderDimension2DElement)source;
      Text.CloneResource(sourceElement.Text);
    }
    #endregion

    #region ResourceIndependent
    /// <summary>
    /// 要素が内包する資源を破棄します。
    /// </summary>
    /// <param name="context">資源の破棄に用いるコンテキストです。</param>
    /// <param name="completely">完全に破棄するかどうかを指定します。</param>
    public override void DisposeResource(ResourceDisposeContext context, bool completely)
    {
      // The text releases its resource before the base element releases its own.
      Text.DisposeResource(context, completely);
      base.DisposeResource(context, completely);
    }
    #endregion

    #region Serializer
    /// <summary>
    /// このインスタンスを保存します。
    /// </summary>
    /// <param name="storer">このインスタンスを保存するストレージ。</param>
    /// <param name="element">このインスタンスを書き込む <see cref="XmlElement"/>。</param>
    protected override void SaveCore(DocumentStorer storer, XmlElement element)
    {
      // Base data is written first. The polyline goes into an attribute in its string form, which
      // LoadCore reads back with Polyline2D.TryParse, and each component writes itself under a
      // name from DecodeString.
      base.SaveCore(storer, element);
      #region その他
      element.SetAttribute(
            XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", 17), this.Polyline.ToString());
      #endregion
      // 構成要素
      // Terminal
      this.Terminal.WriteXml(storer, element, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", 17));
      // Frame
      this.TextFrame.SaveAttributes(storer, element, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", 17));
      // Text
      this.Text.Save(storer, element, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", 17));
    }

    /// <summary>
    /// 最初の要素または子要素からなる <see cref="XmlElement"/> から、このインスタンスを読み込みます。
    /// </summary>
    /// <param name="loader">このインスタンスを読み込むローダー。</param>
    /// <param name="element">最初の要素、または、この子要素からなる <see cref="XmlElement"/>。</param>
    protected override void LoadCore(DocumentLoader loader, XmlElement element)
    {
      // All four members are reset to their defaults first, so an attribute or child that is
      // missing, or that fails to parse, leaves the default in place.
      base.LoadCore(loader, element);
      this.Polyline = default(Polyline2D);
      this.Terminal = default(DimensionTerminal2DElementComponent);
      this.TextFrame = default(DimensionTextFrame2DElementComponent);
      this.Text = default(Text2DElementComponent);
      // Names are fetched as atomized objects so the attribute and element names below can be
      // matched with ReferenceEquals. ReferenceEquals matches only the same instance, so this
      // relies on GetAtomizedName returning the instance that the XML names use.
      object nameOf___xamlMember_Points =
        loader.GetAtomizedName(
          XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", 15)
        );
      object nameOf___xamlMember_Terminal =
        loader.GetAtomizedName(
          XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", 15)
        );
      object nameOf___xamlMember_Text =
        loader.GetAtomizedName(
          XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", 15)
        );
      object nameOf___xamlMember_TextFrame =
        loader.GetAtomizedName(
          XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", 15)
        );

      foreach (XmlAttribute itemOf___attribute in element.Attributes)
      {
        object name = itemOf___attribute.Name;
        string value = itemOf___attribute.Value;
        // The do/while(false) lets both break and continue end the handling of one attribute. An
        // unparsable value leaves Polyline at its default.
        do
        {
          #region その他
          if (object.ReferenceEquals(name, nameOf___xamlMember_Points))
          {
            Polyline2D array;
            if (!Polyline2D.TryParse(value, out array))
              break;
            this.Polyline = array;
            continue;
          }
          #endregion

        } while (false);
      }

      foreach (XmlNode itemOf___node in element.ChildNodes)
      {
        // Text, comment and other non-element nodes are skipped.
        if (itemOf___node.NodeType != XmlNodeType.Element)
          continue;
        XmlElement childElement = (XmlElement)itemOf___node;
        object name = childElement.Name;
        if (object.ReferenceEquals(name, nameOf___xamlMember_Terminal))
        {
          // Each matching child resets its member before reading, so if a name appears more than
          // once, the last child wins.
          this.Terminal = default(DimensionTerminal2DElementComponent);
          this.Terminal.ReadXml(loader, childElement);
        }
        else if (object.ReferenceEquals(name, nameOf___xamlMember_TextFrame))
        {
          this.TextFrame = default(DimensionTextFrame2DElementComponent);
          this.TextFrame.LoadAttributes(loader, childElement);
        }
        else if (object.ReferenceEquals(name, nameOf___xamlMember_Text))
        {
          this.Text = default(Text2DElementComponent);
          this.Text.Load(loader, childElement);
        }
      }
    }
    #endregion

    #region OutputDebugDocument
    /// <summary>
    /// 要素について、デバッグ用の文書を生成します。
    /// </summary>
    /// <param name="documentator">文書を処理するための <see cref="DebuggeeDocumentator"/>。</param>
    public override void OutputDebugDocument(DebuggeeDocumentator documentator)
    {
      // Adds the base element's paragraphs, then a paragraph for the polyline, then one section
      // each for the terminal, the frame and the text, in that order.
      const int thisIndex = 19;
      base.OutputDebugDocument(documentator);
      documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", thisIndex), Polyline);
      documentator.BeginSection(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", thisIndex));
      Terminal.WriteDebugParagraph(documentator);
      documentator.EndSection();
      documentator.BeginSection(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", thisIndex));
      TextFrame.OutputDebugParagraphs(documentator);
      documentator.EndSection();
      documentator.BeginSection(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", thisIndex));
      Text.OutputDebugDocument(documentator);
      documentator.EndSection();
    }
    #endregion

    #region Draw
    /// <summary>
    /// 要素を描画します。
    /// </summary>
    /// <param name="context">要素の描画処理に対して共通的な情報が格納されているコンテキスト。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
    {
      // The base element draws first. A null point array stops here, so none of the leader, text
      // or frame is drawn.
      base.Draw(context, modifier);
      if (Polyline.Points == null)
        return;
#pragma warning disable 618
      // The context type selects the device method, and the first matching test wins. A context of
      // none of the four types draws nothing beyond the base. Warning 618, use of an obsolete
      // member, is suppressed around this dispatch.
      if (context is ElementDrawContextDirect3D112D)
        Draw((ElementDrawContextDirect3D112D)context, modifier);
      else if (context is ElementDrawContextDirect2D1)
        Draw((ElementDrawContextDirect2D1)context, modifier);
      else if (context is ElementDrawContextWpf2D)
        Draw((ElementDrawContextWpf2D)context, modifier);
      else if (context is ElementDrawContextGdi2D)
        Draw((ElementDrawContextGdi2D)context, modifier);
#pragma warning restore 618
    }
    #endregion
    #region 引出線長
    /// <summary>
    /// 文字の径を取得します。
    /// </summary>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>文字の径です。</returns>
    private double GetTextDiameter(OperationElementModifier modifier)
    {
      // Text width that extends the leader. It is 0 for fewer than two points or for any alignment
      // other than the four corners; otherwise it is the X size of the text.
      if (Polyline.Points == null)
        return 0d;
      if (Polyline.Points.Length < 2)
        return 0d;
      switch (Text.Alignment)
      {
        case TextAlignment.TopLeft:
        case TextAlignment.TopRight:
        case TextAlignment.BottomLeft:
        case TextAlignment.BottomRight:
          return Text.GetTextSize(modifier).X;
        default:
          return 0d;
      }
    }

    /// <summary>
    /// 文字の径に合わせて引出線の末尾の位置を変更します。
    /// </summary>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <param name="diameter">変更前の文字の径です。</param>
    private void AdjustLeaderLength(OperationElementModifier modifier, double diameter)
    {
      // 元の寸法値を切る
      Text.DisposeResource(null, false);

      // Called after the text or font has changed. The points array is changed in place.
      Vector2[] points = Polyline.Points;
      // last is the point count, so last − 1 and last − 2 index the final segment. Fewer than two
      // points leaves the leader unchanged.
      int last = points.Length;
      if (last < 2)
        return;
      // 0 始まりで、末尾にアクセスしないといけない。
      Vector2 bef;
      double oldLength;
      // これが引き出し線によるサイズ
      oldLength = (bef = points[last - 1] - points[last - 2]).Length;
      // 文字によるサイズ
      double txtDiameter = GetTextDiameter(modifier);
      // The final segment grows by the change in text width. Example: a final segment from (0,0)
      // to (30,0), an old width of 20 and a new width of 25 give oldLength 30 and newLength 35, so
      // the end moves to (35,0).
      double newLength = oldLength + txtDiameter - diameter;
      points[last - 1] = points[last - 2];
      // When either length is tiny, the old direction is not scaled. Instead, the end is placed at
      // the previous point shifted by the new text width along X.
      if (RealType.IsTiny(oldLength) || RealType.IsTiny(newLength))
      {
        points[last - 1].X += txtDiameter;
        return;
      }
      // Scales the old segment vector from the previous point to the new length, keeping its
      // direction.
      points[last - 1] += bef * newLength / oldLength;
    }
    #endregion

    #region Operate
    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
    {
      // Builds two rectangles: the exact one for every purpose except Rough, and the rough one for
      // Rough. Both start from the polyline bounds, exact or rough according to RequiresExact,
      // united with the frame and any non-empty text. Only the terminal contributes different
      // exact and rough parts.
      Matrix2D? matrix = operation.GetMatrix2D(modifier);
      Polyline2D polyline = Polyline;
      bool exact = operation.RequiresExact;
      // Four cases: exact or rough bounds, each with or without the matrix.
      Rect2D rectangle = exact ? (matrix == null ? polyline.Bounds : polyline.GetTransformedBounds(matrix.Value)) : (matrix == null ? polyline.RoughBounds : polyline.GetTransformedRoughBounds(matrix.Value));

      if ((Component & DimensionComponents2D.TextFrame) != 0)
      {
        Rect2D textFrameRectangle = TextFrame.GetBounds(exact, matrix);
        rectangle.Unite(textFrameRectangle);
      }
      if ((Component & DimensionComponents2D.Text) != 0)
      {
        if (!string.IsNullOrEmpty(Text.Text))
        {
          Rect2D textRectangle = Text.GetBounds(operation, modifier);
          rectangle.Unite(textRectangle);
        }
      }
      Rect2D rectangleExact = rectangle;
      Rect2D rectangleRough = rectangle;

      if ((Component & DimensionComponents2D.Terminal0) != 0)
      {
        Line2D? line = GetFirstLine();
        if (line != null)
        {
          Vector2 position = line.Value.Origin + line.Value.Vector * Terminal.Position;
          // The terminal position comes from the stored polyline, so it is mapped with
          // TransformPoint to match the transformed bounds.
          if (matrix != null)
            position.TransformPoint(matrix.Value);
          double size = GetTerminalSize(operation.Model, Terminal);
          Rect2D terminalRectangle, terminalRoughRectangle;
          // Terminal.GetBounds gives an exact and a rough rectangle, and each is joined to the
          // matching result.
          Terminal.GetBounds(position, size, out terminalRectangle, out terminalRoughRectangle);
          rectangleExact.Unite(terminalRectangle);
          rectangleRough.Unite(terminalRoughRectangle);
        }
      }
      ElementBoundsPurpose rectangleRoughKey = ElementBoundsPurpose.Rough;
      ElementBoundsPurpose rectangleKey = ElementBoundsPurpose.All & ~rectangleRoughKey;
      operation.SetBounds(rectangleExact, rectangleKey, exact, false);
      operation.SetBounds(rectangleRough, rectangleRoughKey, exact, false);
      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
    {
      // Only the leader pen is reported; the frame's own pen values are not.
      operation.Add(PenThickness, PenDashStyle, PenColor);

      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
    {
      // The frame's thickness and dash style follow the new leader pen. Its colour is not stored,
      // because the frame is drawn with the leader's PenColor.
      operation.Apply(ref PenThickness, ref PenDashStyle, ref PenColor);
      TextFrame.PenThickness = PenThickness;
      TextFrame.PenDashStyle = PenDashStyle;
      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(GetFontElementOperation operation, OperationElementModifier modifier)
    {
      // Returns false when the Text flag is off, so no font is reported.
      if ((Component & DimensionComponents2D.Text) == 0) return false;
      operation.Add(Text.Font, modifier, Text.AlignmentRect.Angle, false);

      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(SetFontElementOperation operation, OperationElementModifier modifier)
    {
      if ((Component & DimensionComponents2D.Text) == 0)
        return false;
      // The text width is measured before the change, so AdjustLeaderLength can grow or shrink the
      // final segment by the difference. When Apply returns false, the leader is left alone.
      double diameter = GetTextDiameter(modifier);

      if (!operation.Apply(ref Text.Font, modifier, Text.AlignmentRect.Angle, false))
        return false;
      AdjustLeaderLength(modifier, diameter);
      return true;
    }


    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(GetTextElementOperation operation, OperationElementModifier modifier)
    {
      if ((Component & DimensionComponents2D.Text) == 0)
        return false;

      operation.Add(Text.Text, Text.Alignment, false);

      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(SetTextElementOperation operation, OperationElementModifier modifier)
    {
      if ((Component & DimensionComponents2D.Text) == 0)
        return false;

      // As with the font, the width before the change is kept for AdjustLeaderLength, and a false
      // Apply leaves the leader as it is.
      double diameter = GetTextDiameter(modifier);

      if (!operation.Apply(ref Text.Text, ref Text.Alignment, false))
        return false;
      AdjustLeaderLength(modifier, diameter);
      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(GetTextsElementOperation operation, OperationElementModifier modifier)
    {

      if ((Component & DimensionComponents2D.Text) == 0)
        return false;

      // One TextItem for this element, carrying the font, the text, the alignment and the
      // alignment rectangle.
      TextItem item = new TextItem(
        Text.Font, Text.Text, Text.Alignment, Text.AlignmentRect, false);
      operation.Texts.Add(item);
      
      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(SetTextsElementOperation operation, OperationElementModifier modifier)
    {
      if ((Component & DimensionComponents2D.Text) == 0)
        return false;

      double diameter = GetTextDiameter(modifier);
      // Takes the first item and removes it, so each call consumes one item; the list must hold at
      // least one. The leader is then resized by the width change.
      TextItem item = operation.Texts[0];
      item.Apply(ref Text.Font, ref Text.Text, ref Text.Alignment, ref Text.AlignmentRect);
      operation.Texts.RemoveAt(0);

      AdjustLeaderLength(modifier, diameter);
      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
    {
      // The polyline is always offered, and the terminal position is offered when its flag is set
      // and a first line exists. The frame ellipse is offered only when the purpose is Snap and
      // the frame flag is set, and the text enumerates its own primitives.
      bool isOutputTerminal = (Component & DimensionComponents2D.Terminal0) != 0;
      bool isOutputOutline = false;
      bool isOutputText = (Component & DimensionComponents2D.Text) != 0;
      EnumeratePrimitives2DPurpose purpose = operation.Purpose;
      if (purpose == EnumeratePrimitives2DPurpose.Snap)
      {
        isOutputOutline = (Component & DimensionComponents2D.TextFrame) != 0;
      }

      operation.Act(modifier, Polyline);

      if (isOutputTerminal)
      {
        Line2D? line = GetFirstLine();
        if (line != null)
        {
          Vector2 position = line.Value.Origin + line.Value.Vector * Terminal.Position;
          operation.Act(modifier, position);
        }
      }
      if (isOutputOutline)
        operation.Act(modifier, TextFrame.Ellipse, true, EnumeratedPrimitive2DArea.None);
      if (isOutputText)
        Text.EnumeratePrimitives2D(operation, modifier);

      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
    {
      // Hit testing is delegated to HitTest2DElementImplementer, which receives this element.
      return HitTest2DElementImplementer.Operate(operation, modifier, this);
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
    {
      // A null actual matrix returns false before any member changes; otherwise the polyline,
      // frame and text are all transformed by it.
      Matrix2D? actualMatrix = operation.GetActualMatrix(modifier);
      if (actualMatrix == null)
        return false;
      Matrix2D matrix = actualMatrix.Value;
      Polyline.Transform(matrix);
      TextFrame.Transform(matrix);
      Text.Transform(matrix);
      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
    {
      // Points are shifted in place. The terminal needs no update because its position is derived
      // from the first segment.
      Vector2 translation = operation.GetTranslationVector2D(modifier);
      if (Polyline.Points != null)
      {
        for (int index = 0; index < Polyline.Points.Length; index++)
          Polyline.Points[index] += translation;
      }
      TextFrame.Translate(translation);
      Text.Translate(translation);

      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
    {
      // Transforms the same three members as the coordinate change, using the scaling matrix; here
      // there is no null case that returns false.
      Matrix2D matrix = operation.GetScalingMatrix2D(modifier);
      Polyline.Transform(matrix);
      TextFrame.Transform(matrix);
      Text.Transform(matrix);

      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
    {
      Matrix2D matrix = operation.GetActualMatrix(modifier);
      Polyline.Transform(matrix);
      TextFrame.Transform(matrix);
      // Unlike scaling, the text also receives the operation's direction method and adjust range
      // along with the matrix.
      Text.Transform(matrix, operation.DirectionTransformMethod, operation.DirectionAdjustRange);

      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
    {
      // The element is added whole, not broken into parts: a clone when ClonesStandardElement is
      // set, otherwise this instance.
      Element element = operation.ClonesStandardElement ?
        Clone() : this;
      operation.AddElement(element);
      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
    {
      // The polyline values stay null when there are no points. The count is the number of edges,
      // and X and Y are those of point 0, formatted with the object-properties notation.
      const int thisIndex = 5;
      OutputNotation syntax = operation.GetNotation(NotationPurpose.ObjectProperties);

      string countString = null;
      string xString = null;
      string yString = null;

      if (Polyline.Points != null)
      {
        countString = Polyline.Edges.Count().ToString();
        if (Polyline.Points.Length > 0)
        {
          Vector2 beginPoint = Polyline.Points[0];
          xString = syntax.ToString((object)beginPoint.X);
          yString = syntax.ToString((object)beginPoint.Y);
        }
      }

      // A heading entry comes first, then the layer, figure and pen entries, then the polyline's
      // count and start coordinates.
      operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", thisIndex), XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", thisIndex));
      operation.AddLayerInformation(Header.Layer);
      operation.AddFigureInformation(modifier);
      operation.AddPenThicknessInformation(PenThickness);
      operation.AddPenDashStyleInformation(PenDashStyle);
      operation.AddPenColorInformation(PenColor);

      operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", thisIndex), countString);
      operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", thisIndex), xString);
      operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
              "", thisIndex), yString);

      // Frame pen values are added only with the frame flag set, and text details only with the
      // Text flag set.
      if ((Component & DimensionComponents2D.TextFrame) != 0)
      {
        operation.AddPenThicknessInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
                "", thisIndex), TextFrame.PenThickness);
        operation.AddPenDashStyleInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(
                "", thisIndex), TextFrame.PenDashStyle);
      }
      if ((Component & DimensionComponents2D.Text) != 0)
      {
        Text.GetInformation(operation, modifier);
      }
      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(GetTerminalTypeElementOperation operation, OperationElementModifier modifier)
    {
      // The reported type is None when the terminal flag is off, but the stored size is reported
      // in either case.
      if ((Component & DimensionComponents2D.Terminal0) != 0)
        operation.AddEndTerminalType(Terminal.Type);
      else
        operation.AddEndTerminalType(TerminalType.None);

      operation.AddEndTerminalSize(Terminal.Size);

      return true;
    }

    /// <summary>
    /// 指定された操作を行います。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected bool OperateCore(SetTerminalTypeElementOperation operation, OperationElementModifier modifier)
    {

      // A non-None type sets the terminal flag and None clears it. The type and size are then
      // stored independently, so either may be given without the other.
      TerminalType? fixedEndTerminalType = operation.EndTerminalType;
      if (fixedEndTerminalType != null)
      {
        if (fixedEndTerminalType.Value != TerminalType.None)
          Component |= DimensionComponents2D.Terminal0;
        else
          Component &= ~DimensionComponents2D.Terminal0;
      }
      double? endTerminalSize = operation.EndTerminalSize;
      if (endTerminalSize != null)
        Terminal.Size = endTerminalSize.Value;
      TerminalType? endTerminalType = operation.EndTerminalType;
      if (endTerminalType != null)
        Terminal.Type = endTerminalType.Value;
      return true;
    }
    #endregion

    #region 旧形式
    /// <summary>
    /// Each Operate overload in this region forwards unchanged to the matching OperateCore
    /// overload.
    /// </summary>
    [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(GetFontElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(GetFontElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(SetFontElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(SetFontElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(GetTextElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(GetTextElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(SetTextElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(SetTextElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(GetTextsElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(GetTextsElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(SetTextsElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(SetTextsElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(GetTerminalTypeElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(GetTerminalTypeElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }

    [Obsolete("OperateCore(SetTerminalTypeElementOperation,OperationElementModifier )")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool Operate(SetTerminalTypeElementOperation operation, OperationElementModifier modifier)
    {
      return OperateCore(operation, modifier);
    }
    #endregion
    #endregion

    /// <summary>
    /// 指定された操作を行わせます。
    /// </summary>
    /// <param name="operation">操作を表すオブジェクトです。</param>
    /// <param name="modifier">要素の変更を表すクラスです。</param>
    /// <returns>要素が指定された操作に対応していて、かつ、操作が実行されたら true 。それ以外の場合は false 。</returns>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="operation"/> または <paramref name="modifier"/> が null です。
    /// </exception>
    protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
    {
      #region FieldOperation
      #region GetBoundsElementOperation3 // #B
      // Dispatches by testing the operation's runtime type against each supported operation in
      // turn, and the first match returns its result. If one of these types derives from another,
      // whichever is tested first handles it.
      GetBoundsElementOperation getBounds;
      getBounds = operation as GetBoundsElementOperation;
      if (getBounds != null)
      {
        return OperateCore(getBounds, modifier);
      }
      #endregion
      #region GetPensElementOperation13
      GetPensElementOperation getPens_13;
      getPens_13 = operation as GetPensElementOperation;
      if (getPens_13 != null)
        return OperateCore(getPens_13, modifier);
      #endregion
      #region SetPenElementOperation13
      SetPenElementOperation setPen_13;
      setPen_13 = operation as SetPenElementOperation;
      if (setPen_13 != null)
        return OperateCore(setPen_13, modifier);
      #endregion

      #region GetFontElementOperation2
      GetFontElementOperation getFont_2;
      getFont_2 = operation as GetFontElementOperation;
      if (getFont_2 != null)
      {
        return OperateCore(getFont_2, modifier);
      }
      #endregion
      #region SetFontElementOperation2
      SetFontElementOperation setFont_2;
      setFont_2 = operation as SetFontElementOperation;
      if (setFont_2 != null)
        return OperateCore(setFont_2, modifier);
      #endregion
      #region GetTextElementOperation2
      GetTextElementOperation getText_2;
      getText_2 = operation as GetTextElementOperation;
      if (getText_2 != null)
      {
        return OperateCore(getText_2, modifier);
      }
      #endregion
      #region SetTextElementOperation2
      SetTextElementOperation setText_2;
      setText_2 = operation as SetTextElementOperation;
      if (setText_2 != null)
        return OperateCore(setText_2, modifier);
      #endregion

      #region GetTextsElementOperation11(Text,Font)
      GetTextsElementOperation getTexts_11;
      getTexts_11 = operation as GetTextsElementOperation;
      if (getTexts_11 != null)
        return OperateCore(getTexts_11, modifier);
      #endregion
      #region SetTextsElementOperation11(Text,Font)
      SetTextsElementOperation setTexts_11;
      setTexts_11 = operation as SetTextsElementOperation;
      if (setTexts_11 != null)
        return OperateCore(setTexts_11, modifier);
      #endregion

      #region EnumeratePrimitives2DElementOperation21
      EnumeratePrimitives2DElementOperation enumPrm2D_21;
      enumPrm2D_21 = operation as EnumeratePrimitives2DElementOperation;
      if (enumPrm2D_21 != null)
        return OperateCore(enumPrm2D_21, modifier);
      #endregion

      #region HitTestElementOperation21
      HitTestElementOperation hitTest_21;
      hitTest_21 = operation as HitTestElementOperation;
      if (hitTest_21 != null)
        return OperateCore(hitTest_21, modifier);
      #endregion

      #region ChangeCoordinateSystem2DElementOperation41
      ChangeCoordinateSystem2DElementOperation changeCoordSys2D_41;
      changeCoordSys2D_41 = operation as ChangeCoordinateSystem2DElementOperation;
      if (changeCoordSys2D_41 != null)
        return OperateCore(changeCoordSys2D_41, modifier);
      #endregion

      #region TranslateElementOperation21
      TranslateElementOperation translate_21;
      translate_21 = operation as TranslateElementOperation;
      if (translate_21 != null)
        return OperateCore(translate_21, modifier);
      #endregion

      #region ScaleElementOperation21
      ScaleElementOperation scale_21;
      scale_21 = operation as ScaleElementOperation;
      if (scale_21 != null)
        return OperateCore(scale_21, modifier);
      #endregion

      #region Transform2DElementOperation21
      Transform2DElementOperation transform2D_21;
      transform2D_21 = operation as Transform2DElementOperation;
      if (transform2D_21 != null)
        return OperateCore(transform2D_21, modifier);
      #endregion

      #region GetGeometriesElementOperation
      GetGeometriesElementOperation getGeometries;
      getGeometries = operation as GetGeometriesElementOperation;
      if (getGeometries != null)
        return OperateCore(getGeometries, modifier);
      #endregion

      #region SetGeometriesElementOperation
      SetGeometriesElementOperation setGeometries;
      setGeometries = operation as SetGeometriesElementOperation;
      if (setGeometries != null)
        return OperateCore(setGeometries, modifier);
      #endregion

      #region GetTrackersElementOperation // #T
      // Tracker operations: GetTrackers assigns the tags that Track later reads back as vertex
      // indices.
      GetTrackersElementOperation getTrackers;
      getTrackers = operation as GetTrackersElementOperation;
      if (getTrackers != null)
      {
        return OperateCore(getTrackers, modifier);
      }
      #endregion
      #region TrackElementOperation // #T
      TrackElementOperation track;
      track = operation as TrackElementOperation;
      if (track != null)
      {
        return OperateCore(track, modifier);
      }
      #endregion
      #region DisassembleElementOperation // #T
      DisassembleElementOperation disassemble;
      disassemble = operation as DisassembleElementOperation;
      if (disassemble != null)
        return OperateCore(disassemble, modifier);
      #endregion
      #region GetInformationElementOperation // #I
      GetInformationElementOperation getInformation;
      getInformation = operation as GetInformationElementOperation;
      if (getInformation != null)
      {
        return OperateCore(getInformation, modifier);
      }
      #endregion

      #region GetTerminalTypeElementOperation
      GetTerminalTypeElementOperation getEndType;
      getEndType = operation as GetTerminalTypeElementOperation;
      if (getEndType != null)
        return OperateCore(getEndType, modifier);
      #endregion
      #region SetTerminalTypeElementOperation
      SetTerminalTypeElementOperation setEnd;
      setEnd = operation as SetTerminalTypeElementOperation;
      if (setEnd != null)
        return OperateCore(setEnd, modifier);
      #endregion
      #endregion
      // Operations of none of the listed types go to the base element.
      return base.OperateCore(operation, modifier);
    }

  }
}
