/*
 * Draws line-end terminals through Direct2D. Each terminal type's vertex outline becomes a path
 * geometry that is cached per type and placed with a scale, an optional rotation and a
 * translation. DrawTerminal fills the placed shape (mirrored entries only) and then strokes it.
 * CreateTerminalGeometry returns the placed shape to the caller instead of drawing it. Either
 * method creates the cache lazily, and Reset tears it down so the next call rebuilds the paths.
 */
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Matrix3x2 = CyteNo.TrendX.Math.Geometry.Matrix2D;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

/// <summary>
/// Direct2D 補助の描画図形フラグメントの実装を表します。
/// </summary>
internal sealed class GeometryDrawFragment : TerminalDrawFragment
{
    #region 内部変数
    /// <summary>
    /// 配列で保持する描画図形の変数。
    /// </summary>
    private ShapeGeometry[] m_terminals;
    #endregion
    /// <summary>新しいインスタンスを初期化します。</summary>
    /// <param name="device">
    /// この描画図形フラグメント実装を保有する
    /// <see cref="ElementDrawFragmentContextDirect3D112D"/> 。
    /// </param>
    public GeometryDrawFragment(ElementDrawFragmentContextDirect3D112D device)
        : base(device)
    { }
    /// <summary>
    /// リソースを解放します。
    /// </summary>
    public override void Reset()
    {
        if (m_terminals != null)
        {
            for (int i = 0; i < m_terminals.Length; i++)
            {
                // Each cached path is disposed before the array is dropped. Nulling the array also
                // discards every initialized flag, so paths are rebuilt on demand.
                m_terminals[i].ReleasePath();
            }
            m_terminals = null;
        }
    }
    /// <summary>
    /// 端点型を指定して、端点を描画します。
    /// </summary>
    /// <param name="pen">描画に使用するペン。</param>
    /// <param name="terminalInfo">端点型。</param>
    /// <param name="position">端点の中心位置。</param>
    /// <param name="width">筆の幅。</param>
    /// <param name="angle">傾斜角度。ラジアン。</param>
    public override void DrawTerminal(ElementPenDirect3D112D pen, TerminalType terminalInfo, CyteNo.TrendX.Math.Geometry.Vector2 position, double width, double angle)
    {
        FragmentContext.SetDirect2DGeometryMode();
        var factory = FragmentContext.D2dFactory;
        var rt = FragmentContext.D2dRenderTarget;
        
        // There is one slot per TerminalShapes entry, indexed by the terminal type's integer
        // value, so that value must be below TerminalShapes.Count.
        if (m_terminals == null)
            m_terminals = new ShapeGeometry[TerminalShapes.Count];
        var type = TerminalShapes.GetEntry(terminalInfo);
        // The call goes through the array element, not a local copy. ShapeGeometry is a struct, so
        // only an in-place call keeps its cached path and flag.
        var terminal = m_terminals[(int)terminalInfo].CreatePath(type, factory);
        if (terminal == null)
            return;
        // Scaling by the pen width sizes the shape. Rotation is multiplied in only for a non-zero
        // angle, and the translation to the terminal's center comes last.
        Matrix3x2 matrix = Matrix3x2.Scaling(width);
        if (0 != angle)
            matrix *= Matrix3x2.Rotation(angle);
        matrix *= Matrix3x2.Translation(position);
        var tMatrix = CyteNo.TrendX.Graphics.Direct2D1.GeometryConverter.ToDirect2D(matrix);
        var transformed = factory.CreateTransformedGeometry(terminal, tMatrix);
        // Only the transformed wrapper is disposed here; the cached path it wraps stays alive for
        // later calls.
        using (transformed)
        {
            // Mirrored entries are filled before the stroke, so the stroke lies on top of the
            // fill; a null brush skips only the fill.
            if (type.IsMirrored)
            {
                var brush = pen.GetForegroundBrush(FragmentContext);
                if (brush != null)
                    rt.FillGeometry(transformed, brush.Value);
            }
            pen.DrawSolid(FragmentContext, transformed);
        }
    }
    /// <summary>
    /// 端点型を指定して、端点の図形を作成します。
    /// </summary>
    /// <param name="terminalInfo">端点型。</param>
    /// <param name="position">端点の中心位置。</param>
    /// <param name="width">筆の幅。</param>
    /// <param name="angle">傾斜角度。ラジアン。</param>
    /// <returns>変換済みの図形。端点の形状がない場合は null 。</returns>
    public override Geometry CreateTerminalGeometry(TerminalType terminalInfo, CyteNo.TrendX.Math.Geometry.Vector2 position, double width, double angle)
    {
        var factory = FragmentContext.D2dFactory;
        if (m_terminals == null)
            m_terminals = new ShapeGeometry[TerminalShapes.Count];
        var type = TerminalShapes.GetEntry(terminalInfo);
        var terminal = m_terminals[(int)terminalInfo].CreatePath(type, factory);
        if (terminal == null)
            return null;
        Matrix3x2 matrix = Matrix3x2.Scaling(width);
        if (0 != angle)
            matrix *= Matrix3x2.Rotation(angle);
        matrix *= Matrix3x2.Translation(position);
        var tMatrix = CyteNo.TrendX.Graphics.Direct2D1.GeometryConverter.ToDirect2D(matrix);
        // The returned geometry is not disposed here, so the caller owns it. Unlike DrawTerminal,
        // this method does not switch the context to Direct2D mode.
        return factory.CreateTransformedGeometry(terminal, tMatrix);
    }
    private struct ShapeGeometry
    {
        private bool m_initialized;
        private PathGeometry m_geometry;
        public Geometry CreatePath(TerminalShapes.ShapeEntry terminal, D2DFactory factory)
        {
            if (m_initialized)
                return m_geometry;
            // The flag is set before the null check, so a missing entry is remembered too, and
            // later calls return null at once.
            m_initialized = true;
            if (terminal == null)
                return null;
            var shape = terminal.Geometry;
            m_geometry = factory.CreatePathGeometry();
            var sink = m_geometry.Open();
            using (sink)
            {
                // When Primary and Secondary differ, the last Primary vertex is left out and the
                // figure ends Closed. For example, five vertices give e = 4 and lines to vertices
                // 1 to 3; with equal arrays, e = 5 and the open figure runs to vertex 4. Vertex 0
                // must exist because it begins the figure.
                var closed = shape.Primary != shape.Secondary;
                // The figure is begun filled only when the entry allows repeats or is mirrored;
                // otherwise it is hollow.
                var figured = terminal.AllowsRepeat || terminal.IsMirrored;
                int e = shape.Primary.Length - (closed ? 1 : 0);
                Point2F pfirst = ConvPoint2F(shape.Primary[0]);
                IEnumerable<Point2F> seg = shape.Primary.Take(e).Skip(1).Select(vert => ConvPoint2F(vert));
                var figbegin = figured ? FigureBegin.Filled : FigureBegin.Hollow;
                sink.BeginFigure(pfirst, figbegin);
                sink.AddLines(seg);
                var figend = closed ? FigureEnd.Closed : FigureEnd.Open;
                sink.EndFigure(figend);
                sink.Close();
            }
            return m_geometry;
        }
        public void ReleasePath()
        {
            if (m_geometry != null)
            {
                m_geometry.Dispose();
                m_geometry = null;
            }
        }
        private static Point2F ConvPoint2F(Vector2 vert)
        {
            return new Point2F(vert.X, vert.Y);
        }
    }
}
