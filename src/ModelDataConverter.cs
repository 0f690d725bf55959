/*
 * Translates 2D drawing elements between the visual model types and the data converter's
 * dc-prefixed types, in both directions. Two public entry points drive it: ToDataElementFlagged
 * picks a model-to-dc overload by runtime type tests, and ToModelElement does the same for
 * dc-to-model. Each per-element overload builds its target by calling small ToDC or ToW extension
 * helpers for the nested geometry, header, material, font and dimension parts, and those helpers
 * end in the vector and angle-range copies. No state is kept between calls, and an element type
 * that neither dispatcher recognizes comes back as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CyteNo.TrendX.DataConverter;
using DataConverter = CyteNo.TrendX.DataConverter;
using Math = CyteNo.TrendX.Math;
using VisualModel = CyteNo.TrendX.VisualModel;

/// <summary>
/// Converts elements between the visual model and the data converter format.
/// </summary>
static class ModelDataConverter
{
    /// <summary>
    /// Copies X and Y one to one into a new dcVector2. Points, origins, sizes and two-component
    /// radii of the shapes below all pass through here, so a change to how coordinates are exported
    /// belongs in this one method.
    /// </summary>
    static DataConverter.dcVector2 ToDC(this Math.Geometry.Vector2 source)
    {
        return    new DataConverter.dcVector2() { X = source.X,
                                                  Y = source.Y };
    }

    /// <summary>
    /// Copies Origin and Size unchanged with no unit conversion. Arcs and elliptical arcs export
    /// their Trim through this overload, so the dc side receives the angle values exactly as the
    /// model holds them.
    /// </summary>
    static DataConverter.dcAngleRange ToDC(this Math.Geometry.AngleRange source)
    {
        return    new DataConverter.dcAngleRange() { Origin = source.Origin,
                                                     Size = source.Size };
    }

    /// <summary>
    /// Origin and Vector are exported as two separate vectors, each through the Vector2 overload.
    /// No end point is computed or stored, so the dc line has the same origin-plus-vector form as
    /// the model line.
    /// </summary>
    static DataConverter.dcLine2D ToDC(this Math.Geometry2D.Line2D source)
    {
        return    new DataConverter.dcLine2D() { Origin = source.Origin.ToDC(),
                                                 Vector = source.Vector.ToDC() };
    }

    /// <summary>
    /// The center goes through the vector helper, the scalar Radius is copied as is, and the
    /// angular extent goes through the AngleRange helper. Together these three values define the
    /// exported arc.
    /// </summary>
    static DataConverter.dcArc2D ToDC(this Math.Geometry2D.Arc2D source)
    {
        return    new DataConverter.dcArc2D() { Center = source.Center.ToDC(),
                                                Radius = source.Radius,
                                                Trim = source.Trim.ToDC() };
    }

    /// <summary>
    /// A circle needs only its center, which is converted as a vector, and its scalar radius.
    /// Unlike the ellipse below, it has no angle.
    /// </summary>
    static DataConverter.dcCircle2D ToDC(this Math.Geometry2D.Circle2D source)
    {
        return    new DataConverter.dcCircle2D() { Center = source.Center.ToDC(),
                                                   Radius = source.Radius };
    }

    /// <summary>
    /// Unlike the circle, Radius here is a vector converted by the Vector2 overload, and Angle is a
    /// plain number copied unchanged.
    /// </summary>
    static DataConverter.dcEllipse2D ToDC(this Math.Geometry2D.Ellipse2D source)
    {
        return    new DataConverter.dcEllipse2D() { Center = source.Center.ToDC(),
                                                    Radius = source.Radius.ToDC(),
                                                    Angle = source.Angle };
    }

    /// <summary>
    /// Built the same way as the ellipse, plus a Trim that is converted by the AngleRange overload.
    /// </summary>
    static DataConverter.dcEllipticalArc2D ToDC(this Math.Geometry2D.EllipticalArc2D source)
    {
        return    new DataConverter.dcEllipticalArc2D() { Center = source.Center.ToDC(),
                                                          Radius = source.Radius.ToDC(),
                                                          Angle = source.Angle,
                                                          Trim = source.Trim.ToDC() };
    }

    /// <summary>
    /// Both Origin and Size are vectors, so a rectangle with origin (0,0) and size (10,5) is
    /// exported as the two dc vectors (0,0) and (10,5).
    /// </summary>
    static DataConverter.dcRect2D ToDC(this Math.Geometry2D.Rect2D source)
    {
        return    new DataConverter.dcRect2D() { Origin = source.Origin.ToDC(),
                                                 Size = source.Size.ToDC() };
    }

    /// <summary>
    /// Adds a scalar Angle, copied unchanged, to the origin and size of a plain rectangle. The
    /// Text2DElement export further down sends its computed text rectangle through this overload.
    /// </summary>
    static DataConverter.dcRotatedRect2D ToDC(this Math.Geometry2D.RotatedRect2D source)
    {
        return    new DataConverter.dcRotatedRect2D() { Origin = source.Origin.ToDC(),
                                                        Size = source.Size.ToDC(),
                                                        Angle = source.Angle };
    }

    /// <summary>
    /// All four vectors, Origin, Vector, ControlVector0 and ControlVector1, are converted
    /// separately and kept in the same slots, so the dc curve keeps the model's control order.
    /// </summary>
    static DataConverter.dcBezier2D ToDC(this Math.Geometry2D.Bezier2D source)
    {
        return    new DataConverter.dcBezier2D() { Origin = source.Origin.ToDC(),
                                                   Vector = source.Vector.ToDC(),
                                                   ControlVector0 = source.ControlVector0.ToDC(),
                                                   ControlVector1 = source.ControlVector1.ToDC() };
    }

    /// <summary>
    /// Converts an array element by element through a list, keeping order and length: three points
    /// in gives three points out. An empty array yields an empty array. A null array throws in the
    /// foreach, so every Points array passed here must be non-null.
    /// </summary>
    static DataConverter.dcVector2[] ToDC(this Math.Geometry.Vector2[] source)
    {
        var R_point = new List<DataConverter.dcVector2>();
        foreach (var pt in source)    R_point.Add(pt.ToDC());
        return R_point.ToArray();
    }

    /// <summary>
    /// A polyline carries only its point array, so its conversion is just the array overload above.
    /// </summary>
    static DataConverter.dcPolyline2D ToDC(this Math.Geometry2D.Polyline2D source)
    {
        return    new DataConverter.dcPolyline2D() { Points = source.Points.ToDC() };
    }

    /// <summary>
    /// The polygon uses the same point array conversion as the polyline. Any closing of the shape
    /// is left to the receiving type.
    /// </summary>
    static DataConverter.dcPolygon2D ToDC(this Math.Geometry2D.Polygon2D source)
    {
        return    new DataConverter.dcPolygon2D() { Points = source.Points.ToDC() };
    }

    /// <summary>
    /// The poly-Bezier points are passed through as a flat array in order. Their meaning as anchors
    /// or control points is left to the receiving type.
    /// </summary>
    static DataConverter.dcPolyBezier2D ToDC(this Math.Geometry2D.PolyBezier2D source)
    {
        return    new DataConverter.dcPolyBezier2D() { Points = source.Points.ToDC() };
    }

    /// <summary>
    /// The area version of the poly-Bezier uses the same flat point array conversion.
    /// </summary>
    static DataConverter.dcPolyBezierArea2D ToDC(this Math.Geometry2D.PolyBezierArea2D source)
    {
        return    new DataConverter.dcPolyBezierArea2D() { Points = source.Points.ToDC() };
    }

    /// <summary>
    /// Each point carries a Type tag and a Position. The Type is cast numerically from the model
    /// enum to dcPolyCurvePointType2D, so both enums must give every point kind the same underlying
    /// number. The Position goes through the vector helper, and order and count are kept. A null
    /// array throws in the foreach.
    /// </summary>
    static DataConverter.dcPolyCurvePoint2D[] ToDC(this Math.Geometry2D.PolyCurvePoint2D[] source)
    {
        var R_point = new List<DataConverter.dcPolyCurvePoint2D>();
        foreach (var pt in source)    R_point.Add(new dcPolyCurvePoint2D() { Type = (DataConverter.dcPolyCurvePointType2D)pt.Type,
                                                                             Position = pt.Position.ToDC() });

        return R_point.ToArray();
    }

    /// <summary>
    /// An open poly-curve exports only its typed point array, through the overload above.
    /// </summary>
    static DataConverter.dcPolyCurve2D ToDC(this Math.Geometry2D.PolyCurve2D source)
    {
        return    new DataConverter.dcPolyCurve2D() { Points = source.Points.ToDC() };
    }

    /// <summary>
    /// The closed-area version exports the same typed point array as the open poly-curve.
    /// </summary>
    static DataConverter.dcPolyCurveArea2D ToDC(this Math.Geometry2D.PolyCurveArea2D source)
    {
        return    new DataConverter.dcPolyCurveArea2D() { Points = source.Points.ToDC() };
    }

    /// <summary>
    /// The Frame is always converted. A null Holes collection stays null rather than becoming an
    /// empty array, and an empty collection becomes an empty array. Each hole is converted with the
    /// PolyCurveArea overload in its original order.
    /// </summary>
    static DataConverter.dcHoledPolyCurveArea2D ToDC(this Math.Geometry2D.HoledPolyCurveArea2D source)
    {
        List<DataConverter.dcPolyCurveArea2D> holes = null;
        if (source.Holes != null)
        {
            holes = new List<DataConverter.dcPolyCurveArea2D>();
            foreach (var hole in source.Holes)    holes.Add(hole.ToDC());

        }

        // The ternary keeps the null-versus-empty distinction from the source, so a receiver can
        // tell "no holes list" apart from "zero holes".
        return    new DataConverter.dcHoledPolyCurveArea2D() { Frame = source.Frame.ToDC(),
                                                               Holes = (holes != null) ? holes.ToArray() : null };
    }

    /// <summary>
    /// All six clothoid fields are copied directly. Only Origin needs a type conversion, and Angle,
    /// the two lengths, Parameter and IsPositive keep their values.
    /// </summary>
    static DataConverter.dcClothoid2D ToDC(this Math.Geometry2D.Clothoid2D source)
    {
        return    new DataConverter.dcClothoid2D() { Origin = source.Origin.ToDC(),
                                                     Angle = source.Angle,
                                                     StartLength = source.StartLength,
                                                     EndLength = source.EndLength,
                                                     Parameter = source.Parameter,
                                                     IsPositive = source.IsPositive };
    }

    /// <summary>
    /// Exports exactly three header fields: Layer, UserLayer0 and UserLayer1. Any other header
    /// data, such as the Tag that the import side sets, does not reach the dc header.
    /// </summary>
    static DataConverter.dcElementHeader ToDC(this VisualModel.ElementHeader source)
    {
        return    new DataConverter.dcElementHeader() { Layer = source.Layer,
                                                        UserLayer0 = source.UserLayer0,
                                                        UserLayer1 = source.UserLayer1 };
    }

    /// <summary>
    /// Chooses the dc material by runtime type, handling solid, line-hatch and gradient materials.
    /// Any other material type returns null, and so does a null material, because "is" is false for
    /// null. The element is then exported with a null Material.
    /// </summary>
    static DataConverter.dcMaterial ToDC(this VisualModel.Material source)
    {
        if (source is VisualModel.Elements.Materials.SolidMaterial)
        {
            var solid = (VisualModel.Elements.Materials.SolidMaterial)source;
            // The solid material keeps FrameIsVisible and Color. Color is assigned after the
            // initializer, which has the same effect as setting it inside the initializer.
            var dcsld = new DataConverter.dcSolidMaterial() { FrameIsVisible = solid.FrameIsVisible };
            dcsld.Color = solid.Color;
            return dcsld;
        }
        else
        if (source is VisualModel.Elements.Materials.Lines2DMaterial)
        {
            var lines = (VisualModel.Elements.Materials.Lines2DMaterial)source;

            // Each hatch line is rebuilt as a dc line. Its Origin goes through the vector helper,
            // and direction, pen colour, dash style, thickness and pitch are copied as they are.
            // lines.Lines must not be null for the foreach to run.
            var LL = new List<DataConverter.dcLines2DMaterial.Line>();
            foreach (var line in lines.Lines)
                 LL.Add(new DataConverter.dcLines2DMaterial.Line() { Direction = line.Direction,
                                                                     Origin = line.Origin.ToDC(),
                                                                     PenColor = line.PenColor,
                                                                     PenDashStyle = line.PenDashStyle,
                                                                     PenThickness = line.PenThickness,
                                                                     Pitch = line.Pitch });

            // OriginUnits is cast numerically to dcMaterialUnits, so the two unit enums must agree
            // on their underlying values. The material's own Origin is exported separately from
            // each line's Origin.
            return new DataConverter.dcLines2DMaterial() { FrameIsVisible = lines.FrameIsVisible,
                                                           IsWorldScale = lines.IsWorldScale,
                                                           Lines = LL.ToArray(),
                                                           Direction = lines.Direction,
                                                           OriginUnits = (DataConverter.dcMaterialUnits)lines.OriginUnits,
                                                           Origin = lines.Origin.ToDC() };
        }
        else
        if (source is VisualModel.Elements.Materials.Gradient2DMaterial)
        {
            // GradientType is cast numerically to dcGradient2DMaterialType. The colours, the
            // direction and the peak position are copied unchanged.
            var grad = (VisualModel.Elements.Materials.Gradient2DMaterial)source;
            return new DataConverter.dcGradient2DMaterial() { FrameIsVisible = grad.FrameIsVisible,
                                                              BaseColor = grad.BaseColor,
                                                              Direction = grad.Direction,
                                                              GradientType = (DataConverter.dcGradient2DMaterialType)grad.GradientType,
                                                              PeakColor = grad.PeakColor,
                                                              PeakPosition = grad.PeakPosition };
        }

        // Reached for any material that is not solid, line-hatch or gradient, and for a null
        // source.
        return null;
    }

    /// <summary>
    /// Copies every font field one to one. Only Style needs a numeric enum cast to dcFontStyle.
    /// </summary>
    static DataConverter.dcFont ToDC(this VisualModel.Base2D.Font source)
    {
        return    new DataConverter.dcFont() { FamilyName = source.FamilyName,
                                               LineSpacing = source.LineSpacing,
                                               Orientation = source.Orientation,
                                               PenColor = source.PenColor,
                                               Size = source.Size,
                                               Spacing = source.Spacing,
                                               Stretch = source.Stretch,
                                               Style = (DataConverter.dcFontStyle)source.Style };
    }
    
    /// <summary>
    /// The terminal Type is cast by number on export, whereas the import side maps it case by case
    /// by name in ToW(dcTerminalType). A change to either terminal enum must keep the numbers lined
    /// up for export, as well as the name pairs for import.
    /// </summary>
    static DataConverter.dcDimensionTerminal2DElementComponent ToDC(this VisualModel.Elements.Standard2D.DimensionTerminal2DElementComponent source)
    {
        return    new DataConverter.dcDimensionTerminal2DElementComponent() { Position = source.Position,
                                                                              Size = source.Size,
                                                                              Type = (DataConverter.dcTerminalType)source.Type };
    }

    /// <summary>
    /// A reference component carries a Line and a Point, both converted through the geometry
    /// helpers, plus a pen dash style and thickness copied unchanged.
    /// </summary>
    static DataConverter.dcDimensionReference2DElementComponent ToDC(this VisualModel.Elements.Standard2D.DimensionReference2DElementComponent source)
    {
        return    new DataConverter.dcDimensionReference2DElementComponent() { Line = source.Line.ToDC(),
                                                                               PenDashStyle = source.PenDashStyle,
                                                                               PenThickness = source.PenThickness,
                                                                               Point = source.Point.ToDC() };
    }
    
    /// <summary>
    /// Exports the text's stored AlignmentRect. The dimension converters below call this and then
    /// overwrite AlignmentRect with a rectangle they compute, so this stored value only survives
    /// where no caller overwrites it.
    /// </summary>
    static DataConverter.dcText2DElementComponent ToDC(this VisualModel.Elements.Standard2D.Text2DElementComponent source)
    {
        return    new DataConverter.dcText2DElementComponent() { Alignment = (DataConverter.dcTextAlignment)source.Alignment,
                                                                AlignmentRect = source.AlignmentRect.ToDC(),
                                                                Font = source.Font.ToDC(),
                                                                Text = source.Text };
    }

    /// <summary>
    /// The text frame is an ellipse with pen settings, and the ellipse is converted through the
    /// Ellipse2D overload.
    /// </summary>
    static DataConverter.dcDimensionTextFrame2DElementComponent ToDC(this VisualModel.Elements.Standard2D.DimensionTextFrame2DElementComponent source)
    {
        return    new DataConverter.dcDimensionTextFrame2DElementComponent() { Ellipse = source.Ellipse.ToDC(),
                                                                              PenDashStyle = source.PenDashStyle,
                                                                              PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// Element overloads follow one pattern: a header through the header helper, geometry through
    /// its helper, then PenColor, PenDashStyle and PenThickness. The closed shapes also add a
    /// Material. These overloads are not extension methods and are chosen by the static type passed
    /// to them in ToDataElementFlagged.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Line2DElement source)
    {
        return    new DataConverter.dcLine2DElement() { Header = source.Header.ToDC(),
                                                        Line = source.Line.ToDC(),
                                                        PenColor = source.PenColor,
                                                        PenDashStyle = source.PenDashStyle,
                                                        PenThickness = source.PenThickness };
    }

    /// <summary>
    /// A dot has no dash style or thickness, only a point, a colour and a MarkerType cast
    /// numerically to dcMarkerType.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Dot2DElement source)
    {
        return new DataConverter.dcDot2DElement() { Header = source.Header.ToDC(),
                                                    Point = source.Point.ToDC(),
                                                    PenColor = source.PenColor,
                                                    MarkerType = (DataConverter.dcMarkerType)source.MarkerType };
    }
    
    /// <summary>
    /// A marker is a dot with an Angle and a Size added. Its MarkerType uses the same numeric cast
    /// as the dot's.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Marker2DElement source)
    {
        return new DataConverter.dcMarker2DElement() { Header = source.Header.ToDC(),
                                                       Point = source.Point.ToDC(),
                                                       PenColor = source.PenColor,
                                                       Angle = source.Angle,
                                                       Size = source.Size,
                                                       MarkerType = (DataConverter.dcMarkerType)source.MarkerType };
    }

    /// <summary>
    /// An arc is open, so it has pen settings but no Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Arc2DElement source)
    {
        return    new DataConverter.dcArc2DElement() { Header = source.Header.ToDC(),
                                                       Arc = source.Arc.ToDC(),
                                                       PenColor = source.PenColor,
                                                       PenDashStyle = source.PenDashStyle,
                                                       PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// A circle is closed, so it also exports Material. A material type that the material overload
    /// does not handle becomes a null dc Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Circle2DElement source)
    {
        return    new DataConverter.dcCircle2DElement() { Header = source.Header.ToDC(),
                                                          Circle = source.Circle.ToDC(),
                                                          PenColor = source.PenColor,
                                                          PenDashStyle = source.PenDashStyle,
                                                          PenThickness = source.PenThickness,
                                                          Material = source.Material.ToDC() };
    }

    /// <summary>
    /// The ellipse element follows the same closed-shape pattern as the circle, with an Ellipse
    /// geometry and a Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Ellipse2DElement source)
    {
        return    new DataConverter.dcEllipse2DElement() { Header = source.Header.ToDC(),
                                                          Ellipse = source.Ellipse.ToDC(),
                                                          PenColor = source.PenColor,
                                                          PenDashStyle = source.PenDashStyle,
                                                          PenThickness = source.PenThickness,
                                                          Material = source.Material.ToDC() };
    }

    /// <summary>
    /// The elliptical arc is open, so it has no Material. Its geometry includes the Trim range.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.EllipticalArc2DElement source)
    {
        return    new DataConverter.dcEllipticalArc2DElement() { Header = source.Header.ToDC(),
                                                               EllipticalArc = source.EllipticalArc.ToDC(),
                                                               PenColor = source.PenColor,
                                                               PenDashStyle = source.PenDashStyle,
                                                               PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// The rectangle element carries a Material like the other closed shapes.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Rect2DElement source)
    {
        return    new DataConverter.dcRect2DElement() { Header = source.Header.ToDC(),
                                                       Rect = source.Rect.ToDC(),
                                                       PenColor = source.PenColor,
                                                       PenDashStyle = source.PenDashStyle,
                                                       PenThickness = source.PenThickness,
                                                       Material = source.Material.ToDC() };
    }

    /// <summary>
    /// The rotated rectangle is exported with its Angle inside the geometry and with a Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.RotatedRect2DElement source)
    {
        return    new DataConverter.dcRotatedRect2DElement() { Header = source.Header.ToDC(),
                                                              RotatedRect = source.RotatedRect.ToDC(),
                                                              PenColor = source.PenColor,
                                                              PenDashStyle = source.PenDashStyle,
                                                              PenThickness = source.PenThickness,
                                                              Material = source.Material.ToDC() };
    }
    
    /// <summary>
    /// The Bezier element is open, so only pen settings accompany the curve.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Bezier2DElement source)
    {
        return    new DataConverter.dcBezier2DElement() { Header = source.Header.ToDC(),
                                                          Bezier = source.Bezier.ToDC(),
                                                          PenColor = source.PenColor,
                                                          PenDashStyle = source.PenDashStyle,
                                                          PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// The exported AlignmentRect is not the stored rectangle. It is a rotated rectangle that
    /// TextUtility computes from the stored rect, the measured size of Text in Font, and the
    /// alignment. The import side stores whatever rectangle arrives as AlignmentRect, so a round
    /// trip replaces the original rect with this computed one.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Text2DElement source)
    {
        // The size is measured first, from the font and the text string, and then placed inside
        // the alignment rectangle according to the alignment. The text rectangle therefore depends
        // on both the font and the exact text.
        Math.Geometry2D.RotatedRect2D textrect = VisualModel.Base2D.TextUtility.GetTextRect(source.AlignmentRect, VisualModel.Base2D.TextUtility.GetTextSize(source.Font, source.Text), source.Alignment);
        // Alignment is cast numerically to dcTextAlignment. FitsAlignmentRect and Text are copied,
        // and the font is converted through the Font overload.
        return    new DataConverter.dcText2DElement() { Header = source.Header.ToDC(),
                                                        Text = source.Text,
                                                        Alignment = (DataConverter.dcTextAlignment)source.Alignment,
                                                        AlignmentRect = textrect.ToDC(),
                                                        FitsAlignmentRect = source.FitsAlignmentRect,
                                                        Font = source.Font.ToDC() };
    }
    
    /// <summary>
    /// The polyline element is open and has no Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Polyline2DElement source)
    {
        return    new DataConverter.dcPolyline2DElement() { Header = source.Header.ToDC(),
                                                           Polyline = source.Polyline.ToDC(),
                                                           PenColor = source.PenColor,
                                                           PenDashStyle = source.PenDashStyle,
                                                           PenThickness = source.PenThickness };

    }
    
    /// <summary>
    /// The polygon element is closed and exports a Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Polygon2DElement source)
    {
        return    new DataConverter.dcPolygon2DElement() { Header = source.Header.ToDC(),
                                                         Polygon = source.Polygon.ToDC(),
                                                         PenColor = source.PenColor,
                                                         PenDashStyle = source.PenDashStyle,
                                                         PenThickness = source.PenThickness,
                                                         Material = source.Material.ToDC() };
    }
    
    /// <summary>
    /// The poly-Bezier element is open and has no Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.PolyBezier2DElement source)
    {
        return new DataConverter.dcPolyBezier2DElement() { Header = source.Header.ToDC(),
                                                           PolyBezier = source.PolyBezier.ToDC(),
                                                           PenColor = source.PenColor,
                                                           PenDashStyle = source.PenDashStyle,
                                                           PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// The area variant of the poly-Bezier carries a Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.PolyBezierArea2DElement source)
    {
        return    new DataConverter.dcPolyBezierArea2DElement() { Header = source.Header.ToDC(),
                                                               PolyBezierArea = source.PolyBezierArea.ToDC(),
                                                               PenColor = source.PenColor,
                                                               PenDashStyle = source.PenDashStyle,
                                                               PenThickness = source.PenThickness,
                                                               Material = source.Material.ToDC() };
    }
    
    /// <summary>
    /// The poly-curve element is open and has no Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.PolyCurve2DElement source)
    {
        return    new DataConverter.dcPolyCurve2DElement() { Header = source.Header.ToDC(),
                                                         PolyCurve = source.PolyCurve.ToDC(),
                                                         PenColor = source.PenColor,
                                                         PenDashStyle = source.PenDashStyle,
                                                         PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// The poly-curve area element carries a Material.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.PolyCurveArea2DElement source)
    {
        return    new DataConverter.dcPolyCurveArea2DElement() { Header = source.Header.ToDC(),
                                                               PolyCurveArea = source.PolyCurveArea.ToDC(),
                                                               PenColor = source.PenColor,
                                                               PenDashStyle = source.PenDashStyle,
                                                               PenThickness = source.PenThickness,
                                                               Material = source.Material.ToDC() };
    }

    /// <summary>
    /// The text component is converted first, and then its AlignmentRect is replaced by the result
    /// of source.Text.GetTextRect(). The replacement must come after the ToDC call, because ToDC
    /// writes the stored rectangle into the same property.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.LineDimension2DElement source)
    {
        var text = source.Text.ToDC();
        text.AlignmentRect = (source.Text.GetTextRect()).ToDC();
        // Component and Purpose are cast numerically to their dc enums. Both references and both
        // terminals are converted separately, and the terminal types use numeric casts.
        return new DataConverter.dcLineDimension2DElement() { Header = source.Header.ToDC(),
                                                              Line = source.Line.ToDC(),
                                                              PenColor = source.PenColor,
                                                              PenDashStyle = source.PenDashStyle,
                                                              PenThickness = source.PenThickness,
                                                              Component = (DataConverter.dcDimensionComponents2D)source.Component,
                                                              Purpose = (DataConverter.dcDimensionPurpose)source.Purpose,
                                                              Reference0 = source.Reference0.ToDC(),
                                                              Reference1 = source.Reference1.ToDC(),
                                                              Terminal0 = source.Terminal0.ToDC(),
                                                              Terminal1 = source.Terminal1.ToDC(),
                                                              Text = text };
    }

    /// <summary>
    /// Handles text the same way as the line dimension. The difference is the longer GetTextRect
    /// overload, which receives null, the font size returned by GetActualFontSize(null), and the
    /// stored alignment rect and alignment.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.ArcDimension2DElement source)
    {
        var text = source.Text.ToDC();
        // The computed rectangle overwrites the one that the text component overload just set.
        text.AlignmentRect = (source.Text.GetTextRect(null, source.Text.GetActualFontSize(null), source.Text.AlignmentRect, source.Text.Alignment)).ToDC();
        return new DataConverter.dcArcDimension2DElement() { Header = source.Header.ToDC(),
                                                             EllipticalArc = source.EllipticalArc.ToDC(),
                                                             PenColor = source.PenColor,
                                                             PenDashStyle = source.PenDashStyle,
                                                             PenThickness = source.PenThickness,
                                                             Component = (DataConverter.dcDimensionComponents2D)source.Component,
                                                             Purpose = (DataConverter.dcDimensionPurpose)source.Purpose,
                                                             Reference0 = source.Reference0.ToDC(),
                                                             Reference1 = source.Reference1.ToDC(),
                                                             Terminal0 = source.Terminal0.ToDC(),
                                                             Terminal1 = source.Terminal1.ToDC(),
                                                             Text = text };
    }

    /// <summary>
    /// A leader dimension follows a polyline and has a single Terminal and a TextFrame ellipse,
    /// with no reference components. Its text rectangle is computed exactly as for the arc
    /// dimension.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.LeaderDimension2DElement source)
    {
        var text = source.Text.ToDC();
        text.AlignmentRect = (source.Text.GetTextRect(null, source.Text.GetActualFontSize(null), source.Text.AlignmentRect, source.Text.Alignment)).ToDC();
        return new DataConverter.dcLeaderDimension2DElement() { Header = source.Header.ToDC(),
                                                                Polyline = source.Polyline.ToDC(),
                                                                PenColor = source.PenColor,
                                                                PenDashStyle = source.PenDashStyle,
                                                                PenThickness = source.PenThickness,
                                                                Component = (DataConverter.dcDimensionComponents2D)source.Component,
                                                                Purpose = (DataConverter.dcDimensionPurpose)source.Purpose,
                                                                Terminal = source.Terminal.ToDC(),
                                                                Text = text,
                                                                TextFrame = source.TextFrame.ToDC() };
    }

    /// <summary>
    /// Hole pens are copied one per entry with Color, DashStyle, Thickness and IsVisible. A null
    /// HolePens collection stays null, and the holed area geometry is converted by its own
    /// overload.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.HoledPolyCurveArea2DElement source)
    {
        List<DataConverter.dcHoledPolyCurveArea2DElement.HolePen> holepen = null;
        if (source.HolePens != null)
        {
            holepen = new List<DataConverter.dcHoledPolyCurveArea2DElement.HolePen>();
            foreach (var pen in source.HolePens)
                 holepen.Add(new DataConverter.dcHoledPolyCurveArea2DElement.HolePen() { Color = pen.Color,
                                                                                         DashStyle = pen.DashStyle,
                                                                                         Thickness = pen.Thickness,
                                                                                         IsVisible = pen.IsVisible });
        }

        // The null-preserving ternary mirrors the one used for Holes in the geometry conversion.
        return    new DataConverter.dcHoledPolyCurveArea2DElement() { Header = source.Header.ToDC(),
                                                                     HoledPolyCurveArea = source.HoledPolyCurveArea.ToDC(),
                                                                     HolePens = (holepen != null) ? holepen.ToArray() : null,
                                                                     PenColor = source.PenColor,
                                                                     PenDashStyle = source.PenDashStyle,
                                                                     PenThickness = source.PenThickness,
                                                                     Material = source.Material.ToDC() };
    }

    /// <summary>
    /// The clothoid element is open and carries only pen settings besides its geometry.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Clothoid2DElement source)
    {
        return    new DataConverter.dcClothoid2DElement() { Header = source.Header.ToDC(),
                                                              Clothoid = source.Clothoid.ToDC(),
                                                              PenColor = source.PenColor,
                                                              PenDashStyle = source.PenDashStyle,
                                                              PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// Tests the source against each model element type in this fixed order and calls the first
    /// match. Because "is" also matches subclasses, a type that derives from an earlier one would
    /// be taken by the earlier branch. A null source or an unlisted type returns null. Figures are
    /// converted only when includeFigures is true, and otherwise a Figure2DElement also returns
    /// null.
    /// </summary>
    public static DataConverter.dcElement ToDataElementFlagged(VisualModel.Element source, bool includeFigures)
    {
        // Line 
        if (source is VisualModel.Elements.Standard2D.Line2DElement)           return ToDC(source as VisualModel.Elements.Standard2D.Line2DElement);

        // Dot 
        if (source is VisualModel.Elements.Standard2D.Dot2DElement)            return ToDC(source as VisualModel.Elements.Standard2D.Dot2DElement);

        // Marker
        if (source is VisualModel.Elements.Standard2D.Marker2DElement)         return ToDC(source as VisualModel.Elements.Standard2D.Marker2DElement);

        // Arc 
        if (source is VisualModel.Elements.Standard2D.Arc2DElement)            return ToDC(source as VisualModel.Elements.Standard2D.Arc2DElement);

        // Circle 
        if (source is VisualModel.Elements.Standard2D.Circle2DElement)         return ToDC(source as VisualModel.Elements.Standard2D.Circle2DElement);

        // Ellipse 
        if (source is VisualModel.Elements.Standard2D.Ellipse2DElement)        return ToDC(source as VisualModel.Elements.Standard2D.Ellipse2DElement);

        // EllipticalArc 
        if (source is VisualModel.Elements.Standard2D.EllipticalArc2DElement)  return ToDC(source as VisualModel.Elements.Standard2D.EllipticalArc2DElement);

        // Rect 
        if (source is VisualModel.Elements.Standard2D.Rect2DElement)           return ToDC(source as VisualModel.Elements.Standard2D.Rect2DElement);

        // RotatedRect 
        if (source is VisualModel.Elements.Standard2D.RotatedRect2DElement)    return ToDC(source as VisualModel.Elements.Standard2D.RotatedRect2DElement);

        // Bezier 
        if (source is VisualModel.Elements.Standard2D.Bezier2DElement)         return ToDC(source as VisualModel.Elements.Standard2D.Bezier2DElement);

        // Text 
        if (source is VisualModel.Elements.Standard2D.Text2DElement)           return ToDC(source as VisualModel.Elements.Standard2D.Text2DElement);

        // Polyline 
        if (source is VisualModel.Elements.Standard2D.Polyline2DElement)       return ToDC(source as VisualModel.Elements.Standard2D.Polyline2DElement);

        // Polygon 
        if (source is VisualModel.Elements.Standard2D.Polygon2DElement)        return ToDC(source as VisualModel.Elements.Standard2D.Polygon2DElement);

        // PolyBezier 
        if (source is VisualModel.Elements.Standard2D.PolyBezier2DElement)     return ToDC(source as VisualModel.Elements.Standard2D.PolyBezier2DElement);
        
        // PolyBezierArea 
        if (source is VisualModel.Elements.Standard2D.PolyBezierArea2DElement) return ToDC(source as VisualModel.Elements.Standard2D.PolyBezierArea2DElement);
        
        // PolyCurve 
        if (source is VisualModel.Elements.Standard2D.PolyCurve2DElement)      return ToDC(source as VisualModel.Elements.Standard2D.PolyCurve2DElement);

        // PolyCurveArea 
        if (source is VisualModel.Elements.Standard2D.PolyCurveArea2DElement)  return ToDC(source as VisualModel.Elements.Standard2D.PolyCurveArea2DElement);

        // LineDimension 
        if (source is VisualModel.Elements.Standard2D.LineDimension2DElement)  return ToDC(source as VisualModel.Elements.Standard2D.LineDimension2DElement);

        // ArcDimension 
        if (source is VisualModel.Elements.Standard2D.ArcDimension2DElement)   return ToDC(source as VisualModel.Elements.Standard2D.ArcDimension2DElement);

        // LeaderDimension 
        if (source is VisualModel.Elements.Standard2D.LeaderDimension2DElement)return ToDC(source as VisualModel.Elements.Standard2D.LeaderDimension2DElement);

        // HoledPolyCurveArea 
        if (source is VisualModel.Elements.Standard2D.HoledPolyCurveArea2DElement) return ToDC(source as VisualModel.Elements.Standard2D.HoledPolyCurveArea2DElement);
          
        // Clothoid 
        if (source is VisualModel.Elements.Standard2D.Clothoid2DElement)       return ToDC(source as VisualModel.Elements.Standard2D.Clothoid2DElement);

        // Figure 
        if (includeFigures && source is VisualModel.Elements.Standard2D.Figure2DElement) return ToDC(source as VisualModel.Elements.Standard2D.Figure2DElement);
                    
        // Callers get null both for unknown element types and for figures skipped by the flag.
        return null;
    }

    /// <summary>
    /// The angle passes through ToW(double), which returns its argument, so it is exported
    /// unchanged. Origin and Scaling are both vectors.
    /// </summary>
    static DataConverter.dcCoordinateSystem2D ToDC(Math.Geometry2D.CoordinateSystem2D source)
    {
        return    new DataConverter.dcCoordinateSystem2D() { Origin = source.Origin.ToDC(),
                                                             Angle = ToW(source.Angle),
                                                             Scaling = source.Scaling.ToDC() };
    }

    /// <summary>
    /// Only the header, the coordinate system and a Name are exported, and Name is Key.ToString().
    /// The import overload for dcFigure2DElement does not read Name back.
    /// </summary>
    static DataConverter.dcElement ToDC(VisualModel.Elements.Standard2D.Figure2DElement source)
    {
        return    new DataConverter.dcFigure2DElement() { Header = source.Header.ToDC(),
                                                          CoordinateSystem = ToDC(source.CoordinateSystem),
                                                          Name = source.Key.ToString() };
    }

    /// <summary>
    /// Reverse direction begins here. The ToW overloads build the model types mostly through
    /// constructors, mirroring the ToDC helpers field for field.
    /// </summary>
    static Math.Geometry.Vector2 ToW(this DataConverter.dcVector2 source)
    {
        return new Math.Geometry.Vector2(source.X, source.Y);
    }

    /// <summary>
    /// Rebuilds the angle range from Origin and Size unchanged.
    /// </summary>
    static Math.Geometry.AngleRange ToW(this DataConverter.dcAngleRange source)
    {
        return new Math.Geometry.AngleRange(source.Origin, source.Size);
    }

    /// <summary>
    /// Restores a line from its two exported vectors.
    /// </summary>
    static Math.Geometry2D.Line2D ToW(this DataConverter.dcLine2D source)
    {
        return new Math.Geometry2D.Line2D(source.Origin.ToW(), source.Vector.ToW());
    }

    /// <summary>
    /// Rebuilds the arc from its center, scalar radius and trim.
    /// </summary>
    static Math.Geometry2D.Arc2D ToW(this DataConverter.dcArc2D source)
    {
        return new Math.Geometry2D.Arc2D(source.Center.ToW(), source.Radius, source.Trim.ToW());
    }

    static Math.Geometry2D.Circle2D ToW(this DataConverter.dcCircle2D source)
    {
        return new Math.Geometry2D.Circle2D(source.Center.ToW(), source.Radius);
    }

    /// <summary>
    /// The radius vector and the angle are restored in the same order in which they were exported.
    /// </summary>
    static Math.Geometry2D.Ellipse2D ToW(this DataConverter.dcEllipse2D source)
    {
        return new Math.Geometry2D.Ellipse2D(source.Center.ToW(), source.Radius.ToW(), source.Angle);
    }

    /// <summary>
    /// Rebuilds the elliptical arc from its center, radius vector, angle and trim.
    /// </summary>
    static Math.Geometry2D.EllipticalArc2D ToW(this DataConverter.dcEllipticalArc2D source)
    {
        return new Math.Geometry2D.EllipticalArc2D(source.Center.ToW(), source.Radius.ToW(), source.Angle, source.Trim.ToW());
    }

    static Math.Geometry2D.Rect2D ToW(this DataConverter.dcRect2D source)
    {
        return new Math.Geometry2D.Rect2D(source.Origin.ToW(), source.Size.ToW());
    }

    /// <summary>
    /// Restores the rotated rectangle from its origin, size and angle.
    /// </summary>
    static Math.Geometry2D.RotatedRect2D ToW(this DataConverter.dcRotatedRect2D source)
    {
        return new Math.Geometry2D.RotatedRect2D(source.Origin.ToW(), source.Size.ToW(), source.Angle);
    }

    /// <summary>
    /// The four Bezier vectors go back into the constructor in export order.
    /// </summary>
    static Math.Geometry2D.Bezier2D ToW(this DataConverter.dcBezier2D source)
    {
        return new Math.Geometry2D.Bezier2D(source.Origin.ToW(), source.Vector.ToW(), source.ControlVector0.ToW(), source.ControlVector1.ToW());
    }

    /// <summary>
    /// The reverse of the array export, with the same rules: order and length are kept, an empty
    /// array gives an empty array, and a null array throws.
    /// </summary>
    static Math.Geometry.Vector2[] ToW(this DataConverter.dcVector2[] source)
    {
        var R_point = new List<Math.Geometry.Vector2>();
        foreach (var pt in source)    R_point.Add(pt.ToW());
        return R_point.ToArray();
    }

    static Math.Geometry2D.Polyline2D ToW(this DataConverter.dcPolyline2D source)
    {
        return new Math.Geometry2D.Polyline2D(source.Points.ToW());
    }

    static Math.Geometry2D.Polygon2D ToW(this DataConverter.dcPolygon2D source)
    {
        return new Math.Geometry2D.Polygon2D(source.Points.ToW());
    }

    static Math.Geometry2D.PolyBezier2D ToW(this DataConverter.dcPolyBezier2D source)
    {
        return new Math.Geometry2D.PolyBezier2D(source.Points.ToW());
    }

    static Math.Geometry2D.PolyBezierArea2D ToW(this DataConverter.dcPolyBezierArea2D source)
    {
        return new Math.Geometry2D.PolyBezierArea2D(source.Points.ToW());
    }

    /// <summary>
    /// Casts each point Type back numerically, so the same-number requirement applies in this
    /// direction as well.
    /// </summary>
    static Math.Geometry2D.PolyCurvePoint2D[] ToW(this DataConverter.dcPolyCurvePoint2D[] source)
    {
        var R_point = new List<Math.Geometry2D.PolyCurvePoint2D>();
        foreach (var pt in source)    R_point.Add(new Math.Geometry2D.PolyCurvePoint2D() { Type = (Math.Geometry2D.PolyCurvePointType2D)pt.Type,
                                                                                           Position = pt.Position.ToW() });

        return R_point.ToArray();
    }

    static Math.Geometry2D.PolyCurve2D ToW(this DataConverter.dcPolyCurve2D source)
    {
        return new Math.Geometry2D.PolyCurve2D(source.Points.ToW());
    }

    static Math.Geometry2D.PolyCurveArea2D ToW(this DataConverter.dcPolyCurveArea2D source)
    {
        return new Math.Geometry2D.PolyCurveArea2D(source.Points.ToW());
    }

    /// <summary>
    /// A null Holes value stays null and each hole keeps its position, so hole i after import is
    /// hole i before export.
    /// </summary>
    static Math.Geometry2D.HoledPolyCurveArea2D ToW(this DataConverter.dcHoledPolyCurveArea2D source)
    {
        List<Math.Geometry2D.PolyCurveArea2D> holes = null;
        if (source.Holes != null)
        {
            holes = new List<Math.Geometry2D.PolyCurveArea2D>();
            foreach (var hole in source.Holes)    holes.Add(hole.ToW());

        }
        return new Math.Geometry2D.HoledPolyCurveArea2D(source.Frame.ToW(), holes != null ? holes.ToArray() : null);
    }

    /// <summary>
    /// Unlike the other geometry, the clothoid is rebuilt with an object initializer instead of a
    /// constructor.
    /// </summary>
    static Math.Geometry2D.Clothoid2D ToW(this DataConverter.dcClothoid2D source)
    {
        return new Math.Geometry2D.Clothoid2D() { Origin = source.Origin.ToW(),
                                                  Angle = source.Angle,
                                                  StartLength = source.StartLength,
                                                  EndLength = source.EndLength,
                                                  Parameter = source.Parameter,
                                                  IsPositive = source.IsPositive };
    }
    
    /// <summary>
    /// Tag is explicitly set to null, so a model header that goes through export and import always
    /// comes back with no Tag.
    /// </summary>
    static VisualModel.ElementHeader ToW(this DataConverter.dcElementHeader source)
    {
        return new VisualModel.ElementHeader() { Layer = source.Layer,
                                                 UserLayer0 = source.UserLayer0,
                                                 UserLayer1 = source.UserLayer1,
                                                 Tag = null };
    }
    
    /// <summary>
    /// Handles one more material than export does, dcPattern2DMaterial. Materials that are set here
    /// get Feel set to null. An unrecognized or null material returns null.
    /// </summary>
    static VisualModel.Material ToW(this DataConverter.dcMaterial source)
    {
        if (source is DataConverter.dcSolidMaterial)
        {
            var solid = (DataConverter.dcSolidMaterial)source;
            // The solid material is rebuilt with Feel cleared, and Color is assigned after
            // construction.
            var vmsld = new VisualModel.Elements.Materials.SolidMaterial() { Feel = null, FrameIsVisible = solid.FrameIsVisible };
            vmsld.Color = solid.Color;
            return vmsld;
        }
        else
        if (source is DataConverter.dcLines2DMaterial)
        {
            var lines = (DataConverter.dcLines2DMaterial)source;

            var LL = new List<VisualModel.Elements.Materials.Lines2DMaterial.Line>();
            // Each dc hatch line is rebuilt as a model line. lines.Lines must not be null for the
            // foreach to run.
            foreach (var line in lines.Lines)
                 LL.Add(new VisualModel.Elements.Materials.Lines2DMaterial.Line() { Direction = line.Direction,
                                                                               Origin = line.Origin.ToW(),
                                                                               PenColor = line.PenColor,
                                                                               PenDashStyle = line.PenDashStyle,
                                                                               PenThickness = line.PenThickness,
                                                                               Pitch = line.Pitch });

            // OriginUnits is cast back numerically to VisualModel.MaterialUnits, and Feel is
            // cleared.
            return new VisualModel.Elements.Materials.Lines2DMaterial() { Feel = null,
                                                                        FrameIsVisible = lines.FrameIsVisible,
                                                                        IsWorldScale = lines.IsWorldScale,
                                                                        Lines = LL.ToArray(),
                                                                        Direction = lines.Direction,
                                                                        OriginUnits = (VisualModel.MaterialUnits)lines.OriginUnits,
                                                                        Origin = lines.Origin.ToW() };
        }
        else
        if (source is DataConverter.dcPattern2DMaterial)
        {
            // The pattern stays null unless a case builds one, so HOLLOW and any MeshType without
            // a case return null and leave the element with no material.
            VisualModel.Elements.Materials.Pattern2DMaterial pattern = null;

            var ptn = (DataConverter.dcPattern2DMaterial)source;
            // Maps each dc mesh type to a model pattern kind. The three line families replace the
            // source parameters with fixed values, while BRICK and CLOTH copy Parameter0 and
            // Parameter1 from the source.
            switch (ptn.MeshType)
            {
                // Both forward kinds build a Lines pattern in the source's OriginUnits, with
                // Parameter0 5.0 and Parameter1 taken from AngleType.ToRadian(45.0).
                case dcPatternMaterialMeshType.FORWARD_SOLID:
                case dcPatternMaterialMeshType.FORWARD_DASH:
                    pattern = new VisualModel.Elements.Materials.Pattern2DMaterial(ptn.IsWorldScale,
                                                                                   (VisualModel.Elements.Materials.Pattern2DMaterialType)VisualModel.Elements.Materials.Pattern2DMaterialTypes.Lines,
                                                                                   0.0,
                                                                                   (VisualModel.MaterialUnits)ptn.OriginUnits,
                                                                                   ptn.Origin.ToW());
                    pattern.Parameter0 = 5.0;
                    pattern.Parameter1 = Math.Geometry.AngleType.ToRadian(45.0);
                    // FORWARD_DASH gets dash style 1 and FORWARD_SOLID gets 0.
                    pattern.Pen0DashStyle = (ptn.MeshType == dcPatternMaterialMeshType.FORWARD_DASH) ? 1u : 0u;
                    break;

                // The horizontal kinds force World units whatever ptn.OriginUnits holds. They keep
                // Parameter0 at 5.0 and set Parameter1 to 0.0.
                case dcPatternMaterialMeshType.HORIZONTAL_SOLID:
                case dcPatternMaterialMeshType.HORIZONTAL_DASH:
                    pattern = new VisualModel.Elements.Materials.Pattern2DMaterial(ptn.IsWorldScale,
                                                                                    (VisualModel.Elements.Materials.Pattern2DMaterialType)VisualModel.Elements.Materials.Pattern2DMaterialTypes.Lines,
                                                                                    0.0,
                                                                                    VisualModel.MaterialUnits.World,
                                                                                    ptn.Origin.ToW());
                    pattern.Parameter0 = 5.0;
                    pattern.Parameter1 = 0.0;
                    break;

                // The diagonal kinds become ObliqueCross patterns in World units, with Parameter1
                // taken from AngleType.ToRadian(90.0).
                case dcPatternMaterialMeshType.DIAGONAL_SOLID:
                case dcPatternMaterialMeshType.DIAGONAL_DASH:
                    pattern = new VisualModel.Elements.Materials.Pattern2DMaterial(ptn.IsWorldScale,
                                                                                    (VisualModel.Elements.Materials.Pattern2DMaterialType)VisualModel.Elements.Materials.Pattern2DMaterialTypes.ObliqueCross,
                                                                                    0.0,
                                                                                    VisualModel.MaterialUnits.World,
                                                                                    ptn.Origin.ToW());
                    pattern.Parameter0 = 5.0;
                    pattern.Parameter1 = Math.Geometry.AngleType.ToRadian(90.0);
                    break;

                // BRICK becomes a Bricks pattern that keeps the source units and both parameters.
                case dcPatternMaterialMeshType.BRICK:
                    pattern = new VisualModel.Elements.Materials.Pattern2DMaterial(ptn.IsWorldScale,
                                                                                    (VisualModel.Elements.Materials.Pattern2DMaterialType)VisualModel.Elements.Materials.Pattern2DMaterialTypes.Bricks,
                                                                                    0.0,
                                                                                    (VisualModel.MaterialUnits)ptn.OriginUnits,
                                                                                    ptn.Origin.ToW());
                    pattern.Parameter0 = ptn.Parameter0;
                    pattern.Parameter1 = ptn.Parameter1;
                    break;

                // CLOTH becomes a Wicker pattern, again keeping the source units and parameters.
                case dcPatternMaterialMeshType.CLOTH:
                    pattern = new VisualModel.Elements.Materials.Pattern2DMaterial(ptn.IsWorldScale,
                                                                                   (VisualModel.Elements.Materials.Pattern2DMaterialType)VisualModel.Elements.Materials.Pattern2DMaterialTypes.Wicker,
                                                                                   0.0,
                                                                                   (VisualModel.MaterialUnits)ptn.OriginUnits,
                                                                                   ptn.Origin.ToW());
                    pattern.Parameter0 = ptn.Parameter0;
                    pattern.Parameter1 = ptn.Parameter1;
                    break;

                // HOLLOW yields no pattern at all, so the element imports with a null material.
                case dcPatternMaterialMeshType.HOLLOW:
                    pattern = null;
                    break;
            }

            // Pen and frame settings are applied only to a pattern that was built.
            if (pattern != null)
            {
                // All three DASH kinds get Pen0DashStyle 1, which for FORWARD_DASH repeats the
                // earlier value. HORIZONTAL_SOLID, DIAGONAL_SOLID, BRICK and CLOTH keep
                // Pen0DashStyle as the constructor left it.
                switch (ptn.MeshType)
                {
                    case dcPatternMaterialMeshType.FORWARD_DASH:
                    case dcPatternMaterialMeshType.HORIZONTAL_DASH:
                    case dcPatternMaterialMeshType.DIAGONAL_DASH:
                        pattern.Pen0DashStyle = 1;
                        break;
                }

                // The "as" cast returns the same object as ptn, so both pen colours come from the
                // dc pattern. FrameIsVisible is read through the base dcMaterial.
                pattern.Pen0Color = (source as DataConverter.dcPattern2DMaterial).Pen0Color;
                pattern.Pen1Color = (source as DataConverter.dcPattern2DMaterial).Pen1Color;
                pattern.FrameIsVisible = source.FrameIsVisible;
            }

            return pattern;

        }
        else
        if (source is DataConverter.dcGradient2DMaterial)
        {
            // GradientType is cast to byte, then to uint, then to the model enum. In the default
            // unchecked context only the low 8 bits of the dc value survive: 3 stays 3, while 258
            // becomes 2.
            var grad = (DataConverter.dcGradient2DMaterial)source;
            return new VisualModel.Elements.Materials.Gradient2DMaterial() { Feel = null,
                                                                           FrameIsVisible = grad.FrameIsVisible,
                                                                           BaseColor = grad.BaseColor,
                                                                           Direction = grad.Direction,
                                                                           GradientType = (VisualModel.Elements.Materials.Gradient2DMaterialType)(uint)(byte)grad.GradientType,
                                                                           PeakColor = grad.PeakColor,
                                                                           PeakPosition = grad.PeakPosition };
        }

        return null;
    }

    /// <summary>
    /// Mirrors the font export field for field. Style is cast back numerically to
    /// VisualModel.Base2D.FontStyle.
    /// </summary>
    static VisualModel.Base2D.Font ToW(this DataConverter.dcFont source)
    {
        return new VisualModel.Base2D.Font() { FamilyName = source.FamilyName,
                                             LineSpacing = source.LineSpacing,
                                             Orientation = source.Orientation,
                                             PenColor = source.PenColor,
                                             Size = source.Size,
                                             Spacing = source.Spacing,
                                             Stretch = source.Stretch,
                                             Style = (VisualModel.Base2D.FontStyle)source.Style };
    }

    /// <summary>
    /// Maps the terminal types one by one by name rather than by casting numbers, so the two enums
    /// may differ in their underlying values. Any value without a case becomes None.
    /// </summary>
    static VisualModel.Base2D.TerminalType ToW(dcTerminalType source)
    {
        switch (source)
        {
            case dcTerminalType.None:                    return VisualModel.Base2D.TerminalType.None;

            // The dc names put Left or Right first (LeftOpenArrow), while the model names put Open
            // or Frame first (OpenLeftArrow). The Filled and remaining kinds share names, so
            // renaming a member in either enum means updating its pair here.
            case dcTerminalType.LeftOpenArrow:           return VisualModel.Base2D.TerminalType.OpenLeftArrow;
            case dcTerminalType.RightOpenArrow:          return VisualModel.Base2D.TerminalType.OpenRightArrow;
            case dcTerminalType.OpenArrow:               return VisualModel.Base2D.TerminalType.OpenArrow;
            case dcTerminalType.LeftFrameArrow:          return VisualModel.Base2D.TerminalType.FrameLeftArrow;
            case dcTerminalType.RightFrameArrow:         return VisualModel.Base2D.TerminalType.FrameRightArrow;
            case dcTerminalType.FrameArrow:              return VisualModel.Base2D.TerminalType.FrameArrow;
            case dcTerminalType.FilledLeftArrow:         return VisualModel.Base2D.TerminalType.FilledLeftArrow;
            case dcTerminalType.FilledRightArrow:        return VisualModel.Base2D.TerminalType.FilledRightArrow;

            case dcTerminalType.FrameCircle:             return VisualModel.Base2D.TerminalType.FrameCircle;
            case dcTerminalType.FrameBox:                return VisualModel.Base2D.TerminalType.FrameBox;
            case dcTerminalType.OutlineArrow:            return VisualModel.Base2D.TerminalType.OutlineArrow;
            case dcTerminalType.OutlineCircle:           return VisualModel.Base2D.TerminalType.OutlineCircle;
            case dcTerminalType.OutlineBox:              return VisualModel.Base2D.TerminalType.OutlineBox;

            case dcTerminalType.FilledArrow:             return VisualModel.Base2D.TerminalType.FilledArrow;
            case dcTerminalType.FilledCircle:            return VisualModel.Base2D.TerminalType.FilledCircle;

            case dcTerminalType.FilledBox:               return VisualModel.Base2D.TerminalType.FilledBox;
            case dcTerminalType.LeftParallel:            return VisualModel.Base2D.TerminalType.LeftParallel;
            case dcTerminalType.RightParallel:           return VisualModel.Base2D.TerminalType.RightParallel;
            case dcTerminalType.Slash:                   return VisualModel.Base2D.TerminalType.Slash;

            case dcTerminalType.Integral:                return VisualModel.Base2D.TerminalType.Integral;
        }

        // This fallback also catches values added to dcTerminalType later that have no matching
        // case, so those silently become None.
        return VisualModel.Base2D.TerminalType.None;
    }
    
    /// <summary>
    /// The terminal Type goes through the name-based mapper, whereas export casts it by number.
    /// </summary>
    static VisualModel.Elements.Standard2D.DimensionTerminal2DElementComponent ToW(this DataConverter.dcDimensionTerminal2DElementComponent source)
    {
        return new VisualModel.Elements.Standard2D.DimensionTerminal2DElementComponent() { Position = source.Position,
                                                                                         Size = source.Size,
                                                                                         Type = ToW(source.Type) };
    }

    /// <summary>
    /// Restores the reference line and point, and copies the pen dash style and thickness.
    /// </summary>
    static VisualModel.Elements.Standard2D.DimensionReference2DElementComponent ToW(this DataConverter.dcDimensionReference2DElementComponent source)
    {
        return new VisualModel.Elements.Standard2D.DimensionReference2DElementComponent() { Line = source.Line.ToW(),
                                                                                          PenDashStyle = source.PenDashStyle,
                                                                                          PenThickness = source.PenThickness,
                                                                                          Point = source.Point.ToW() };
    }
    
    /// <summary>
    /// DrawsForciblyUpward has no dc counterpart in these conversions, so every imported text
    /// component gets false. The AlignmentRect is restored exactly as it arrived, which for
    /// dimensions is the rectangle computed on export.
    /// </summary>
    static VisualModel.Elements.Standard2D.Text2DElementComponent ToW(this DataConverter.dcText2DElementComponent source)
    {
        return new VisualModel.Elements.Standard2D.Text2DElementComponent() { Alignment = (VisualModel.Base2D.TextAlignment)source.Alignment,
                                                                            AlignmentRect = source.AlignmentRect.ToW(),
                                                                            Font = source.Font.ToW(),
                                                                            Text = source.Text,
                                                                            DrawsForciblyUpward = false };
    }

    /// <summary>
    /// Restores the text frame ellipse and its pen settings.
    /// </summary>
    static VisualModel.Elements.Standard2D.DimensionTextFrame2DElementComponent ToW(this DataConverter.dcDimensionTextFrame2DElementComponent source)
    {
        return new VisualModel.Elements.Standard2D.DimensionTextFrame2DElementComponent() { Ellipse = source.Ellipse.ToW(),
                                                                                          PenDashStyle = source.PenDashStyle,
                                                                                          PenThickness = source.PenThickness };
    }

    /// <summary>
    /// Element imports mirror the exports: a header with Tag cleared, the geometry, then the pen
    /// fields. Closed shapes also get a Material from the material overload, which can be null.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcLine2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Line2DElement() { Header = source.Header.ToW(),
                                                                   Line = source.Line.ToW(),
                                                                   PenColor = source.PenColor,
                                                                   PenDashStyle = source.PenDashStyle,
                                                                   PenThickness = source.PenThickness };
    }

    /// <summary>
    /// The marker type is cast back numerically to VisualModel.Base2D.MarkerType.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcDot2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Dot2DElement() { Header = source.Header.ToW(),
                                                                  Point = source.Point.ToW(),
                                                                  PenColor = source.PenColor,
                                                                  MarkerType = (VisualModel.Base2D.MarkerType)source.MarkerType };
    }

    /// <summary>
    /// The marker keeps its Angle and Size as exported.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcMarker2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Marker2DElement() { Header = source.Header.ToW(),
                                                                     Point = source.Point.ToW(),
                                                                     PenColor = source.PenColor,
                                                                     Angle = source.Angle,
                                                                     Size = source.Size,
                                                                     MarkerType = (VisualModel.Base2D.MarkerType)source.MarkerType };
    }
    
    static VisualModel.Element ToW(DataConverter.dcArc2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Arc2DElement() { Header = source.Header.ToW(),
                                                                 Arc = source.Arc.ToW(),
                                                                 PenColor = source.PenColor,
                                                                 PenDashStyle = source.PenDashStyle,
                                                                 PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// A HOLLOW pattern or an unknown dc material gives the circle a null Material.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcCircle2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Circle2DElement() { Header = source.Header.ToW(),
                                                                   Circle = source.Circle.ToW(),
                                                                   PenColor = source.PenColor,
                                                                   PenDashStyle = source.PenDashStyle,
                                                                   PenThickness = source.PenThickness,
                                                                   Material = source.Material.ToW() };
    }

    static VisualModel.Element ToW(DataConverter.dcEllipse2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Ellipse2DElement() { Header = source.Header.ToW(),
                                                                     Ellipse = source.Ellipse.ToW(),
                                                                     PenColor = source.PenColor,
                                                                     PenDashStyle = source.PenDashStyle,
                                                                     PenThickness = source.PenThickness,
                                                                     Material = source.Material.ToW() };
    }

    static VisualModel.Element ToW(DataConverter.dcEllipticalArc2DElement source)
    {
        return new VisualModel.Elements.Standard2D.EllipticalArc2DElement() { Header = source.Header.ToW(),
                                                                           EllipticalArc = source.EllipticalArc.ToW(),
                                                                           PenColor = source.PenColor,
                                                                           PenDashStyle = source.PenDashStyle,
                                                                           PenThickness = source.PenThickness };
    }
    
    static VisualModel.Element ToW(DataConverter.dcRect2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Rect2DElement() { Header = source.Header.ToW(),
                                                                  Rect = source.Rect.ToW(),
                                                                  PenColor = source.PenColor,
                                                                  PenDashStyle = source.PenDashStyle,
                                                                  PenThickness = source.PenThickness,
                                                                  Material = source.Material.ToW() };
    }

    static VisualModel.Element ToW(DataConverter.dcRotatedRect2DElement source)
    {
        return new VisualModel.Elements.Standard2D.RotatedRect2DElement() { Header = source.Header.ToW(),
                                                                        RotatedRect = source.RotatedRect.ToW(),
                                                                        PenColor = source.PenColor,
                                                                        PenDashStyle = source.PenDashStyle,
                                                                        PenThickness = source.PenThickness,
                                                                        Material = source.Material.ToW() };
    }
    
    static VisualModel.Element ToW(DataConverter.dcBezier2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Bezier2DElement() { Header = source.Header.ToW(),
                                                                      Bezier = source.Bezier.ToW(),
                                                                      PenColor = source.PenColor,
                                                                      PenDashStyle = source.PenDashStyle,
                                                                      PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// The incoming AlignmentRect is stored as the alignment rectangle as it stands. No text
    /// measurement is repeated on import.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcText2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Text2DElement() { Header = source.Header.ToW(),
                                                                   Text = source.Text,
                                                                   Alignment = (VisualModel.Base2D.TextAlignment)source.Alignment,
                                                                   AlignmentRect = source.AlignmentRect.ToW(),
                                                                   FitsAlignmentRect = source.FitsAlignmentRect,
                                                                   Font = source.Font.ToW() };
    }
    
    static VisualModel.Element ToW(DataConverter.dcPolyline2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Polyline2DElement() { Header = source.Header.ToW(),
                                                                      Polyline = source.Polyline.ToW(),
                                                                      PenColor = source.PenColor,
                                                                      PenDashStyle = source.PenDashStyle,
                                                                      PenThickness = source.PenThickness };

    }
    
    static VisualModel.Element ToW(DataConverter.dcPolygon2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Polygon2DElement() { Header = source.Header.ToW(),
                                                                    Polygon = source.Polygon.ToW(),
                                                                    PenColor = source.PenColor,
                                                                    PenDashStyle = source.PenDashStyle,
                                                                    PenThickness = source.PenThickness,
                                                                    Material = source.Material.ToW() };
    }
    
    static VisualModel.Element ToW(DataConverter.dcPolyBezier2DElement source)
    {
        return new VisualModel.Elements.Standard2D.PolyBezier2DElement() { Header = source.Header.ToW(),
                                                                        PolyBezier = source.PolyBezier.ToW(),
                                                                        PenColor = source.PenColor,
                                                                        PenDashStyle = source.PenDashStyle,
                                                                        PenThickness = source.PenThickness };
    }

    static VisualModel.Element ToW(DataConverter.dcPolyBezierArea2DElement source)
    {
        return new VisualModel.Elements.Standard2D.PolyBezierArea2DElement() { Header = source.Header.ToW(),
                                                                          PolyBezierArea = source.PolyBezierArea.ToW(),
                                                                          PenColor = source.PenColor,
                                                                          PenDashStyle = source.PenDashStyle,
                                                                          PenThickness = source.PenThickness,
                                                                          Material = source.Material.ToW() };
    }
    
    static VisualModel.Element ToW(DataConverter.dcPolyCurve2DElement source)
    {
        return new VisualModel.Elements.Standard2D.PolyCurve2DElement() { Header = source.Header.ToW(),
                                                                      PolyCurve = source.PolyCurve.ToW(),
                                                                      PenColor = source.PenColor,
                                                                      PenDashStyle = source.PenDashStyle,
                                                                      PenThickness = source.PenThickness };
    }
    
    static VisualModel.Element ToW(DataConverter.dcPolyCurveArea2DElement source)
    {
        return new VisualModel.Elements.Standard2D.PolyCurveArea2DElement() { Header = source.Header.ToW(),
                                                                          PolyCurveArea = source.PolyCurveArea.ToW(),
                                                                          PenColor = source.PenColor,
                                                                          PenDashStyle = source.PenDashStyle,
                                                                          PenThickness = source.PenThickness,
                                                                          Material = source.Material.ToW() };
    }

    /// <summary>
    /// The dimension's text, references and terminals are rebuilt by their component overloads.
    /// Component and Purpose are cast back numerically.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcLineDimension2DElement source)
    {
        return new VisualModel.Elements.Standard2D.LineDimension2DElement() { Header = source.Header.ToW(),
                                                                           Line = source.Line.ToW(),
                                                                           PenColor = source.PenColor,
                                                                           PenDashStyle = source.PenDashStyle,
                                                                           PenThickness = source.PenThickness,
                                                                           Component = (VisualModel.Elements.Standard2D.DimensionComponents2D)source.Component,
                                                                           Purpose = (VisualModel.DimensionPurpose)source.Purpose,
                                                                           Reference0 = source.Reference0.ToW(),
                                                                           Reference1 = source.Reference1.ToW(),
                                                                           Terminal0 = source.Terminal0.ToW(),
                                                                           Terminal1 = source.Terminal1.ToW(),
                                                                           Text = source.Text.ToW() };
    }

    /// <summary>
    /// Restores the arc dimension with the same component handling as the line dimension, around an
    /// elliptical arc.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcArcDimension2DElement source)
    {
        return new VisualModel.Elements.Standard2D.ArcDimension2DElement() { Header = source.Header.ToW(),
                                                                          EllipticalArc = source.EllipticalArc.ToW(),
                                                                          PenColor = source.PenColor,
                                                                          PenDashStyle = source.PenDashStyle,
                                                                          PenThickness = source.PenThickness,
                                                                          Component = (VisualModel.Elements.Standard2D.DimensionComponents2D)source.Component,
                                                                          Purpose = (VisualModel.DimensionPurpose)source.Purpose,
                                                                          Reference0 = source.Reference0.ToW(),
                                                                          Reference1 = source.Reference1.ToW(),
                                                                          Terminal0 = source.Terminal0.ToW(),
                                                                          Terminal1 = source.Terminal1.ToW(),
                                                                          Text = source.Text.ToW() };
    }

    /// <summary>
    /// The leader dimension restores its single Terminal and its TextFrame along with the polyline
    /// path.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcLeaderDimension2DElement source)
    {
        return new VisualModel.Elements.Standard2D.LeaderDimension2DElement() { Header = source.Header.ToW(),
                                                                           Polyline = source.Polyline.ToW(),
                                                                           PenColor = source.PenColor,
                                                                           PenDashStyle = source.PenDashStyle,
                                                                           PenThickness = source.PenThickness,
                                                                           Component = (VisualModel.Elements.Standard2D.DimensionComponents2D)source.Component,
                                                                           Purpose = (VisualModel.DimensionPurpose)source.Purpose,
                                                                           Terminal = source.Terminal.ToW(),
                                                                           Text = source.Text.ToW(),
                                                                           TextFrame = source.TextFrame.ToW() };
    }

    /// <summary>
    /// A null HolePens value stays null, and each pen keeps its index and its four settings.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcHoledPolyCurveArea2DElement source)
    {
        List<VisualModel.Elements.Standard2D.HoledPolyCurveArea2DElement.HolePen> holepens = null;
        if (source.HolePens != null)
        {
            holepens = new List<VisualModel.Elements.Standard2D.HoledPolyCurveArea2DElement.HolePen>();
            foreach (var pen in source.HolePens)
                 holepens.Add(new VisualModel.Elements.Standard2D.HoledPolyCurveArea2DElement.HolePen() { Color = pen.Color,
                                                                                                     DashStyle = pen.DashStyle,
                                                                                                     Thickness = pen.Thickness,
                                                                                                     IsVisible = pen.IsVisible });
        }

        return new VisualModel.Elements.Standard2D.HoledPolyCurveArea2DElement() { Header = source.Header.ToW(),
                                                                                HoledPolyCurveArea = source.HoledPolyCurveArea.ToW(),
                                                                                HolePens = (holepens != null) ? holepens.ToArray() : null,
                                                                                PenColor = source.PenColor,
                                                                                PenDashStyle = source.PenDashStyle,
                                                                                PenThickness = source.PenThickness,
                                                                                Material = source.Material.ToW() };
    }
    
    /// <summary>
    /// The clothoid element carries only the curve and its pen settings.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcClothoid2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Clothoid2DElement() { Header = source.Header.ToW(),
                                                                         Clothoid = source.Clothoid.ToW(),
                                                                         PenColor = source.PenColor,
                                                                         PenDashStyle = source.PenDashStyle,
                                                                         PenThickness = source.PenThickness };
    }
    
    /// <summary>
    /// Translates flags one by one, so the two flag enums may use different bit values. Only Layer,
    /// UserLayer0, UserLayer1 and PenColor are carried over, and any other bit is dropped. For
    /// example, Layer|PenColor becomes the model's Layer|PenColor, and an input with none of the
    /// four gives 0.
    /// </summary>
    static VisualModel.ElementUniform ToW(DataConverter.dcElementUniform source)
    {
        // Starts with no flags set, and each matching dc flag ORs in its model counterpart.
        VisualModel.ElementUniform R_0 = 0;

        if ((source & DataConverter.dcElementUniform.Layer) > 0)     R_0 |= VisualModel.ElementUniform.Layer;
        if ((source & DataConverter.dcElementUniform.UserLayer0) > 0)    R_0 |= VisualModel.ElementUniform.UserLayer0;
        if ((source & DataConverter.dcElementUniform.UserLayer1) > 0)  R_0 |= VisualModel.ElementUniform.UserLayer1;
        if ((source & DataConverter.dcElementUniform.PenColor) > 0)        R_0 |= VisualModel.ElementUniform.PenColor;

        return R_0;
    }

    /// <summary>
    /// Returns its argument unchanged. Both directions of the coordinate-system conversion send
    /// Angle through this overload, so angles cross unaltered.
    /// </summary>
    static double ToW(double source)
    {
        return source;
    }
    
    /// <summary>
    /// Restores Origin and Scaling as vectors, with the angle passed through the identity overload
    /// above.
    /// </summary>
    static Math.Geometry2D.CoordinateSystem2D ToW(DataConverter.dcCoordinateSystem2D source)
    {
        return new Math.Geometry2D.CoordinateSystem2D(source.Origin.ToW(),
                                                      ToW(source.Angle),
                                                      source.Scaling.ToW());
    }

    /// <summary>
    /// A group imports only its header and its Uniform flags. No other group content is set here.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcGroupElement source)
    {
        return new VisualModel.Elements.Standard.GroupElement() { Header = source.Header.ToW(),
                                                                  Uniform = ToW(source.Uniform) };
    }

    /// <summary>
    /// A named group is a group with a Name copied from the dc element.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcNamedGroupElement source)
    {
        return new VisualModel.Elements.Standard.NamedGroupElement() { Header = source.Header.ToW(),
                                                                      Name = source.Name,
                                                                      Uniform = ToW(source.Uniform) };
    }
    
    /// <summary>
    /// The dc Name written on export is not read back, so the imported figure has only a header and
    /// a coordinate system.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcFigure2DElement source)
    {
        return new VisualModel.Elements.Standard2D.Figure2DElement() { Header = source.Header.ToW(),
                                                                      CoordinateSystem = ToW(source.CoordinateSystem) };
    }

    /// <summary>
    /// A dc part becomes a CoordinateSystem2DElement that carries its header and coordinate system.
    /// </summary>
    static VisualModel.Element ToW(DataConverter.dcPart2DElement source)
    {
        return new VisualModel.Elements.Standard2D.CoordinateSystem2DElement() { Header = source.Header.ToW(),
                                                                                 CoordinateSystem = ToW(source.CoordinateSystem) };
    }
    
    /// <summary>
    /// The import entry point tests types in a fixed order, and the first "is" match wins. A null
    /// source or an unknown type returns null. It accepts Group, NamedGroup and Part elements,
    /// which ToDataElementFlagged has no branches for, and converts figures unconditionally.
    /// </summary>
    public static VisualModel.Element ToModelElement(DataConverter.dcElement source)
    {
        // Line 
        if (source is DataConverter.dcLine2DElement)           return ToW(source as DataConverter.dcLine2DElement);
        
        // Dot 
        if (source is DataConverter.dcDot2DElement)            return ToW(source as DataConverter.dcDot2DElement);

        // Marker 
        if (source is DataConverter.dcMarker2DElement)         return ToW(source as DataConverter.dcMarker2DElement);

        // Arc 
        if (source is DataConverter.dcArc2DElement)            return ToW(source as DataConverter.dcArc2DElement);

        // Circle 
        if (source is DataConverter.dcCircle2DElement)         return ToW(source as DataConverter.dcCircle2DElement);

        // Ellipse 
        if (source is DataConverter.dcEllipse2DElement)        return ToW(source as DataConverter.dcEllipse2DElement);

        // EllipticalArc 
        if (source is DataConverter.dcEllipticalArc2DElement)  return ToW(source as DataConverter.dcEllipticalArc2DElement);

        // Rect 
        if (source is DataConverter.dcRect2DElement)           return ToW(source as DataConverter.dcRect2DElement);

        // RotatedRect 
        if (source is DataConverter.dcRotatedRect2DElement)    return ToW(source as DataConverter.dcRotatedRect2DElement);

        // Bezier 
        if (source is DataConverter.dcBezier2DElement)         return ToW(source as DataConverter.dcBezier2DElement);

        // Text 
        if (source is DataConverter.dcText2DElement)           return ToW(source as DataConverter.dcText2DElement);

        // Polyline 
        if (source is DataConverter.dcPolyline2DElement)       return ToW(source as DataConverter.dcPolyline2DElement);

        // Polygon 
        if (source is DataConverter.dcPolygon2DElement)        return ToW(source as DataConverter.dcPolygon2DElement);

        // PolyBezier 
        if (source is DataConverter.dcPolyBezier2DElement)     return ToW(source as DataConverter.dcPolyBezier2DElement);

        // PolyBezierArea 
        if (source is DataConverter.dcPolyBezierArea2DElement) return ToW(source as DataConverter.dcPolyBezierArea2DElement);
        
        // PolyCurve 
        if (source is DataConverter.dcPolyCurve2DElement)      return ToW(source as DataConverter.dcPolyCurve2DElement);

        // PolyCurveArea 
        if (source is DataConverter.dcPolyCurveArea2DElement)  return ToW(source as DataConverter.dcPolyCurveArea2DElement);

        // LineDimension 
        if (source is DataConverter.dcLineDimension2DElement)  return ToW(source as DataConverter.dcLineDimension2DElement);

        // ArcDimension 
        if (source is DataConverter.dcArcDimension2DElement)   return ToW(source as DataConverter.dcArcDimension2DElement);

        // LeaderDimension 
        if (source is DataConverter.dcLeaderDimension2DElement) return ToW(source as DataConverter.dcLeaderDimension2DElement);

        // HoledPolyCurveArea 
        if (source is DataConverter.dcHoledPolyCurveArea2DElement) return ToW(source as DataConverter.dcHoledPolyCurveArea2DElement);

        // NamedGroup 
        if (source is DataConverter.dcNamedGroupElement)       return ToW(source as DataConverter.dcNamedGroupElement);

        // Group 
        if (source is DataConverter.dcGroupElement)            return ToW(source as DataConverter.dcGroupElement);

        // Figure 
        if (source is DataConverter.dcFigure2DElement)         return ToW(source as DataConverter.dcFigure2DElement);

        // Part 
        if (source is DataConverter.dcPart2DElement)           return ToW(source as DataConverter.dcPart2DElement);

        // Clothoid 
        if (source is DataConverter.dcClothoid2DElement)       return ToW(source as DataConverter.dcClothoid2DElement);
                   
        // Callers must expect null for any dc element type not listed above.
        return null;
    }
}
