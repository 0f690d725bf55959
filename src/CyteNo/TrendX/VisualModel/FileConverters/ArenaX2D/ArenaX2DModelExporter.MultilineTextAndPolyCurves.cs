/*
 * Turns 2D multiline text, poly-Bézier, poly-Bézier-area and poly-curve elements into ArenaX2D
 * records, each written to `writer` as a fixed header record followed by variable arrays. The
 * `TryGet…` helpers return a three-state answer that the `Export…` methods keep. Null means the
 * element is not a kind this path handles, or its geometry cannot be put in that form, so the
 * caller gets null back. False means the kind matches but has too few points, and the result is 0.
 * True leads to pen, dash and color index lookup and the write, which returns the record's result
 * code.
 */
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
    public sealed partial class ArenaX2DModelExporter
    {
        /// <summary>
        /// Returns null for non-text elements, 0 when there is nothing to write, and 97 after
        /// writing a `LabelRecord` followed by the per-row point and index arrays.
        /// </summary>
        ExportResult? ExportText(Element element)
        {
            MultilineText2DElement text = element as MultilineText2DElement;
            if (text == null)
                return null;

            Font font = text.Font;
            RotatedRect2D textRect = text.GetTextRect();
            Vector2 size = textRect.Size;
            // A color index of 65535 skips the row building below, so `rowIndices` stays null and
            // the label is written with no rows, or nothing is written at all.
            ushort colorIndex = ResolveColorIndex(font.PenColor, null);
            ArenaPoint[] rowPoints = null;
            ushort[] rowIndices = null;

            if (colorIndex != 65535)
            {
                // The row index source holds this exporter and the glyph list, so `GetRowIndex`
                // can map each row to an index while the rows are enumerated.
                RowIndexSource rowIndexSource = new RowIndexSource();
                rowIndexSource.Exporter = this;
                rowIndexSource.Glyphs = text.GetGlyphs();
                Base2D.TextUtility.GlyphRange[] glyphRanges = text.GetGlyphRanges(null);
                IEnumerable<Base2D.MultilineTextUtility.RowSource> rowsSource = Base2D.MultilineTextUtility.GetRowsSource(font, rowIndexSource.Glyphs, glyphRanges, textRect, text.Alignment);
                if (rowsSource != null)
                {
                    // The rows sequence is materialized once, so both `Select` passes below see
                    // the same rows in the same order, and point i matches index i.
                    Base2D.MultilineTextUtility.RowSource[] rows = rowsSource.ToArray();
                    if (rows.Length != 0)
                    {
                        // The row count is later stored in the ushort `record.Top`, so more than
                        // 65535 rows (ushort.MaxValue) is reported. Export still goes on.
                        if (rows.Length > 65535)
                            ReportError("", element);
                        rowPoints = rows.Select(GetRowSize).ToArray();
                        rowIndices = rows.Select(rowIndexSource.GetRowIndex).ToArray();
                    }
                }
            }

            // With no rows, a label is still written when bit 128 of the font style is set.
            // Otherwise the element produces no output.
            if (rowIndices == null && ((int)font.Style & 128) == 0)
                return (ExportResult)0;

            byte stretch = ToByteScale(font.Stretch);
            byte orientation = ToAngleByte(font.Orientation, font.Style);
            AlignmentCode styleFlags = GetTextStyleFlags(font.Style, text.Alignment);
            LabelRecord record = new LabelRecord();
            record.Brush = ConvertRect(text.AlignmentRect.GetRect());
            record.Size = ToFloat(text.AlignmentRect.Angle);
            record.Origin = ToArenaPoint(size);
            record.Align = stretch;
            record.Valign = orientation;
            record.Left = colorIndex;
            // The row count goes into `Top`. With no rows it is 0, and the two null arrays below
            // are handed to `Write` unchanged.
            record.Top = (ushort)(rowIndices == null ? 0 : rowIndices.Length);
            record.Flags = styleFlags;
            Write(writer, record);
            Write(writer, rowPoints);
            Write(writer, rowIndices);
            return (ExportResult)97;
        }

        /// <summary>
        /// Fills the curve and pen values from a `PolyBezier2DElement` directly, or from a
        /// `PolyCurve2DElement` whose curve optimizes into a Bézier form. Out parameters are zeroed
        /// first, so they are defined on every return.
        /// </summary>
        bool? TryGetPolyBezier(Element element, out PolyBezier2D polyBezier, out uint penThickness, out uint penDashStyle, out uint penColor)
        {
            polyBezier = default(PolyBezier2D);
            penThickness = 0;
            penDashStyle = 0;
            penColor = 0;
            PolyBezier2DElement bezierElement = element as PolyBezier2DElement;
            PolyCurve2DElement curveElement = element as PolyCurve2DElement;

            if (bezierElement != null)
            {
                polyBezier = bezierElement.PolyBezier;
                penThickness = bezierElement.PenThickness;
                penDashStyle = bezierElement.PenDashStyle;
                penColor = bezierElement.PenColor;
            }
            else
            {
                if (curveElement == null)
                    return null;
                PolyCurve2D polyCurve = curveElement.PolyCurve;
                Polyline2D polyline;
                // A nonzero result from `Optimize` means the poly-curve has no Bézier form, and
                // null sends the caller down its non-Bézier path. The polyline output is discarded
                // here.
                if (polyCurve.Optimize(out polyline, out polyBezier) != 0)
                    return null;
                penThickness = curveElement.PenThickness;
                penDashStyle = curveElement.PenDashStyle;
                penColor = curveElement.PenColor;
            }

            // A Bézier needs at least 4 points, one start plus three per segment. For example, 3
            // points gives false, so the element is skipped rather than exported.
            if (polyBezier.Points == null || polyBezier.Points.Length < 4)
                return false;
            // The point count is later cast to ushort in `IndexQuad.First`, so more than 65535
            // points is reported here.
            if (polyBezier.Points.Length > 65535)
                ReportError("", element);
            return true;
        }

        /// <summary>
        /// Same three-state contract as `TryGetPolyBezier`, for closed areas, also returning the
        /// fill material. A holed area is accepted only when it has no holes, using its frame as a
        /// plain poly-curve area.
        /// </summary>
        bool? TryGetPolyBezierArea(Element element, out PolyBezierArea2D polyBezierArea, out uint penThickness, out uint penDashStyle, out uint penColor, out Material material)
        {
            polyBezierArea = default(PolyBezierArea2D);
            penThickness = 0;
            penDashStyle = 0;
            penColor = 0;
            material = null;
            PolyBezierArea2DElement bezierAreaElement = element as PolyBezierArea2DElement;
            PolyCurveArea2DElement curveAreaElement = element as PolyCurveArea2DElement;
            HoledPolyCurveArea2DElement holedElement = element as HoledPolyCurveArea2DElement;

            if (bezierAreaElement != null)
            {
                polyBezierArea = bezierAreaElement.PolyBezierArea;
                penThickness = bezierAreaElement.PenThickness;
                penDashStyle = bezierAreaElement.PenDashStyle;
                penColor = bezierAreaElement.PenColor;
                material = bezierAreaElement.Material;
            }
            else if (curveAreaElement != null)
            {
                PolyCurveArea2D polyCurveArea = curveAreaElement.PolyCurveArea;
                Polygon2D polygon;
                if (polyCurveArea.Optimize(out polygon, out polyBezierArea) != 0)
                    return null;
                penThickness = curveAreaElement.PenThickness;
                penDashStyle = curveAreaElement.PenDashStyle;
                penColor = curveAreaElement.PenColor;
                material = curveAreaElement.Material;
            }
            else
            {
                if (holedElement == null)
                    return null;
                HoledPolyCurveArea2D holedArea = holedElement.HoledPolyCurveArea;
                // Holes cannot go into a single Bézier area, so any hole gives null rather than
                // false, and the element is left to other export paths.
                if (holedArea.Holes != null && holedArea.Holes.Length != 0)
                    return null;
                Polygon2D polygon;
                if (holedArea.Frame.Optimize(out polygon, out polyBezierArea) != 0)
                    return null;
                penThickness = holedElement.PenThickness;
                penDashStyle = holedElement.PenDashStyle;
                penColor = holedElement.PenColor;
                material = holedElement.Material;
            }

            // A closed Bézier area needs at least 3 points, one fewer than the open poly-Bézier
            // minimum.
            if (polyBezierArea.Points == null || polyBezierArea.Points.Length < 3)
                return false;
            if (polyBezierArea.Points.Length > 65535)
                ReportError("", element);
            return true;
        }

        ExportResult? ExportPolyBezier(Element element)
        {
            PolyBezier2D polyBezier;
            uint penThickness, penDashStyle, penColor;
            bool? found = TryGetPolyBezier(element, out polyBezier, out penThickness, out penDashStyle, out penColor);
            if (!found.HasValue)
                return null;
            if (!found.Value)
                return (ExportResult)0;

            // The dash style goes through the cached color lookup, not a dedicated dash lookup.
            // All three lookups receive a null material for plain curves.
            ushort penIndex = GetPenIndex(penThickness, null);
            ushort dashIndex = ResolveColorIndexFromCache(penDashStyle, null);
            ushort colorIndex = ResolveColorIndex(penColor, null);
            // An unresolvable pen color (65535) means the curve cannot be drawn, so nothing is
            // written.
            if (colorIndex == 65535)
                return (ExportResult)0;

            ArenaPoint[] points = polyBezier.Points.Select(ToPointC).ToArray();
            IndexQuad record = new IndexQuad();
            // The record is followed by exactly `First` points in the order `polyBezier.Points`
            // holds them, so header and array lengths agree.
            record.First = (ushort)points.Length;
            record.Second = penIndex;
            record.Third = dashIndex;
            record.Fourth = colorIndex;
            Write(writer, record);
            Write(writer, points);
            return (ExportResult)82;
        }

        ExportResult? ExportPolyBezierArea(Element element)
        {
            // `boundsSource.Area` is filled by the out argument below. `GetBounds` then reads that
            // same area when `ExportMaterialBytes` asks for bounds, so the try-get must run first.
            BezierBoundsSource boundsSource = new BezierBoundsSource();
            uint penThickness, penDashStyle, penColor;
            Material material;
            bool? found = TryGetPolyBezierArea(element, out boundsSource.Area, out penThickness, out penDashStyle, out penColor, out material);
            if (!found.HasValue)
                return null;
            if (!found.Value)
                return (ExportResult)0;

            ushort penIndex = GetPenIndex(penThickness, material);
            ushort dashIndex = ResolveColorIndexFromCache(penDashStyle, material);
            ushort colorIndex = ResolveColorIndex(penColor, material);
            byte[] materialBytes = ExportMaterialBytes(material, new BoundsGetter(boundsSource.GetBounds));
            // `blankBytes` is compared by reference. The area is skipped only when it has neither
            // a drawable pen color nor a material block beyond the blank one.
            if (colorIndex == 65535 && materialBytes == blankBytes)
                return (ExportResult)0;

            // Area points use `ToPointD`, while open Béziers use `ToPointC`. The material bytes
            // are written after the points, behind the polygon header.
            ArenaPoint[] points = boundsSource.Area.Points.Select(ToPointD).ToArray();
            PolygonRecord record = new PolygonRecord();
            record.First = (ushort)points.Length;
            record.Second = penIndex;
            record.Third = dashIndex;
            record.Fourth = colorIndex;
            Write(writer, record);
            Write(writer, points);
            Write(writer, materialBytes);
            return (ExportResult)83;
        }

        /// <summary>
        /// Unlike the Bézier helpers, this applies no point-count check: any plain poly-curve area,
        /// or holed area without holes, gives true. Null is returned for other element kinds and
        /// for areas with holes.
        /// </summary>
        bool? TryGetPolyCurveArea(Element element, out PolyCurveArea2D polyCurveArea, out uint penThickness, out uint penDashStyle, out uint penColor, out Material material)
        {
            polyCurveArea = default(PolyCurveArea2D);
            penThickness = 0;
            penDashStyle = 0;
            penColor = 0;
            material = null;
            PolyCurveArea2DElement curveAreaElement = element as PolyCurveArea2DElement;
            HoledPolyCurveArea2DElement holedElement = element as HoledPolyCurveArea2DElement;

            if (curveAreaElement != null)
            {
                polyCurveArea = curveAreaElement.PolyCurveArea;
                penThickness = curveAreaElement.PenThickness;
                penDashStyle = curveAreaElement.PenDashStyle;
                penColor = curveAreaElement.PenColor;
                material = curveAreaElement.Material;
                return true;
            }

            if (holedElement == null)
                return null;
            HoledPolyCurveArea2D holedArea = holedElement.HoledPolyCurveArea;
            if (holedArea.Holes != null && holedArea.Holes.Length != 0)
                return null;
            polyCurveArea = holedArea.Frame;
            penThickness = holedElement.PenThickness;
            penDashStyle = holedElement.PenDashStyle;
            penColor = holedElement.PenColor;
            material = holedElement.Material;
            return true;
        }

        /// <summary>
        /// `pointType &amp; 7` keeps only the low three bits, so flags above them do not affect the
        /// lookup. For example, a value of 9 is looked up as 1. Types missing from `pointCodeMap`
        /// become `AlignKind.None`.
        /// </summary>
        static byte ConvertPointType(PolyCurvePointType2D pointType)
        {
            pointType = (PolyCurvePointType2D)((int)pointType & 7);
            AlignKind code;
            if (!pointCodeMap.TryGetValue(pointType, out code))
                code = AlignKind.None;
            return (byte)code;
        }

        /// <summary>
        /// Exports the raw poly-curve points with one type byte each, without Bézier optimization.
        /// Returns null for other element kinds and 0 when the points or pen color cannot be
        /// converted.
        /// </summary>
        ExportResult? ExportPolyCurve(Element element)
        {
            PolyCurve2DElement curveElement = element as PolyCurve2DElement;
            if (curveElement == null)
                return null;

            PolyCurve2D polyCurve = curveElement.PolyCurve;
            ArenaPoint[] points;
            byte[] pointTypes;
            // `ConvertCurvePoints` decides whether the points are usable. False skips the element
            // before any pen lookup happens.
            if (!ConvertCurvePoints(element, polyCurve.Points, out points, out pointTypes))
                return (ExportResult)0;

            ushort penIndex = GetPenIndex(curveElement.PenThickness, null);
            ushort dashIndex = ResolveColorIndexFromCache(curveElement.PenDashStyle, null);
            ushort colorIndex = ResolveColorIndex(curveElement.PenColor, null);
            if (colorIndex == 65535)
                return (ExportResult)0;

            PolyCurveRecord record = new PolyCurveRecord();
            record.First = (ushort)points.Length;
            record.Second = penIndex;
            record.Third = dashIndex;
            record.Fourth = colorIndex;
            Write(writer, record);
            Write(writer, points);
            // The point-type bytes follow the points, after a header whose `First` holds the point
            // count.
            Write(writer, pointTypes);
            return (ExportResult)84;
        }
    }
}
