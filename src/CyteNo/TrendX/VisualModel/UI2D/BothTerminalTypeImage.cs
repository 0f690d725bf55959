/*
 * Draws a horizontal connector line with a terminal shape at each end, scaled uniformly to fit the
 * element. The shapes come from TerminalUtility and are cached per TerminalType. The content box
 * is derived from the union of every terminal's bounds, so the layout does not change when the
 * terminal types change. OnRender calls GetTerminalMaxBounds first, which builds the shared corner
 * markers that GetTerminalGeometry places in every cached geometry. The line is drawn last and is
 * clipped out of any terminal that asks for clipping.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Controls;
using System.Windows.Markup;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    using Geometry = System.Windows.Media.Geometry;

    internal class BothTerminalTypeImage : FrameworkElement
    {
        #region Constructors

        public BothTerminalTypeImage() : base() { }

        #endregion

        #region Properties

        /// <summary>
        /// Both terminal properties use AffectsRender, so setting either one causes OnRender to run
        /// again.
        /// </summary>
        public static readonly DependencyProperty StartTerminalTypeProperty = DependencyProperty.Register("StartTerminalType", typeof(TerminalType), typeof(BothTerminalTypeImage), new FrameworkPropertyMetadata(TerminalType.None, FrameworkPropertyMetadataOptions.AffectsRender));
        public TerminalType StartTerminalType { get { return (TerminalType)GetValue(StartTerminalTypeProperty); } set { SetValue(StartTerminalTypeProperty, value); } }

        public static readonly DependencyProperty EndTerminalTypeProperty = DependencyProperty.Register("EndTerminalType", typeof(TerminalType), typeof(BothTerminalTypeImage), new FrameworkPropertyMetadata(TerminalType.None, FrameworkPropertyMetadataOptions.AffectsRender));
        public TerminalType EndTerminalType { get { return (TerminalType)GetValue(EndTerminalTypeProperty); } set { SetValue(EndTerminalTypeProperty, value); } }

        /// <summary>
        /// Reuses Control's Foreground property instead of registering a new one. The pen built
        /// from this brush is cached in drawPen.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = Control.ForegroundProperty.AddOwner(typeof(BothTerminalTypeImage));
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }

        #endregion

        #region Overrides

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ForegroundProperty)
            {
                // Clearing the cached pen makes the next OnRender build it again. Without this,
                // outlines and the line would keep the old brush while fills used the new one.
                drawPen = null;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Uses the fixed ContentSize instead of measuring any child, so the desired size
            // depends only on the available size and the uniform stretch.
            Size scaleFactor = LayoutUtility.ComputeScaleFactor(availableSize, ContentSize, Stretch.Uniform, StretchDirection.Both);
            Size size = new Size(scaleFactor.Width * ContentSize.Width, scaleFactor.Height * ContentSize.Height);
            return size;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Thickness 1 is not affected by the scale set on each terminal's Geometry.Transform,
            // because a geometry transform moves the shape, not the pen.
            if (drawPen == null) drawPen = new Pen(Foreground, 1);

            Rect terminalMaxBounds = GetTerminalMaxBounds();
            // The start terminal's origin is anchored at the bottom-right corner of the shared
            // bounds, so a start shape rotated 180 degrees falls inside the left part of the
            // content box.
            Point contentOffset = terminalMaxBounds.BottomRight;

            Geometry geometry = null;

            Size scaleFactor = LayoutUtility.ComputeScaleFactor(RenderSize, ContentSize, Stretch.Uniform, StretchDirection.Both);
            Size renderContentSize = new Size(scaleFactor.Width * ContentSize.Width, scaleFactor.Height * ContentSize.Height);
            TransformGroup adjustingTransform = new TransformGroup();
            // Centres the scaled content in the slack left over by the uniform fit. The second
            // child then flips Y about the element's centre.
            adjustingTransform.Children.Add(new TranslateTransform(System.Math.Abs(renderContentSize.Width - RenderSize.Width) / 2, System.Math.Abs(renderContentSize.Height - RenderSize.Height) / 2));
            adjustingTransform.Children.Add(new ScaleTransform(1, -1, RenderSize.Width / 2, RenderSize.Height / 2));
            drawingContext.PushTransform(adjustingTransform);

            bool clips, fills;
            Geometry startTerminalGeometry = GetTerminalGeometry(StartTerminalType, out clips, out fills);
            TransformGroup startTerminalTransform = new TransformGroup();
            Point startTerminalAlignmentPoint = new Point(contentOffset.X, contentOffset.Y);
            startTerminalTransform.Children.Add(new RotateTransform(180));
            startTerminalTransform.Children.Add(new TranslateTransform(startTerminalAlignmentPoint.X, startTerminalAlignmentPoint.Y));
            // The scale comes last, so the alignment offsets above are in unscaled content units.
            startTerminalTransform.Children.Add(new ScaleTransform(scaleFactor.Width, scaleFactor.Height));
            // Wrapping the cached, frozen geometry in a new group lets this render set its own
            // Transform without modifying the shared cached instance.
            GeometryGroup startTerminal = new GeometryGroup();
            startTerminal.Children.Add(startTerminalGeometry);
            startTerminal.Transform = startTerminalTransform;
            if (fills) drawingContext.DrawGeometry(Foreground, drawPen, startTerminal);
            else drawingContext.DrawGeometry(Brushes.Transparent, drawPen, startTerminal);
            if (clips)
            {
                // The clip region starts as the whole render rect and has each clipping terminal's
                // area removed from it.
                if (geometry == null) geometry = new RectangleGeometry(new Rect(RenderSize));
                geometry = Geometry.Combine(geometry, startTerminal, GeometryCombineMode.Exclude, null);
            }

            // The line begins at the start terminal's transformed origin, the point that shape is
            // drawn around.
            Point lineStart = startTerminalTransform.Transform(new Point(0, 0));

            Geometry endTerminalGeometry = GetTerminalGeometry(EndTerminalType, out clips, out fills);
            TransformGroup endTerminalTransform = new TransformGroup();
            Point endTerminalAlignmentPoint = new Point(ContentSize.Width - contentOffset.X, ContentSize.Height - contentOffset.Y);
            endTerminalTransform.Children.Add(new TranslateTransform(endTerminalAlignmentPoint.X, endTerminalAlignmentPoint.Y));
            endTerminalTransform.Children.Add(new ScaleTransform(scaleFactor.Width, scaleFactor.Height));
            GeometryGroup endTerminal = new GeometryGroup();
            endTerminal.Children.Add(endTerminalGeometry);
            endTerminal.Transform = endTerminalTransform;
            if (fills) drawingContext.DrawGeometry(Foreground, drawPen, endTerminal);
            else drawingContext.DrawGeometry(Brushes.Transparent, drawPen, endTerminal);
            if (clips)
            {
                if (geometry == null) geometry = new RectangleGeometry(new Rect(RenderSize));
                geometry = Geometry.Combine(geometry, endTerminal, GeometryCombineMode.Exclude, null);
            }

            Point lineEnd = endTerminalTransform.Transform(new Point(0, 0));

            if (geometry != null)
            {
                // 外枠はみ出し防止
                drawingContext.PushClip(geometry);
            }
            // The line is drawn after both terminals and inside the clip, so it does not show
            // within a clipping terminal's area.
            drawingContext.DrawLine(drawPen, lineStart, lineEnd);
            // This Pop removes only the clip. The Pop below removes the adjusting transform pushed
            // earlier, so the pushes and pops stay paired.
            if (geometry != null) drawingContext.Pop();

            drawingContext.Pop();
        }

        #endregion

        #region Shared Members

        private static Size ContentSize
        {
            get
            {
                // Widens the shared terminal bounds to 2.8 times their width, which leaves room
                // for two terminals plus a gap of 0.8 widths for the line. Example: bounds 10×6
                // give a content size of 28×6.
                Rect bounds = GetTerminalMaxBounds();
                Size size = bounds.Size;
                size.Width += size.Width + size.Width * 0.8;
                return size;
            }
        }

        private Pen drawPen;
        /// <summary>
        /// Computed once per process and shared by all instances, together with the two corner
        /// markers below.
        /// </summary>
        private static Rect? maxTerminalTypeBounds;
        private static Geometry maxTerminalTopLeftGeometry;
        private static Geometry maxTerminalBottomRightGeometry;
        /// <summary>
        /// Cached per TerminalType: the clip and fill flags reported by TerminalUtility, plus the
        /// frozen geometry with its corner markers.
        /// </summary>
        private struct TerminalGeometryCashInfo
        {
            public bool clips;
            public bool fills;
            public Geometry adjustedGeometry;
        }
        private static Dictionary<TerminalType, TerminalGeometryCashInfo> terminalGeometryCash = new Dictionary<TerminalType, TerminalGeometryCashInfo>();

        internal static Rect GetTerminalMaxBounds()
        {
            if (!maxTerminalTypeBounds.HasValue)
            {
                // A default Rect sits at (0,0) with zero size, not Rect.Empty, so the union always
                // includes the origin.
                Rect bounds = new Rect();
                foreach (TerminalType type in Enum.GetValues(typeof(TerminalType)))
                {
                    bool clips, fills;
                    Geometry geometry = TerminalUtility.GetGeometry(type, out clips, out fills);
                    // A type with no geometry, such as one that draws nothing, adds nothing to the
                    // union.
                    if (geometry == null) continue;
                    bounds.Union(geometry.Bounds);
                }
                maxTerminalTypeBounds = bounds;
                // Zero-length lines at the two corners carry no visible stroke, but they stretch
                // any group that contains them to the full shared bounds.
                maxTerminalTopLeftGeometry = new LineGeometry(bounds.TopLeft, bounds.TopLeft);
                maxTerminalBottomRightGeometry = new LineGeometry(bounds.BottomRight, bounds.BottomRight);
                // Freezing lets these markers belong to the cached groups of every TerminalType.
                maxTerminalTopLeftGeometry.Freeze();
                maxTerminalBottomRightGeometry.Freeze();
            }
            return maxTerminalTypeBounds.Value;
        }

        /// <summary>
        /// Relies on GetTerminalMaxBounds having run first. Otherwise the corner markers have not
        /// been created yet.
        /// </summary>
        internal static Geometry GetTerminalGeometry(TerminalType type, out bool clips, out bool fills)
        {
            TerminalGeometryCashInfo cash;
            if (!terminalGeometryCash.TryGetValue(type, out cash))
            {
                // Adding both markers gives every cached geometry identical bounds, so each type
                // aligns the same way under the render transforms. A type with no shape still
                // returns a group that holds only the markers.
                GeometryGroup group = new GeometryGroup();
                group.Children.Add(maxTerminalTopLeftGeometry);
                group.Children.Add(maxTerminalBottomRightGeometry);
                Geometry geometry = TerminalUtility.GetGeometry(type, out cash.clips, out cash.fills);
                if (geometry != null)
                {
                    group.Children.Add(geometry);
                }
                // Frozen so that the one instance can be wrapped and reused by every render and
                // every element.
                group.Freeze();
                cash.adjustedGeometry = group;
                terminalGeometryCash.Add(type, cash);
            }
            clips = cash.clips;
            fills = cash.fills;
            return cash.adjustedGeometry;
        }

        #endregion
    }
}
