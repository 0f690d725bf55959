/*
 * Draws a compass rose on a canvas: a light gray cross through the centre, plus one orange line
 * through the centre for each value in Angles, with every line ending in arrowheads at both ends.
 * A resize rebuilds the cross and then the angle lines. Replacing Angles, a collection-changed
 * event or a property-changed event on the collection rebuilds only the angle lines. Every shape
 * is a Path built from a StreamGeometry by the _RenderLinesAsPath overloads. Each shape is
 * remembered in a field so the next rebuild can take it off the canvas before adding new ones.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    public partial class DrafterImageControl : UserControl
    {
        /// <summary>
        /// The cross shape currently on the canvas. It is kept so a resize can remove it before
        /// adding one sized to the new bounds.
        /// </summary>
        private Shape _CompassVector;

        private Brush _Brush_AngularLine = Brushes.Orange;

        private Brush _Brush_CompassRose = Brushes.LightGray;

        /// <summary>
        /// Angle shapes currently on the canvas. It is null when nothing is drawn, either because
        /// Angles is null or because the space left no positive radius.
        /// </summary>
        private IList<Shape> _AngularLineVectors;

        public static readonly DependencyProperty AnglesProperty =
            DependencyProperty.Register(
                "Angles",
                typeof(IEnumerable<double>),
                typeof(DrafterImageControl),
                new UIPropertyMetadata(null, OnAnglesChanged));

        public DrafterImageControl()
        {
            InitializeComponent();
        }

        public IEnumerable<double> Angles
        {
            get { return (IEnumerable<double>)GetValue(AnglesProperty); }
            set { SetValue(AnglesProperty, value); }
        }

        public void RefreshAngles()
        {
            _CreateAngleLines();
        }

        /// <summary>
        /// Rebuilds the lines first, then moves event handlers from the old value to the new one.
        /// An INotifyCollectionChanged value redraws on add, remove or replace, and an
        /// INotifyPropertyChanged value redraws on any property change. Unsubscribing the old value
        /// keeps a replaced collection from still triggering redraws.
        /// </summary>
        private static void OnAnglesChanged(
            DependencyObject @this,
            DependencyPropertyChangedEventArgs e)
        {
            var owner = (DrafterImageControl)@this;
            owner._CreateAngleLines();

            var oldCollection
                = e.OldValue as System.Collections.Specialized.INotifyCollectionChanged;
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged
                    -= owner.OnAngles_CollectionChanged;
            }

            var newCollection
                = e.NewValue as System.Collections.Specialized.INotifyCollectionChanged;
            if (newCollection != null)
            {
                newCollection.CollectionChanged
                    += owner.OnAngles_CollectionChanged;
            }

            var oldNotification
                = e.OldValue as System.ComponentModel.INotifyPropertyChanged;
            if (oldNotification != null)
            {
                oldNotification.PropertyChanged
                    -= owner.OnAngle_PropertyChanged;
            }

            var newNotification
                = e.NewValue as System.ComponentModel.INotifyPropertyChanged;
            if (newNotification != null)
            {
                newNotification.PropertyChanged
                    += owner.OnAngle_PropertyChanged;
            }
        }

        private void OnAngle_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            _CreateAngleLines();
        }

        private void OnAngles_CollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _CreateAngleLines();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (_canvas == null)
            {
                return;
            }

            if (_CompassVector != null)
            {
                _canvas.Children.Remove(_CompassVector);
            }

            // Leaves a 10 unit margin inside the shorter side. For a 300x200 control the radius is
            // 200/2 - 10 = 90, and the centre is (150, 100).
            double radius
                = System.Math.Min(
                    RenderSize.Width,
                    RenderSize.Height) / 2 - 10;

            var center
                = new Vector2(
                    RenderSize.Width / 2,
                    RenderSize.Height / 2);

            // Two diameters, one horizontal and one vertical, drawn together as a single path.
            var lineCollection
                = new[]
                {
                    Line2D.FromStartEnd(
                        center + Vector2.UnitX * radius,
                        center - Vector2.UnitX * radius),
                    Line2D.FromStartEnd(
                        center + Vector2.UnitY * radius,
                        center - Vector2.UnitY * radius)
                };
            _CompassVector
                = _RenderLinesAsPath(
                    lineCollection,
                    _Brush_CompassRose);

            _canvas.Children.Add(_CompassVector);

            _CreateAngleLines();
        }

        /// <summary>
        /// Clears the old angle shapes before building new ones, so calling it again never stacks
        /// duplicates. Each angle gives one full diameter: from centre minus the polar vector to
        /// centre plus it.
        /// </summary>
        private void _CreateAngleLines()
        {
            if (_canvas == null)
            {
                return;
            }

            if (_AngularLineVectors != null)
            {
                foreach (var vector in _AngularLineVectors)
                {
                    _canvas.Children.Remove(vector);
                }
            }

            _AngularLineVectors = null;

            if (Angles != null)
            {
                // Uses a 20 unit margin, 10 more than the cross, so angle lines sit inside it. For
                // 300x200 this gives 80. Below a shorter side of 40 the radius is not positive,
                // and nothing is drawn.
                double radius
                    = System.Math.Min(
                        RenderSize.Width,
                        RenderSize.Height) / 2 - 20;

                if (radius > 0)
                {
                    _AngularLineVectors = new List<Shape>();

                    var center
                        = new Vector2(
                            RenderSize.Width / 2,
                            RenderSize.Height / 2);

                    foreach (var angle in Angles)
                    {
                        var polarVector
                            = Vector2.PolarVector(radius, -angle);
                        var line
                            = Line2D.FromStartEnd(
                                center - polarVector,
                                center + polarVector);

                        _AngularLineVectors.Add(
                            _RenderLinesAsPath(
                                line,
                                _Brush_AngularLine));
                    }
                }
            }

            // The list is still null when Angles is null or the radius was not positive, so there
            // is nothing to add.
            if (_AngularLineVectors == null)
            {
                return;
            }

            foreach (var vector in _AngularLineVectors)
            {
                _canvas.Children.Add(vector);
            }
        }

        private Shape _RenderLinesAsPath(Line2D line, Brush brush)
        {
            return _RenderLinesAsPath(new[] { line }, brush);
        }

        /// <summary>
        /// Every segment starts its own unfilled, open figure and is drawn as a stroked LineTo. As
        /// a result the main line and its four arrowhead strokes never join or fill into a shape.
        /// </summary>
        private Shape _RenderLinesAsPath(IEnumerable<Line2D> lines, Brush brush)
        {
            var pathGeometry = new StreamGeometry();

            using (var geometryContext = pathGeometry.Open())
            {
                foreach (var line in lines)
                {
                    geometryContext.BeginFigure(line.Start, false, false);
                    geometryContext.LineTo(line.End, true, false);

                    foreach (var vector in _CalculateArrowVectors(line))
                    {
                        geometryContext.BeginFigure(vector.Start, false, false);
                        geometryContext.LineTo(vector.End, true, false);
                    }
                }
            }

            return
                new Path
                {
                    Data = pathGeometry,
                    Stroke = brush
                };
        }

        /// <summary>
        /// Builds four short strokes, two at each end of the line, making an arrowhead at both
        /// ends. Each stroke is 10% of the line's length, so a 160 unit line gets 16 unit strokes.
        /// The strokes lie Pi/12 either side of the line's direction. At the end the directions are
        /// negated, so those strokes point back along the line.
        /// </summary>
        private Line2D[] _CalculateArrowVectors(Line2D vector)
        {
            double angle = AngleType.Pi / 12;

            double arrowLength = vector.Vector.Length * 0.1;

            var v4
                = Vector2.PolarVector(
                    arrowLength,
                    vector.Vector.Angle + angle);

            var v5
                = Vector2.PolarVector(
                    arrowLength,
                    vector.Vector.Angle - angle);

            return
                new[]
                {
                    new Line2D(vector.Start, v4),
                    new Line2D(vector.Start, v5),
                    new Line2D(vector.End, -v4),
                    new Line2D(vector.End, -v5)
                };
        }
    }
}
