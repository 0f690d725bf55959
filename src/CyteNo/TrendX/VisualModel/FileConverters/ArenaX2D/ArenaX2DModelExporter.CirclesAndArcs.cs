/*
 * Writes polygon, circle, arc, ellipse and elliptical-arc elements as binary records, and hands
 * any element to the first writer in a fixed chain that claims it. Each writer returns null when
 * the element is not its kind, which lets the ?? chain in ExportElement move on. A non-null value
 * ends the chain, and that includes ExportResult.None for an element that was claimed but not
 * written. Writers turn pen thickness, dash style and color into ushort indices and serialize
 * material bytes with a bounds callback tied to the extracted shape. They then write a record,
 * followed by any extra data, to this.writer. Round ellipses and round elliptical arcs are written
 * as circle and arc records because those writers run earlier in the chain.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;


namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
    /// <summary>
    /// Writes a visual model to an Arena X2D binary encoded model file.
    /// </summary>
    public sealed partial class ArenaX2DModelExporter
    {
        #region Writer

        /// <summary>
        /// Writes a polygon element to the Arena X2D model file.
        /// </summary>
        /// <param name="element">Polygon element.</param>
        /// <returns><c>null</c> if the element is not a polygon, value otherwise.</returns>
        private Nullable<ExportResult> ExportPolygon(Element element)
        {
            ushort penThickness, penDashStyle, penColor;
            byte[] materialData;
            SegmentFlags style;
            uint thickness, dashStyle, color;
            Material material;

            // The source holds the extracted polygon so that its GetBounds can later be passed to
            // ExportMaterialBytes as a BoundsGetter; TryGetPolygon fills the Polygon field
            // directly through its out parameter.
            PolygonBoundsSource source = new PolygonBoundsSource();
            Nullable<bool> decision = this.TryGetPolygon(element, out source.Polygon, out thickness, out dashStyle, out color, out material);
            // A null decision means the element is not a polygon, so ExportElement tries the next
            // writer; false means the element is claimed but has nothing to write, so None stops
            // the chain.
            if (decision == null)
            {
                return null;
            }
            if (!decision.Value)
            {
                return ExportResult.None;
            }

            // Pen values become ushort indices resolved against the element's material; dash style
            // is resolved through ResolveColorIndexFromCache rather than GetPenIndex.
            penThickness = this.GetPenIndex(thickness, material);
            penDashStyle = this.ResolveColorIndexFromCache(dashStyle, material);
            penColor = ResolveColorIndex(color, material);
            materialData = ExportMaterialBytes(material, new BoundsGetter(source.GetBounds));
            // The element is dropped only when the color index is ushort.MaxValue and
            // ExportMaterialBytes returned the very blankBytes array; this compares references, so
            // any other array, even an empty one, is still written.
            if (penColor == ushort.MaxValue && materialData == this.blankBytes)
            {
                return ExportResult.None;
            }

            style = SegmentFlags.None;
            // Convex polygons get the Visible flag, and for all others the style stays None.
            if (source.Polygon.IsConvex())
            {
                style |= SegmentFlags.Visible;
            }

            // The converter delegate is created once and kept in the pointSelector field, so later
            // polygons reuse the same ToPointB delegate.
            if (pointSelector == null)
            {
                pointSelector = new Func<Vector2, ArenaPoint>(ToPointB);
            }
            ArenaPoint[] vertices = source.Polygon.Points.Select(pointSelector).ToArray();

            PolygonHeader elementHeader = new PolygonHeader();
            // The header's Left slot carries the vertex count, so a four-point polygon writes 4;
            // Top, Right and Bottom then take the three pen indices.
            elementHeader.Left = (ushort)vertices.Length;
            elementHeader.Top = penThickness;
            elementHeader.Right = penDashStyle;
            elementHeader.Bottom = penColor;
            elementHeader.Style = style;

            // The header is written first, then the vertices, then the material bytes.
            Write(this.writer, elementHeader);
            Write(this.writer, vertices);
            Write(this.writer, materialData);
            return (ExportResult)81;
        }

        /// <summary>
        /// Takes the circle and its pen values from a Circle2DElement, or from an Ellipse2DElement
        /// whose two radii are equal. It returns true in those cases and null in every other case,
        /// never false, so the None branch in ExportCircle is not reached through this method.
        /// </summary>
        private Nullable<bool> ExtractCircle(Element element, out Circle2D circle, out uint penThickness, out uint penDashStyle, out uint penColor, out Material material)
        {
            Circle2DElement circleElement;
            Ellipse2DElement ellipseElement;
            // Every out parameter is given a default first because each must be assigned before
            // any return, including the null paths.
            circle = new Circle2D();
            penThickness = 0;
            penDashStyle = 0;
            penColor = 0;
            material = null;
            circleElement = element as Circle2DElement;
            ellipseElement = element as Ellipse2DElement;
            if (circleElement != null)
            {
                circle = circleElement.Circle;
                penThickness = circleElement.PenThickness;
                penDashStyle = circleElement.PenDashStyle;
                penColor = circleElement.PenColor;
                material = circleElement.Material;
                return (true);
            }
            if (ellipseElement != null)
            {
                // Exact equality of the radii decides roundness: radius (5, 5) at center (2, 3)
                // becomes a circle of radius 5 at (2, 3), while (5, 4.999) returns null and is
                // left for ExportEllipse.
                if (ellipseElement.Ellipse.Radius.X == ellipseElement.Ellipse.Radius.Y)
                {
                    circle.Center = ellipseElement.Ellipse.Center;
                    circle.Radius = ellipseElement.Ellipse.Radius.X;
                    penThickness = ellipseElement.PenThickness;
                    penDashStyle = ellipseElement.PenDashStyle;
                    penColor = ellipseElement.PenColor;
                    material = ellipseElement.Material;
                    return (true);
                }
                return (null);
            }
            else
            {
                return (null);
            }
        }

        /// <summary>
        /// Works like ExtractCircle for arcs: an Arc2DElement is taken as it is, and an
        /// EllipticalArc2DElement only when its radii are equal, copying the center, the X radius
        /// and Trim. No material is returned, so arcs carry none.
        /// </summary>
        private Nullable<bool> ExtractArc(Element element, out Arc2D arc, out uint penThickness, out uint penDashStyle, out uint penColor)
        {
            Arc2DElement arcElement;
            EllipticalArc2DElement ellipticalArcElement;

            arc = new Arc2D();
            penThickness = 0;
            penDashStyle = 0;
            penColor = 0;

            arcElement = element as Arc2DElement;
            ellipticalArcElement = element as EllipticalArc2DElement;

            if (arcElement != null)
            {
                arc = arcElement.Arc;
                penThickness = arcElement.PenThickness;
                penDashStyle = arcElement.PenDashStyle;
                penColor = arcElement.PenColor;
                return (true);
            }
            if (ellipticalArcElement == null)
            {
                return (null);
            }
            else
            {
                if (ellipticalArcElement.EllipticalArc.Radius.X == ellipticalArcElement.EllipticalArc.Radius.Y)
                {
                    arc.Center = ellipticalArcElement.EllipticalArc.Center;
                    arc.Radius = ellipticalArcElement.EllipticalArc.Radius.X;
                    arc.Trim = ellipticalArcElement.EllipticalArc.Trim;
                    penThickness = ellipticalArcElement.PenThickness;
                    penDashStyle = ellipticalArcElement.PenDashStyle;
                    penColor = ellipticalArcElement.PenColor;
                    return (true);
                }
                else
                {
                    return (null);
                }
            }
        }

        /// <summary>
        /// Writes a circle element to the Arena X2D model file.
        /// </summary>
        /// <param name="element">Circle element.</param>
        /// <returns><c>null</c> if the element is not a circle, value otherwise.</returns>
        private Nullable<ExportResult> ExportCircle(Element element)
        {
            uint thickness, dashStyle, color;
            Material material;

            // A round Ellipse2DElement also reaches this writer, since ExtractCircle turns it into
            // a circle.
            CircleBoundsSource source = new CircleBoundsSource();
            Nullable<bool> decision = this.ExtractCircle(element, out source.Circle, out thickness, out dashStyle, out color, out material);
            if (decision == null)
            {
                return null;
            }
            if (!decision.Value)
            {
                return ExportResult.None;
            }

            ushort penThickness = this.GetPenIndex(thickness, material);
            ushort penDashStyle = this.ResolveColorIndexFromCache(dashStyle, material);
            ushort penColor = ResolveColorIndex(color, material);
            // The bounds callback is bound to the extracted circle, so material export measures
            // the converted shape.
            byte[] materialData = ExportMaterialBytes(material, new BoundsGetter(source.GetBounds));
            if (penColor == ushort.MaxValue && materialData == this.blankBytes)
            {
                return ExportResult.None;
            }

            CircleRecord record = new CircleRecord();
            // The center becomes the record's Origin and the radius its Scale; the pen indices
            // follow, and the material bytes are written right after the record.
            record.Origin = ToArenaPoint(source.Circle.Center);
            record.Scale = ToFloat(source.Circle.Radius);
            record.Left = penThickness;
            record.Top = penDashStyle;
            record.Right = penColor;

            Write(this.writer, record);
            Write(this.writer, materialData);
            return (ExportResult)64;
        }

        /// <summary>
        /// Writes an arc element to the Arena X2D model file.
        /// </summary>
        /// <param name="element">Arc element.</param>
        /// <returns><c>null</c> if the element is not an arc, value otherwise.</returns>
        private Nullable<ExportResult> ExportArc(Element element)
        {
            Arc2D arc;
            uint thickness, dashStyle, color;

            Nullable<bool> decision = this.ExtractArc(element, out arc, out thickness, out dashStyle, out color);
            if (decision == null)
            {
                return null;
            }
            if (!decision.Value)
            {
                return ExportResult.None;
            }

            // Arcs have no material, so null is passed when resolving the indices and no material
            // bytes are written.
            ushort penThickness = this.GetPenIndex(thickness, null);
            ushort penDashStyle = this.ResolveColorIndexFromCache(dashStyle, null);
            ushort penColor = ResolveColorIndex(color, null);
            // With no material bytes to check, an arc is skipped whenever its color index is
            // ushort.MaxValue.
            if (penColor == ushort.MaxValue)
            {
                return ExportResult.None;
            }

            ArcRecord record = new ArcRecord();
            record.Center = ToArenaPoint(arc.Center);
            record.Radius = ToFloat(arc.Radius);
            record.End = ToArenaPoint(arc.Trim);
            // The record's Start, Sweep and Flags fields receive the pen thickness, dash style and
            // color indices, while End holds the converted Trim value.
            record.Start = penThickness;
            record.Sweep = penDashStyle;
            record.Flags = penColor;

            Write(this.writer, record);
            return (ExportResult)65;
        }

        /// <summary>
        /// Writes an ellipse element to the Arena X2D model file.
        /// </summary>
        /// <param name="element">Ellipse element.</param>
        /// <returns><c>null</c> if the element is not an ellipse, value otherwise.</returns>
        private Nullable<ExportResult> ExportEllipse(Element element)
        {
            // In ExportElement only ellipses with unequal radii get here, since ExportCircle
            // claims the round ones first; the element is stored in the bounds source for the
            // material callback.
            EllipseBoundsSource source = new EllipseBoundsSource();
            source.Ellipse = element as Ellipse2DElement;
            if (source.Ellipse == null)
            {
                return null;
            }

            ushort penThickness = this.GetPenIndex(source.Ellipse.PenThickness, source.Ellipse.Material);
            ushort penDashStyle = this.ResolveColorIndexFromCache(source.Ellipse.PenDashStyle, source.Ellipse.Material);
            ushort penColor = ResolveColorIndex(source.Ellipse.PenColor, source.Ellipse.Material);
            byte[] materialData = ExportMaterialBytes(source.Ellipse.Material, new BoundsGetter(source.GetBounds));
            if (penColor == ushort.MaxValue && materialData == this.blankBytes)
            {
                return ExportResult.None;
            }

            EllipseRecord record = new EllipseRecord();
            record.Origin = ToArenaPoint(source.Ellipse.Ellipse.Center);
            // Size takes the radius vector converted as a point, and Angle takes the rotation as a
            // float.
            record.Size = ToArenaPoint(source.Ellipse.Ellipse.Radius);
            record.Angle = ToFloat(source.Ellipse.Ellipse.Angle);
            record.Kind = penThickness;
            record.Layer = penDashStyle;
            record.Group = penColor;

            Write(this.writer, record);
            Write(this.writer, materialData);
            return (ExportResult)66;
        }

        /// <summary>
        /// Writes an elliptical arc element to the Arena X2D model file.
        /// </summary>
        /// <param name="element">Elliptical arc element.</param>
        /// <returns><c>null</c> if the element is not an elliptical arc, value otherwise.</returns>
        private Nullable<ExportResult> ExportEllipticalArc(Element element)
        {
            // Only elliptical arcs with unequal radii arrive here from ExportElement, because
            // ExportArc claims the round ones first.
            EllipticalArc2DElement arcElement = element as EllipticalArc2DElement;
            ushort penThickness, penDashStyle, penColor;

            if (arcElement == null)
            {
                return null;
            }

            // As in ExportArc, no material is resolved or written, and the element is skipped when
            // the color index is ushort.MaxValue.
            penThickness = this.GetPenIndex(arcElement.PenThickness, null);
            penDashStyle = this.ResolveColorIndexFromCache(arcElement.PenDashStyle, null);
            penColor = ResolveColorIndex(arcElement.PenColor, null);
            if (penColor == ushort.MaxValue)
            {
                return ExportResult.None;
            }

            CurveRecord record = new CurveRecord();
            // Start gets the center, End the radius vector, Weight the angle and Control the trim;
            // Left, Right and Top then take the pen indices.
            record.Start = ToArenaPoint(arcElement.EllipticalArc.Center);
            record.End = ToArenaPoint(arcElement.EllipticalArc.Radius);
            record.Weight = ToFloat(arcElement.EllipticalArc.Angle);
            record.Control = ToArenaPoint(arcElement.EllipticalArc.Trim);
            record.Left = penThickness;
            record.Right = penDashStyle;
            record.Top = penColor;
            Write(this.writer, record);
            return (ExportResult)67;
        }

        /// <summary>
        /// Writes an element with the first writer that accepts it.
        /// </summary>
        /// <param name="element">Element to write.</param>
        /// <returns>The written kind, or <see cref="ExportResult.None"/> if no writer accepted it.</returns>
        private ExportResult ExportElement(Element element)
        {
            // The order of this chain decides which writer wins: ExportCircle runs before
            // ExportEllipse and ExportArc before ExportEllipticalArc, so round shapes go to the
            // simpler records. The first non-null result is returned, so a writer that returns
            // None still stops the search, and the final None covers elements that no writer
            // claims.
            return ExportDot(element)
                ?? ExportMarker(element)
                ?? GetLine(element)
                ?? GetBezier(element)
                ?? WriteRectangle(element)
                ?? WriteRotatedRectangle(element)
                ?? ExportCircle(element)
                ?? ExportArc(element)
                ?? ExportEllipse(element)
                ?? ExportEllipticalArc(element)
                ?? GetPolyline(element)
                ?? ExportPolygon(element)
                ?? ExportPolyBezier(element)
                ?? ExportPolyBezierArea(element)
                ?? ExportPolyCurve(element)
                ?? ExportPolyCurveArea(element)
                ?? ExportHoledPolyCurveArea(element)
                ?? WriteText(element)
                ?? ExportText(element)
                ?? WriteTable(element)
                ?? WriteLineDimension(element)
                ?? WriteArcDimension(element)
                ?? WriteLeaderDimension(element)
                ?? WriteImage(element)
                ?? WriteSymbol(element)
                ?? ExportResult.None;
        }
        #endregion
    }
}
