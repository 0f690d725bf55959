/*
 * Converts line and arc dimension elements into fixed-layout records and writes each through this
 * exporter's writer. Both writers cast the element, then look up pen thickness, dash, color and
 * glyph indices through shared helpers. They return 0 without writing when no pen color or glyph
 * index resolved and font style bit 0x80 is clear. Otherwise BuildDimensionFlags packs component,
 * terminal and text bits into one flags value. That value decides which optional field groups are
 * filled: two terminals, two reference lines and a text block; groups it does not select keep the
 * record's default. The result is null for an element of another type, or 112 or 113 once a line
 * or arc record is written.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
    public sealed partial class ArenaX2DModelExporter
    {
        /// <summary>
        /// Builds the text part of the dimension flags from font style and alignment bits. Style
        /// bits 0x01, 0x02, 0x04 and 0x08 move up sixteen places to 0x10000 through 0x80000, and
        /// bits 0x10, 0x20 and 0x80 map to Reserved20, Reserved21 and Reserved22; bit 0x40 is not
        /// examined here.
        /// </summary>
        static TerminalFlags BuildTextFlags(FontStyle fontStyle, TextAlignment textAlignment)
        {
            TerminalFlags textFlags = TerminalFlags.None;
            TextAlignment horizontalAlignment;
            TextAlignment verticalAlignment;

            if (((int)fontStyle & 0x01) != 0)
                textFlags |= (TerminalFlags)0x10000;

            if (((int)fontStyle & 0x02) != 0)
                textFlags |= (TerminalFlags)0x20000;

            if (((int)fontStyle & 0x04) != 0)
                textFlags |= (TerminalFlags)0x40000;

            if (((int)fontStyle & 0x08) != 0)
                textFlags |= (TerminalFlags)0x80000;

            if (((int)fontStyle & 0x10) != 0)
                textFlags |= TerminalFlags.Reserved20;

            if (((int)fontStyle & 0x20) != 0)
                textFlags |= TerminalFlags.Reserved21;

            if (((int)fontStyle & 0x80) != 0)
                textFlags |= TerminalFlags.Reserved22;

            // The low two alignment bits pick the horizontal flag; a value of 0 adds none. For
            // alignment 6, horizontal is 2, giving Reserved25, and vertical is 4, giving
            // Reserved29.
            horizontalAlignment = (TextAlignment)((int)textAlignment & 0x03);

            switch (horizontalAlignment)
            {
                case (TextAlignment)1:
                    textFlags |= TerminalFlags.Reserved24;
                    break;

                case (TextAlignment)2:
                    textFlags |= TerminalFlags.Reserved25;
                    break;

                case (TextAlignment)3:
                    textFlags |= TerminalFlags.Reserved26;
                    break;
            }

            // The vertical part is bits 0x0C; a value of 12, with both bits set, matches neither
            // branch and adds no flag.
            verticalAlignment = (TextAlignment)((int)textAlignment & 0x0C);

            if (verticalAlignment == (TextAlignment)4)
                textFlags |= TerminalFlags.Reserved29;
            else if (verticalAlignment == (TextAlignment)8)
                textFlags |= TerminalFlags.Reserved30;

            return textFlags;
        }

        /// <summary>
        /// Merges component bits, both terminal types and the text flags into the single flags
        /// value that the writers store in Payload and test field group by field group. Component
        /// bits 0x0004, 0x0008, 0x0100, 0x0200 and 0x1000 become Visible, Locked, Selected, Hidden
        /// and Printable.
        /// </summary>
        static TerminalFlags BuildDimensionFlags(DimensionComponents2D dimensionComponent, TerminalType terminalType0, TerminalType terminalType1, FontStyle fontStyle, TextAlignment textAlignment)
        {
            TerminalFlags dimensionFlags = TerminalFlags.None;

            if (((int)dimensionComponent & 0x0004) != 0)
                dimensionFlags |= TerminalFlags.Visible;

            if (((int)dimensionComponent & 0x0008) != 0)
                dimensionFlags |= TerminalFlags.Locked;

            if (((int)dimensionComponent & 0x0100) != 0)
                dimensionFlags |= TerminalFlags.Selected;

            if (((int)dimensionComponent & 0x0200) != 0)
                dimensionFlags |= TerminalFlags.Hidden;

            if (((int)dimensionComponent & 0x1000) != 0)
                dimensionFlags |= TerminalFlags.Printable;

            // The offsets 5 and 10 match the shifts the writers apply to the five component flags
            // when they build the terminal 0 and terminal 1 masks.
            dimensionFlags |= ToTerminalFlags(terminalType0, 5);
            dimensionFlags |= ToTerminalFlags(terminalType1, 10);

            // Text flags are added only under bit 0x0200, the same bit that sets Hidden, which is
            // also the flag the writers test before filling the text block.
            if (((int)dimensionComponent & 0x0200) != 0)
                dimensionFlags |= BuildTextFlags(fontStyle, textAlignment);

            return dimensionFlags;
        }

        /// <summary>
        /// Gives a terminal's size by passing this exporter's Model and the terminal to
        /// Dimension2DElement.GetTerminalSize; both writers use it for both terminals.
        /// </summary>
        Double MeasureTerminal(DimensionTerminal2DElementComponent terminal)
        {
            return Dimension2DElement.GetTerminalSize(this.Model, terminal);
        }

        ExportResult? WriteLineDimension(Element element)
        {
            LineDimension2DElement _element;
            Font font;
            Vector2 textSize;
            UInt16 penThicknessIndex;
            UInt16 penDashStyleIndex;
            UInt16 penColorIndex;
            UInt16 textFontColorIndex;
            UInt16 textGlyphsIndex;
            Base2D.TextUtility.Glyph[] glyphs;
            Line2D line;
            Double lineAngle;
            Line2D reference0Line;
            Line2D reference1Line;
            Byte textStretch;
            Byte textOrientation;
            TerminalFlags dimensionFlags;
            TerminalFlags componentFlags;
            TerminalFlags terminal0Flags;
            TerminalFlags terminal1Flags;
            Double terminal0Position;
            Double terminal0Size;
            Double terminal0Angle;
            Vector2 terminal0Point;
            Double terminal1Position;
            Double terminal1Size;
            Double terminal1Angle;
            Vector2 terminal1Point;
            LineDimensionRecord lineElementRecord;

            // A non-matching element returns null before any index lookup runs.
            if ((_element = element as LineDimension2DElement) == null)
                return null;

            font = _element.Text.Font;
            textSize = _element.Text.GetTextRect().Size;
            penThicknessIndex = GetPenIndex(((Dimension2DElement)_element).PenThickness, null);
            penDashStyleIndex = ResolveColorIndexFromCache(((Dimension2DElement)_element).PenDashStyle, null);
            penColorIndex = ResolveColorIndex(((Dimension2DElement)_element).PenColor, null);
            textFontColorIndex = ResolveColorIndex(font.PenColor, null);
            // UInt16.MaxValue serves as the no-index value; glyphs are fetched and indexed only
            // when the font color resolved, so text without a color keeps MaxValue here.
            textGlyphsIndex = UInt16.MaxValue;

            if (textFontColorIndex != UInt16.MaxValue)
            {
                glyphs = _element.Text.GetGlyphs();
                textGlyphsIndex = GetTextIndex(glyphs, null);
            }

            // Returns 0 without writing when the pen color and the glyphs both failed to resolve
            // and font style bit 0x80 is clear. The lookups above have already run by this point.
            if (penColorIndex == UInt16.MaxValue && textGlyphsIndex == UInt16.MaxValue && ((int)font.Style & 0x80) == 0)
                return (ExportResult)0;

            line = _element.Line;
            lineAngle = line.Vector.Angle;

            // Each reference line's origin is shifted by its reference point before the line is
            // written, in the locals used for the record.
            reference0Line = _element.Reference0.Line;
            reference1Line = _element.Reference1.Line;
            reference0Line.Origin += _element.Reference0.Point;
            reference1Line.Origin += _element.Reference1.Point;

            textStretch = ToByteScale(font.Stretch);
            textOrientation = ToAngleByte(font.Orientation, font.Style);

            dimensionFlags = BuildDimensionFlags(((Dimension2DElement)_element).Component, _element.Terminal0.Type, _element.Terminal1.Type, font.Style, _element.Text.Alignment);

            // The five component flags, shifted left by 5 and by 10, form the masks that decide
            // whether each terminal group is written.
            componentFlags = TerminalFlags.Visible | TerminalFlags.Locked | TerminalFlags.Selected
                | TerminalFlags.Hidden | TerminalFlags.Printable;

            terminal0Flags = (TerminalFlags)((uint)componentFlags << 5);
            terminal1Flags = (TerminalFlags)((uint)componentFlags << 10);

            // Bit 0x400000 is cleared only when both the alignment rectangle and the measured text
            // rectangle have zero width or height. For example, an alignment rectangle 0 wide with
            // text size 12 by 0 clears it, while an alignment rectangle 10 by 5 keeps it.
            if ((_element.Text.AlignmentRect.Size.X == 0 || _element.Text.AlignmentRect.Size.Y == 0)
                && (textSize.X == 0 || textSize.Y == 0))
            {
                dimensionFlags &= ~(TerminalFlags)0x400000;
            }

            // Starting from default leaves every unselected optional group at zero. The pen
            // thickness, dash and color indices go into the fields named Flags, Width and Height,
            // and the complete flags value goes into Payload.
            lineElementRecord = default(LineDimensionRecord);
            lineElementRecord.StartPoint = ToArenaPoint(line.Origin);
            lineElementRecord.EndPoint = ToArenaPoint(line.Vector);
            lineElementRecord.Flags = penThicknessIndex;
            lineElementRecord.Width = penDashStyleIndex;
            lineElementRecord.Height = penColorIndex;
            lineElementRecord.Payload = dimensionFlags;

            // Terminal 0 is placed from the line origin at its position, taken as a fraction of
            // the line vector, and faces back along the line with lineAngle plus pi. With origin
            // (0,0), vector (100,0) and position 0.1, the point is (10,0) and the angle is pi.
            if ((dimensionFlags & terminal0Flags) != 0)
            {
                terminal0Position = _element.Terminal0.Position;
                terminal0Size = MeasureTerminal(_element.Terminal0);
                terminal0Angle = lineAngle + AngleType.Pi;
                terminal0Point = line.Origin + line.Vector * terminal0Position;

                lineElementRecord.Left = ToFloat(terminal0Position);
                lineElementRecord.Top = ToFloat(terminal0Size);
                lineElementRecord.Right = ToFloat(terminal0Angle);
                lineElementRecord.Control1 = ToArenaPoint(terminal0Point);
            }

            // Terminal 1 is measured back from the far end using 1 minus its position and keeps
            // the line's own angle. With the same line and position 0.1, the point is (90,0) and
            // the angle is 0.
            if ((dimensionFlags & terminal1Flags) != 0)
            {
                terminal1Position = _element.Terminal1.Position;
                terminal1Size = MeasureTerminal(_element.Terminal1);
                terminal1Angle = lineAngle;
                terminal1Point = line.Origin + line.Vector * (1 - terminal1Position);

                lineElementRecord.Bottom = ToFloat(terminal1Position);
                lineElementRecord.Rotation = ToFloat(terminal1Size);
                lineElementRecord.Opacity = ToFloat(terminal1Angle);
                lineElementRecord.Control2 = ToArenaPoint(terminal1Point);
            }

            // Visible selects the reference 0 line group, and Locked below selects reference 1.
            // Each group writes the shifted origin, the vector, and the pen thickness and dash
            // indices of that reference.
            if ((dimensionFlags & TerminalFlags.Visible) != 0)
            {
                lineElementRecord.Control3 = ToArenaPoint(reference0Line.Origin);
                lineElementRecord.Control4 = ToArenaPoint(reference0Line.Vector);
                lineElementRecord.Depth = GetPenIndex(_element.Reference0.PenThickness, null);
                lineElementRecord.Level = ResolveColorIndexFromCache(_element.Reference0.PenDashStyle, null);
            }

            if ((dimensionFlags & TerminalFlags.Locked) != 0)
            {
                lineElementRecord.Handle1 = ToArenaPoint(reference1Line.Origin);
                lineElementRecord.Handle2 = ToArenaPoint(reference1Line.Vector);
                lineElementRecord.Order = GetPenIndex(_element.Reference1.PenThickness, null);
                lineElementRecord.Index = ResolveColorIndexFromCache(_element.Reference1.PenDashStyle, null);
            }

            // Hidden selects the text block: alignment rectangle and angle, measured text size,
            // stretch and orientation bytes, font color index and glyph index, either of which may
            // be MaxValue.
            if ((dimensionFlags & TerminalFlags.Hidden) != 0)
            {
                lineElementRecord.Outline = ConvertRect(_element.Text.AlignmentRect.GetRect());
                lineElementRecord.Weight = ToFloat(_element.Text.AlignmentRect.Angle);
                lineElementRecord.Anchor = ToArenaPoint(textSize);
                lineElementRecord.Kind = textStretch;
                lineElementRecord.Style = textOrientation;
                lineElementRecord.Count = textFontColorIndex;
                lineElementRecord.Extra = textGlyphsIndex;
            }

            // The record is written only after every selected group is filled; the return value
            // 112 reports a written line dimension.
            Write(this.writer, lineElementRecord);

            return (ExportResult)112;
        }

        ExportResult? WriteArcDimension(Element element)
        {
            ArcDimension2DElement _element;
            Font font;
            Vector2 textSize;
            UInt16 penThicknessIndex;
            UInt16 penDashStyleIndex;
            UInt16 penColorIndex;
            UInt16 textFontColorIndex;
            UInt16 textGlyphsIndex;
            Base2D.TextUtility.Glyph[] glyphs;
            EllipticalArc2D ellipticalArc;
            Line2D reference0Line;
            Line2D reference1Line;
            Byte textStretch;
            Byte textOrientation;
            TerminalFlags dimensionFlags;
            TerminalFlags componentFlags;
            TerminalFlags terminal0Flags;
            TerminalFlags terminal1Flags;
            Double terminal0Position;
            Double terminal0Parameter;
            Double terminal0Size;
            Double terminal0Angle;
            Vector2 terminal0Point;
            Double terminal1Position;
            Double terminal1Parameter;
            Double terminal1Size;
            Double terminal1Angle;
            Vector2 terminal1Point;
            ArcDimensionRecord arcElementRecord;

            // As with line dimensions, another element type yields null before any lookup.
            if ((_element = element as ArcDimension2DElement) == null)
                return null;

            font = _element.Text.Font;
            textSize = _element.Text.GetTextRect().Size;
            penThicknessIndex = GetPenIndex(((Dimension2DElement)_element).PenThickness, null);
            penDashStyleIndex = ResolveColorIndexFromCache(((Dimension2DElement)_element).PenDashStyle, null);
            penColorIndex = ResolveColorIndex(((Dimension2DElement)_element).PenColor, null);
            textFontColorIndex = ResolveColorIndex(font.PenColor, null);
            textGlyphsIndex = UInt16.MaxValue;

            if (textFontColorIndex != UInt16.MaxValue)
            {
                glyphs = _element.Text.GetGlyphs();
                textGlyphsIndex = GetTextIndex(glyphs, null);
            }

            // Uses the same skip rule as the line writer: no pen color, no glyph index, and style
            // bit 0x80 clear returns 0 unwritten.
            if (penColorIndex == UInt16.MaxValue && textGlyphsIndex == UInt16.MaxValue && ((int)font.Style & 0x80) == 0)
                return (ExportResult)0;

            ellipticalArc = _element.EllipticalArc;

            reference0Line = _element.Reference0.Line;
            reference1Line = _element.Reference1.Line;
            reference0Line.Origin += _element.Reference0.Point;
            reference1Line.Origin += _element.Reference1.Point;

            textStretch = ToByteScale(font.Stretch);
            textOrientation = ToAngleByte(font.Orientation, font.Style);

            dimensionFlags = BuildDimensionFlags(((Dimension2DElement)_element).Component, _element.Terminal0.Type, _element.Terminal1.Type, font.Style, _element.Text.Alignment);

            componentFlags = TerminalFlags.Visible | TerminalFlags.Locked | TerminalFlags.Selected
                | TerminalFlags.Hidden | TerminalFlags.Printable;

            terminal0Flags = (TerminalFlags)((uint)componentFlags << 5);
            terminal1Flags = (TerminalFlags)((uint)componentFlags << 10);

            // Clears bit 0x400000 under the same condition as for line dimensions, when both text
            // rectangles are degenerate.
            if ((_element.Text.AlignmentRect.Size.X == 0 || _element.Text.AlignmentRect.Size.Y == 0)
                && (textSize.X == 0 || textSize.Y == 0))
            {
                dimensionFlags &= ~(TerminalFlags)0x400000;
            }

            // The arc record has its own layout: center, radius, angle and trim go into Origin,
            // Size, Angle and Anchor, and the pen indices go into Cols, Rows and Depth.
            arcElementRecord = default(ArcDimensionRecord);
            arcElementRecord.Origin = ToArenaPoint(ellipticalArc.Center);
            arcElementRecord.Size = ToArenaPoint(ellipticalArc.Radius);
            arcElementRecord.Angle = ToFloat(ellipticalArc.Angle);
            arcElementRecord.Anchor = ToArenaPoint(ellipticalArc.Trim);
            arcElementRecord.Cols = penThicknessIndex;
            arcElementRecord.Rows = penDashStyleIndex;
            arcElementRecord.Depth = penColorIndex;
            arcElementRecord.Payload = dimensionFlags;

            if ((dimensionFlags & terminal0Flags) != 0)
            {
                terminal0Position = _element.Terminal0.Position;
                // A terminal position is a fraction of the trimmed span, not of the full ellipse.
                // With Trim.Start 0, Trim.Size pi/2 and position 0.25, the parameter is pi/8.
                terminal0Parameter = ellipticalArc.Trim.Start + ellipticalArc.Trim.Size * terminal0Position;
                terminal0Size = MeasureTerminal(_element.Terminal0);
                // Terminal 0 faces against the arc's tangent, so pi is added to the direction at
                // its parameter.
                terminal0Angle = ellipticalArc.GetTangentDirection(terminal0Parameter) + AngleType.Pi;
                terminal0Point = ellipticalArc.GetPoint(terminal0Parameter);

                arcElementRecord.Left = ToFloat(terminal0Position);
                arcElementRecord.Top = ToFloat(terminal0Size);
                arcElementRecord.Right = ToFloat(terminal0Angle);
                arcElementRecord.Corner = ToArenaPoint(terminal0Point);
            }

            if ((dimensionFlags & terminal1Flags) != 0)
            {
                terminal1Position = _element.Terminal1.Position;
                // Terminal 1 counts back from the end of the trim, so position 0.25 on the same
                // trim gives parameter 3pi/8, and its angle is the tangent itself.
                terminal1Parameter = ellipticalArc.Trim.Start + ellipticalArc.Trim.Size * (1 - terminal1Position);
                terminal1Size = MeasureTerminal(_element.Terminal1);
                terminal1Angle = ellipticalArc.GetTangentDirection(terminal1Parameter);
                terminal1Point = ellipticalArc.GetPoint(terminal1Parameter);

                arcElementRecord.Bottom = ToFloat(terminal1Position);
                arcElementRecord.Margin = ToFloat(terminal1Size);
                arcElementRecord.Padding = ToFloat(terminal1Angle);
                arcElementRecord.Edge = ToArenaPoint(terminal1Point);
            }

            // The reference and text groups repeat the line writer's Visible, Locked and Hidden
            // tests, writing into the arc record's own field names.
            if ((dimensionFlags & TerminalFlags.Visible) != 0)
            {
                arcElementRecord.Inner = ToArenaPoint(reference0Line.Origin);
                arcElementRecord.Outer = ToArenaPoint(reference0Line.Vector);
                arcElementRecord.Level = GetPenIndex(_element.Reference0.PenThickness, null);
                arcElementRecord.Order = ResolveColorIndexFromCache(_element.Reference0.PenDashStyle, null);
            }

            if ((dimensionFlags & TerminalFlags.Locked) != 0)
            {
                arcElementRecord.Shadow = ToArenaPoint(reference1Line.Origin);
                arcElementRecord.Glow = ToArenaPoint(reference1Line.Vector);
                arcElementRecord.Index = GetPenIndex(_element.Reference1.PenThickness, null);
                arcElementRecord.Kind = ResolveColorIndexFromCache(_element.Reference1.PenDashStyle, null);
            }

            if ((dimensionFlags & TerminalFlags.Hidden) != 0)
            {
                arcElementRecord.Mesh = ConvertRect(_element.Text.AlignmentRect.GetRect());
                arcElementRecord.Weight = ToFloat(_element.Text.AlignmentRect.Angle);
                arcElementRecord.Tint = ToArenaPoint(textSize);
                arcElementRecord.Style = textStretch;
                arcElementRecord.Extra = textOrientation;
                arcElementRecord.Count = textFontColorIndex;
                arcElementRecord.Flags = textGlyphsIndex;
            }

            // The return value 113 marks a written arc dimension, distinct from the 112 returned
            // for lines.
            Write(this.writer, arcElementRecord);

            return (ExportResult)113;
        }
    }
}
