/*
 * Static helpers let terminal-marker subclasses cull a marker against the viewport, build its WPF
 * drawing and hide the drawing underneath it. DrawTerminal scales, rotates and moves the marker
 * geometry returned by TerminalUtility to its point. When the clips flag is set, it also adds that
 * transformed geometry to a clip group the caller passes by ref. After all markers are built,
 * SetClipGeometry removes that shared group from a DrawingGroup's bounds.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using System.Windows.Media;
    using CyteNo.TrendX.VisualModel.Base2D;
    using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;

    /// <summary>
    /// 端点要素の図形フラグメントのためのWPFシステムの抽象クラスです。
    /// </summary>
    public abstract class TerminalElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
    {
        /// <summary>
        /// 指定した端点を描くかどうかを説明する値を返します。
        /// </summary>
        /// <param name="context">
        /// 図形フラグメントのコンテキスト。
        /// </param>
        /// <param name="pen">
        /// ペンの図形フラグメント。
        /// </param>
        /// <param name="type">
        /// 描かれる端点。
        /// </param>
        /// <param name="point">
        /// 描かれる点。
        /// </param>
        /// <param name="size">
        /// 点のサイズ。
        /// </param>
        /// <returns>
        /// 指定した端点を描く場合は true。それ以外の場合は false。
        /// </returns>
        protected static bool DrawsTerminal(ElementDrawFragmentContextWpf2D context, ElementPenFragmentWpf2D pen, TerminalType type, Vector2 point, double size)
        {
            // A None terminal is rejected before any viewport lookup.
            if (type == TerminalType.None)
            {
                return false;
            }
            var clipRect = context.GetViewportClipRect(pen);
            // A null clip rectangle means the pen has no viewport clip, so the marker is always
            // drawn.
            if (clipRect == null)
            {
                return true;
            }
            // The test box starts as a point at the marker position and is enlarged by size
            // through Inflate before the intersection test.
            var terminalRect = new Rect2D(point, Vector2.Zero);
            terminalRect.Inflate(size);
            var clip = (Rect2D)clipRect;
            return clip.IntersectsWith(terminalRect);
        }

        /// <summary>
        /// 指定した端点の描画物を返します。
        /// </summary>
        /// <param name="context">
        /// 図形フラグメントのコンテキスト。
        /// </param>
        /// <param name="pen">
        /// ペン。
        /// </param>
        /// <param name="type">
        /// 描かれる端点。
        /// </param>
        /// <param name="point">
        /// 描かれる点。
        /// </param>
        /// <param name="size">
        /// 点のサイズ。
        /// </param>
        /// <param name="angle">
        /// 点を描く角度。
        /// </param>
        /// <param name="clipGeometry">
        /// 消去領域を取り除くためのクリップ。
        /// </param>
        /// <returns>
        /// 点の描画物。
        /// </returns>
        protected static Drawing DrawTerminal(
            ElementDrawFragmentContextWpf2D context,
            ElementPenWpf2D pen,
            TerminalType type,
            Vector2? point,
            double size,
            double angle,
            ref GeometryGroup clipGeometry)
        {
            // A null point yields no drawing and leaves clipGeometry unchanged.
            if (point == null)
            {
                return null;
            }
            bool clips, erases;
            var geometry = TerminalUtility.GetGeometry(type, out clips, out erases);
            if (geometry == null)
            {
                return null;
            }
            // The geometry is wrapped so one transform applies to it, and the same transformed
            // group can be added to the clip.
            var erasesGeometry = new GeometryGroup();
            erasesGeometry.Children.Add(geometry);
            // Order matters: scale first, then rotate about the origin, then move to the point.
            // For example, (1,0) with size 4 and 90 degrees becomes (4,0), then (0,4), then
            // (0,4)+point.
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(new ScaleTransform(size, size));
            if (angle != 0)
            {
                // The angle is converted with AngleType.ToDegree because RotateTransform expects
                // degrees.
                transformGroup.Children.Add(new RotateTransform(AngleType.ToDegree(angle)));
            }
            transformGroup.Children.Add(new TranslateTransform(point.Value.X, point.Value.Y));
            erasesGeometry.Transform = transformGroup;
            if (clips)
            {
                // The group is created only when some marker clips, so the caller's variable stays
                // null otherwise.
                if (clipGeometry == null)
                {
                    clipGeometry = new GeometryGroup();
                }
                clipGeometry.Children.Add(erasesGeometry);
            }
            var geometryPen = pen.GetForegroundPen(context);
            Brush brush;
            // Erasing markers are filled with the pen's brush, and the others are outline only.
            if (erases)
            {
                brush = geometryPen.Brush;
            }
            else
            {
                brush = null;
            }
            if (geometryPen.DashStyle != null)
            {
                // The pen is cloned before it is changed, so the pen from GetForegroundPen is left
                // as it was and the marker is stroked solid.
                geometryPen = geometryPen.Clone();
                geometryPen.DashStyle = DashStyles.Solid;
            }
            return new GeometryDrawing(brush, geometryPen, erasesGeometry);
        }

        /// <summary>
        /// 図形フラグメントのクリップジオメトリを設定します。
        /// </summary>
        /// <param name="clipGeometry">
        /// クリップジオメトリ。
        /// </param>
        /// <param name="drawing">
        /// 図形フラグメントの図面。
        /// </param>
        protected static void SetClipGeometry(Geometry clipGeometry, DrawingGroup drawing)
        {
            // A null clip leaves the drawing unclipped.
            if (clipGeometry == null)
            {
                return;
            }
            // Bounds are read at call time, so all content should already be in the drawing. The
            // result is the bounds rectangle with the clip regions cut out.
            drawing.ClipGeometry = Geometry.Combine(
                new RectangleGeometry(drawing.Bounds), clipGeometry, GeometryCombineMode.Exclude, null);
        }
    }
}
