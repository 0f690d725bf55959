/*
 * Draws an elliptical arc, made of up to two trimmed segments, with a shape at each of its two
 * terminals using GDI+. Draw asks the context for a translation. When one is offered, it pushes
 * that transform and passes the returned offset to DrawCore, which shifts the ellipse and both
 * terminal points by that offset. DrawCore creates a device pen and builds the arc and terminal
 * paths. It removes clipping terminals from the clip while stroking the arc, then fills and
 * outlines the terminals on top. The brush, clip region and paths it creates are disposed in a
 * finally block.
 */
using System.Drawing.Drawing2D;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class TerminalArcElementDrawFragmentGdi2D :
        TerminalElementDrawFragmentGdi2D
    {
        readonly ElementPenFragmentGdi2D pen;
        readonly Ellipse2D ellipse;
        /// <summary>
        /// Trim range for the first arc segment; when null, no first segment is built or drawn.
        /// </summary>
        readonly AngleRange? arc0Trim;
        readonly AngleRange? arc1Trim;
        readonly TerminalType term0Type;
        readonly TerminalType term1Type;
        /// <summary>
        /// Terminal position before any offset from Draw is applied.
        /// </summary>
        readonly Vector2 term0Point;
        readonly Vector2 term1Point;
        readonly double term0Size;
        readonly double term1Size;
        readonly double term0Angle;
        readonly double term1Angle;

        /// <summary>
        /// Stores all values as given; no argument is checked here.
        /// </summary>
        public TerminalArcElementDrawFragmentGdi2D(ElementPenFragmentGdi2D pen,
            Ellipse2D ellipse, AngleRange? arc0Trim, AngleRange? arc1Trim,
            TerminalType term0Type, Vector2 term0Point, double term0Size,
            double term0Angle, TerminalType term1Type, Vector2 term1Point,
            double term1Size, double term1Angle)
        {
            this.pen = pen;
            this.ellipse = ellipse;
            this.arc0Trim = arc0Trim;
            this.arc1Trim = arc1Trim;
            this.term0Type = term0Type;
            this.term1Type = term1Type;
            this.term0Point = term0Point;
            this.term1Point = term1Point;
            this.term0Size = term0Size;
            this.term1Size = term1Size;
            this.term0Angle = term0Angle;
            this.term1Angle = term1Angle;
        }

        /// <summary>
        /// A null offset means the context supplied no translation, so the stored coordinates are
        /// used unchanged.
        /// </summary>
        void DrawCore(
            ElementDrawFragmentContextGdi2D context,
            Vector2? offset)
        {
            // Whether each terminal is drawn is decided from the stored point and size, before the
            // offset is added below.
            bool drawsTerminal0 = DrawsTerminal(context,
                this.pen, this.term0Type, this.term0Point, this.term0Size);
            bool drawsTerminal1 = DrawsTerminal(context,
                this.pen, this.term1Type, this.term1Point, this.term1Size);
            Ellipse2D ellipse = this.ellipse;
            Vector2 point0 = this.term0Point;
            Vector2 point1 = this.term1Point;

            if (offset.HasValue)
            {
                ellipse.Center = ellipse.Center + offset.Value;
                point0 += offset.Value;
                point1 += offset.Value;
            }

            // The draw restriction depends only on the rough size of the ellipse's bounds.
            DrawRestrictionGdi2D restriction =
                context.GetDrawRestriction(ellipse.RoughBounds.Size);
            ElementPenGdi2D devicePen = context.CreatePen(this.pen, restriction);
            // Without a device pen nothing is drawn, neither the arc nor either terminal.
            if (ReferenceEquals(devicePen, null))
            {
                return;
            }

            using (devicePen)
            {
                EllipticalArc2D? arc0 = null, arc1 = null;
                if (this.arc0Trim.HasValue)
                {
                    arc0 = new EllipticalArc2D(ellipse, this.arc0Trim.Value);
                }
                if (this.arc1Trim.HasValue)
                {
                    arc1 = new EllipticalArc2D(ellipse, this.arc1Trim.Value);
                }

                DeviceRenderContext renderContext = context.RenderContext;
                // The clip and fill flags stay false for a terminal that is not drawn, so the
                // clipping and filling steps later skip it.
                bool clipsTerminal0 = false, clipsTerminal1 = false;
                bool fillsTerminal0 = false, fillsTerminal1 = false;

                GraphicsPath path0, path1, arcPath;
                if (drawsTerminal0)
                {
                    path0 = renderContext.GetTerminalDeviceGeometry(
                        this.term0Type, out clipsTerminal0, out fillsTerminal0);
                }
                else
                {
                    path0 = null;
                }

                if (drawsTerminal1)
                {
                    path1 = renderContext.GetTerminalDeviceGeometry(
                        this.term1Type, out clipsTerminal1, out fillsTerminal1);
                }
                else
                {
                    path1 = null;
                }
                arcPath = null;

                if (path0 != null)
                {
                    // The clone is the path that gets transformed and disposed below, so the path
                    // returned by GetTerminalDeviceGeometry is not changed or disposed by this
                    // method.
                    path0 = (GraphicsPath)path0.Clone();
                }
                if (path1 != null)
                {
                    path1 = (GraphicsPath)path1.Clone();
                }

                System.Drawing.Region clip = null;
                SolidBrushValue brush = null;
                try
                {
                    if (arc0.HasValue || arc1.HasValue)
                    {
                        // GDI+ AddArc only accepts axis-aligned bounds, so for a rotated ellipse
                        // both arcs are added unrotated and the whole path is rotated afterwards.
                        // With an angle of zero, arcPath stays null and each arc is drawn through
                        // DrawArcOutline instead.
                        if (ellipse.Angle != 0d)
                        {
                            arcPath = new GraphicsPath();
                            System.Drawing.RectangleF bounds = default(System.Drawing.RectangleF);
                            float rotation = 0f;
                            float startAngle = 0f;
                            float sweepAngle = 0f;

                            if (arc0.HasValue &&
                                GdiGeometryExtensions.GetGdiEllipticalArcBounds(arc0.Value,
                                    out bounds, out startAngle, out sweepAngle, out rotation))
                            {
                                // StartFigure keeps the two segments from being joined by a
                                // connecting line.
                                arcPath.StartFigure();
                                arcPath.AddArc(bounds, startAngle, sweepAngle);
                            }

                            if (arc1.HasValue &&
                                GdiGeometryExtensions.GetGdiEllipticalArcBounds(arc1.Value,
                                    out bounds, out startAngle, out sweepAngle, out rotation))
                            {
                                arcPath.StartFigure();
                                arcPath.AddArc(bounds, startAngle, sweepAngle);
                            }

                            // The rotation and bounds come from the last successful
                            // GetGdiEllipticalArcBounds call. If neither call succeeds, rotation
                            // is 0 and arcPath has no figures.
                            using (Matrix matrix = new Matrix())
                            {
                                System.Drawing.PointF center = new System.Drawing.PointF(
                                    bounds.X + bounds.Width / 2f,
                                    bounds.Y + bounds.Height / 2f);
                                // For example, with bounds at (10, 20) of size 40 by 20 and a
                                // rotation of 30, the path turns 30 degrees about (30, 30).
                                matrix.RotateAt(rotation, center);
                                arcPath.Transform(matrix);
                            }
                        }
                    }

                    // The clip starts infinite, so excluding the terminal shapes means the arc is
                    // stroked everywhere except inside clipping terminals.
                    if (clipsTerminal0 || clipsTerminal1)
                    {
                        clip = new System.Drawing.Region();
                        clip.MakeInfinite();
                    }

                    // Terminals are placed before they are excluded from the clip or filled, so
                    // both steps use the positioned geometry.
                    TransformTerminal(path0, point0, this.term0Size, this.term0Angle);
                    TransformTerminal(path1, point1, this.term1Size, this.term1Angle);

                    if (clipsTerminal0)
                    {
                        // clip is not null here, because clipsTerminal0 being true also created
                        // the region above.
                        clip.Exclude(path0);
                    }
                    if (clipsTerminal1)
                    {
                        clip.Exclude(path1);
                    }

                    // The fill colour is the foreground pen's colour. If there is no foreground
                    // pen, brush stays null and no terminal is filled.
                    if (fillsTerminal0 || fillsTerminal1)
                    {
                        System.Drawing.Pen foregroundPen = devicePen.GetForegroundPen(context);
                        if (foregroundPen != null)
                        {
                            brush = renderContext.CreateSolidBrush(foregroundPen.Color);
                        }
                    }

                    System.Drawing.Graphics graphics = context.Graphics;
                    // Every BeginEraser call is matched by EndEraser in the inner finally, even if
                    // drawing throws.
                    context.BeginEraser(this.pen.IsEraser);

                    try
                    {
                        System.Drawing.Region savedClip = null;
                        if (clip != null)
                        {
                            // The previous clip is saved so that only the arc is affected by the
                            // terminal exclusions.
                            savedClip = graphics.Clip;
                            graphics.IntersectClip(clip);
                        }

                        if (arcPath != null)
                        {
                            devicePen.Draw(context, arcPath);
                        }
                        else
                        {
                            if (arc0.HasValue)
                            {
                                EllipticalArcElementDrawFragmentGdi2D.DrawArcOutline(
                                    context, devicePen, arc0.Value);
                            }
                            if (arc1.HasValue)
                            {
                                EllipticalArcElementDrawFragmentGdi2D.DrawArcOutline(
                                    context, devicePen, arc1.Value);
                            }
                        }

                        // The original clip is restored before terminals are drawn, otherwise the
                        // terminals would be clipped away by their own shapes.
                        if (clip != null)
                        {
                            graphics.Clip = savedClip;
                        }

                        if (!ReferenceEquals(brush, null))
                        {
                            // A fill flag can only be true for a terminal whose path was fetched,
                            // so the path passed here is not null.
                            if (fillsTerminal0)
                            {
                                graphics.FillPath((System.Drawing.Brush)brush.Value, path0);
                            }
                            if (fillsTerminal1)
                            {
                                graphics.FillPath((System.Drawing.Brush)brush.Value, path1);
                            }
                        }

                        // Outlines are drawn after the fills so they sit on top of the filled
                        // area.
                        if (path0 != null)
                        {
                            devicePen.DrawSolid(context, path0);
                        }
                        if (path1 != null)
                        {
                            devicePen.DrawSolid(context, path1);
                        }
                    }

                    finally
                    {
                        context.EndEraser();
                    }
                }

                finally
                {
                    // This cleanup runs whether or not drawing succeeds. The device pen itself is
                    // released by the enclosing using block.
                    if (!ReferenceEquals(brush, null))
                    {
                        brush.Dispose();
                    }
                    if (clip != null)
                    {
                        clip.Dispose();
                    }
                    if (path0 != null)
                    {
                        path0.Dispose();
                    }
                    if (path1 != null)
                    {
                        path1.Dispose();
                    }
                    if (arcPath != null)
                    {
                        arcPath.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The translation is requested around the ellipse centre.
        /// </summary>
        public override void Draw(ElementDrawFragmentContextGdi2D context)
        {
            Vector2 center = this.ellipse.Center, offset;

            // When a translation is returned, the offset it reports is added to the geometry in
            // DrawCore while the pushed transform is active.
            Matrix2D? translation = context.GetSuitableTranslation(center, out offset);
            if (translation.HasValue)
            {
                context.PushTransform(translation.Value);
                try
                {
                    DrawCore(context, offset);
                }
                finally
                {
                    // Popping in finally keeps the context's transform stack balanced even when
                    // DrawCore throws.
                    context.PopTransform();
                }
            }
            else
            {
                DrawCore(context, null);
            }
        }
    }
}
