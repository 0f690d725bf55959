/*
 * Serializes single 2D model elements into an ArenaX2D binary stream. WriteElement optionally
 * moves a cloned element into the export coordinate system, measures and optionally culls it, and
 * has ExportElement write the element's body into a shared scratch writer that is rewound for each
 * element. It then writes a fixed header record and copies the buffered body after it. The shape
 * writers below share one three-way result: null when the element is not their type, default
 * (zero) when there is nothing visible to write, or a nonzero record kind code. Small static
 * helpers pack pen, style, alignment, stretch and angle values into indices, flags and bytes.
 */
using System;
using System.IO;
using System.Linq;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
    public sealed partial class ArenaX2DModelExporter
    {
        /// <summary>
        /// Output for one element is a header record followed by its body, and nothing at all when
        /// the bounds operation fails, the element is culled, or the body kind is zero. The scratch
        /// writer must write into this.buffer, because the body length is taken from the buffer
        /// position after a flush.
        /// </summary>
        private void WriteElement(BinaryWriter output, ElementIterator iterator, Element element, Boolean clipToBounds)
        {
            // Depth is stored as a Byte in the header, so depths over 255 only raise a warning and
            // the cast keeps the low eight bits (for example, 300 becomes 44).
            Int32 depth = iterator.Depth - 1;
            if (depth > 255)
            {
                this.ReportWarning(global::Module.DecryptString("@AP@@d", 5), null);
            }

            Element target = element;
            OperationElementModifier modifier = iterator.GetOperationModifier();
            if (this.changeCoordinateSystemOperation != null)
            {
                // The element is cloned first so the coordinate conversion and material changes
                // never alter the caller's element. When the operation yields a ConvertedElement,
                // that element replaces the clone.
                target = target.Clone();
                if (target.Operate(this.changeCoordinateSystemOperation, modifier)
                    && this.changeCoordinateSystemOperation.ConvertedElement != null)
                {
                    target = this.changeCoordinateSystemOperation.ConvertedElement;
                }

                // The material operation collects the element's materials. Only those that pass
                // HasPen are moved into the same coordinate system, and the list is then cleared
                // so the next element starts empty.
                if (target.Operate(this.materialOperation, modifier))
                {
                    CoordinateSystem2D coordinateSystem = this.changeCoordinateSystemOperation.CoordinateSystem;
                    // The filter delegate is created once and cached in the field for later calls.
                    if (materialFilter2 == null)
                    {
                        materialFilter2 = new Func<Material, Boolean>(HasPen);
                    }
                    foreach (Material material in this.materialOperation.Materials.Where(materialFilter2))
                    {
                        material.ChangeCoordinateSystem2D(modifier, coordinateSystem);
                    }
                    this.materialOperation.Materials.Clear();
                }
            }

            // An element whose bounds cannot be computed is skipped without a warning.
            if (!target.Operate(this.boundsOperation, null))
            {
                return;
            }

            UInt16 layerIndex = this.GetImageIndex(target.Header.Layer);
            Rect2D elementBounds = (Rect2D)this.boundsOperation.ResultBounds;
            // Culling applies only when clipToBounds is set. Otherwise elements outside
            // this.bounds are still written.
            if (clipToBounds && !elementBounds.IntersectsWith(this.bounds))
            {
                return;
            }

            // Rewinding without truncating is enough, because only bytes up to the new position
            // are copied later, so leftover bytes from a longer earlier body are ignored.
            this.writer.Seek(0, SeekOrigin.Begin);
            ArenaX2DModelExporter.ExportResult kind = this.ExportElement(target);
            // A zero kind means the element produced nothing drawable, so no header is written
            // either.
            if (kind == 0)
            {
                return;
            }

            this.writer.Flush();
            Int64 length = this.buffer.Position;
            // The body length is stored as UInt32 and later cast to Int32 for the copy, so
            // oversized bodies are reported but still go through those casts.
            if (length > UInt32.MaxValue)
            {
                this.ReportWarning(global::Module.DecryptString("@AP@@d", 5), element);
            }

            // The header carries the body length, depth, body kind, layer index and the converted
            // bounds.
            ArenaX2DModelExporter.ElementRecord record = new ArenaX2DModelExporter.ElementRecord();
            record.Id = (UInt32)length;
            record.Kind = (Byte)depth;
            record.Pen = kind;
            record.Count = layerIndex;
            record.Brush = this.ConvertRect(elementBounds);
            Write<ArenaX2DModelExporter.ElementRecord>(output, record);

            this.writer.Flush();
            // Copies exactly the first length bytes of the scratch buffer's array, which is the
            // body just written.
            Byte[] data = this.buffer.GetBuffer();
            output.Write(data, 0, (Int32)length);
        }

        /// <summary>
        /// Succeeds for axis-aligned rectangles: a Rect2DElement, or a RotatedRect2DElement whose
        /// angle is exactly zero. For those it fills all the pen outputs and returns true. Any
        /// other element gets null, with the outputs left at their defaults.
        /// </summary>
        private Nullable<Boolean> TryGetPenInfo(Element element, out Rect2D rect, out UInt32 thickness, out UInt32 dashStyle, out UInt32 color, out Material material)
        {
            rect = default(Rect2D);
            thickness = 0;
            dashStyle = 0;
            color = 0;
            material = null;

            Rect2DElement rectElement = element as Rect2DElement;
            RotatedRect2DElement rotatedElement = element as RotatedRect2DElement;
            if (rectElement != null)
            {
                rect = rectElement.Rect;
                thickness = rectElement.PenThickness;
                dashStyle = rectElement.PenDashStyle;
                color = rectElement.PenColor;
                material = rectElement.Material;
                return true;
            }

            // The comparison is exact, so a rotated rectangle with even a tiny nonzero angle
            // returns null here and does not take the axis-aligned path.
            if (rotatedElement == null || rotatedElement.RotatedRect.Angle != 0.0)
            {
                return null;
            }

            rect = rotatedElement.RotatedRect.GetRect();
            thickness = rotatedElement.PenThickness;
            dashStyle = rotatedElement.PenDashStyle;
            color = rotatedElement.PenColor;
            material = rotatedElement.Material;
            return true;
        }

        private Nullable<ArenaX2DModelExporter.ExportResult> WriteRectangle(Element element)
        {
            // The rectangle is read directly into the state object, so that its GetBounds delegate
            // can give the material exporter the rectangle's bounds.
            ArenaX2DModelExporter.ElementState state = new ArenaX2DModelExporter.ElementState();
            UInt32 thickness;
            UInt32 dashStyle;
            UInt32 color;
            Material material;
            Nullable<Boolean> found = this.TryGetPenInfo(element, out state.Rect, out thickness, out dashStyle, out color, out material);
            if (!found.HasValue)
            {
                return null;
            }
            if (!found.Value)
            {
                return default(ArenaX2DModelExporter.ExportResult);
            }

            UInt16 penIndex = this.GetPenIndex(thickness, material);
            UInt16 dashIndex = this.ResolveColorIndexFromCache(dashStyle, material);
            UInt16 colorIndex = this.ResolveColorIndex(color, material);
            Byte[] materialBytes = this.ExportMaterialBytes(material, new ArenaX2DModelExporter.BoundsGetter(state.GetBounds));

            // Arrays are compared by reference, so only the exact blankBytes instance counts as
            // empty material. When the color index is also UInt16.MaxValue the rectangle has
            // nothing to draw and yields zero.
            if (colorIndex == UInt16.MaxValue && materialBytes == this.blankBytes)
            {
                return default(ArenaX2DModelExporter.ExportResult);
            }

            ArenaX2DModelExporter.RectRecord2 record = new ArenaX2DModelExporter.RectRecord2();
            record.Brush = this.ConvertRect(state.Rect);
            record.Left = penIndex;
            record.Top = dashIndex;
            record.Right = colorIndex;
            Write<ArenaX2DModelExporter.RectRecord2>(this.writer, record);
            Write<Byte>(this.writer, materialBytes);
            // The layout is a rectangle record followed by the material bytes. The returned code
            // (48) differs from the one used for the rotated layout (49).
            return (ArenaX2DModelExporter.ExportResult)48;
        }

        private Nullable<ArenaX2DModelExporter.ExportResult> WriteRotatedRectangle(Element element)
        {
            // The bounds source holds the element so its GetBounds delegate can give the material
            // exporter the rotated rectangle's bounds. Zero-angle rotated rectangles are accepted
            // here as well.
            ArenaX2DModelExporter.RotatedRectBoundsSource source = new ArenaX2DModelExporter.RotatedRectBoundsSource();
            source.RotatedRect = element as RotatedRect2DElement;
            if (source.RotatedRect == null)
            {
                return null;
            }

            UInt16 penIndex = this.GetPenIndex(source.RotatedRect.PenThickness, source.RotatedRect.Material);
            UInt16 dashIndex = this.ResolveColorIndexFromCache(source.RotatedRect.PenDashStyle, source.RotatedRect.Material);
            UInt16 colorIndex = this.ResolveColorIndex(source.RotatedRect.PenColor, source.RotatedRect.Material);
            Byte[] materialBytes = this.ExportMaterialBytes(source.RotatedRect.Material, new ArenaX2DModelExporter.BoundsGetter(source.GetBounds));

            if (colorIndex == UInt16.MaxValue && materialBytes == this.blankBytes)
            {
                return default(ArenaX2DModelExporter.ExportResult);
            }

            ArenaX2DModelExporter.RotatedRectRecord record = new ArenaX2DModelExporter.RotatedRectRecord();
            record.Brush = this.ConvertRect(source.RotatedRect.RotatedRect.GetRect());
            // The rotation angle goes into Size as a float, next to the unrotated rectangle from
            // GetRect.
            record.Size = ToFloat(source.RotatedRect.RotatedRect.Angle);
            record.Left = penIndex;
            record.Top = dashIndex;
            record.Right = colorIndex;
            Write<ArenaX2DModelExporter.RotatedRectRecord>(this.writer, record);
            Write<Byte>(this.writer, materialBytes);
            return (ArenaX2DModelExporter.ExportResult)49;
        }

        /// <summary>
        /// A transparent bitmap sets the single Round flag; any other bitmap gets None.
        /// </summary>
        private static ArenaX2DModelExporter.BitmapFlags GetBitmapFlags(Boolean transparent)
        {
            ArenaX2DModelExporter.BitmapFlags flags =
                ArenaX2DModelExporter.BitmapFlags.None;
            if (transparent)
            {
                flags |= ArenaX2DModelExporter.BitmapFlags.Round;
            }
            return flags;
        }

        private Nullable<ArenaX2DModelExporter.ExportResult> WriteImage(Element element)
        {
            Image2DElement image = element as Image2DElement;
            if (image == null)
            {
                return null;
            }

            RotatedRect2D imageRect = image.GetImageRect();
            // Each image takes a fresh index from AllocateIndex. No pixel data is written into
            // this record.
            UInt16 imageIndex = this.AllocateIndex();
            ArenaX2DModelExporter.BitmapFlags flags = GetBitmapFlags(BitmapUtility.IsTransparent(image.Image));

            ArenaX2DModelExporter.GlyphRecord record = new ArenaX2DModelExporter.GlyphRecord();
            record.Brush = this.ConvertRect(imageRect.GetRect());
            record.Size = ToFloat(imageRect.Angle);
            record.Index = imageIndex;
            record.Style = flags;
            Write<ArenaX2DModelExporter.GlyphRecord>(this.writer, record);
            return (ArenaX2DModelExporter.ExportResult)128;
        }

        /// <summary>
        /// Style bits 1, 2, 4, 8, 16, 32 and 128 each map to their own flag, and bit 64 is not
        /// mapped. For example, style 5 with alignment 6 gives Visible, Selected, Bold and Italic.
        /// </summary>
        private static ArenaX2DModelExporter.AlignmentCode GetTextStyleFlags(FontStyle style, TextAlignment alignment)
        {
            ArenaX2DModelExporter.AlignmentCode flags =
                ArenaX2DModelExporter.AlignmentCode.None;
            if ((style & (FontStyle)1) != 0)
            {
                flags |= ArenaX2DModelExporter.AlignmentCode.Visible;
            }
            if ((style & (FontStyle)2) != 0)
            {
                flags |= ArenaX2DModelExporter.AlignmentCode.Locked;
            }
            if ((style & (FontStyle)4) != 0)
            {
                flags |= ArenaX2DModelExporter.AlignmentCode.Selected;
            }
            if ((style & (FontStyle)8) != 0)
            {
                flags |= ArenaX2DModelExporter.AlignmentCode.Hidden;
            }
            if ((style & (FontStyle)16) != 0)
            {
                flags |= ArenaX2DModelExporter.AlignmentCode.Printable;
            }
            if ((style & (FontStyle)32) != 0)
            {
                flags |= ArenaX2DModelExporter.AlignmentCode.Filled;
            }
            if ((style & (FontStyle)128) != 0)
            {
                flags |= ArenaX2DModelExporter.AlignmentCode.Stroked;
            }

            // The low two alignment bits choose the horizontal code: 0 adds nothing and 3 adds
            // both Plain and Bold.
            TextAlignment horizontal = alignment & (TextAlignment)3;
            switch (horizontal)
            {
                case (TextAlignment)1:
                    flags |= ArenaX2DModelExporter.AlignmentCode.Plain;
                    break;
                case (TextAlignment)2:
                    flags |= ArenaX2DModelExporter.AlignmentCode.Bold;
                    break;
                case (TextAlignment)3:
                    flags |= ArenaX2DModelExporter.AlignmentCode.Plain | ArenaX2DModelExporter.AlignmentCode.Bold;
                    break;
            }

            // Only vertical values 4 and 8 add a flag, so 0 and 12 leave it unset.
            TextAlignment vertical = alignment & (TextAlignment)12;
            if (vertical == (TextAlignment)4)
            {
                flags |= ArenaX2DModelExporter.AlignmentCode.Italic;
            }
            else if (vertical == (TextAlignment)8)
            {
                flags |= ArenaX2DModelExporter.AlignmentCode.BoldItalic;
            }
            return flags;
        }

        /// <summary>
        /// Both 0 and 1 encode as 0. Any other value becomes round(256 * value / 10), clamped to
        /// the range 1..255. For example, 0.5 gives 12.8 and encodes as 13, 20 gives 512 and is
        /// clamped to 255, and 0.01 rounds to 0 and is raised to 1.
        /// </summary>
        private static Byte ToByteScale(Double value)
        {
            if (value == 0.0)
            {
                return 0;
            }
            if (value == 1.0)
            {
                return 0;
            }

            Int32 divisor = 10;
            Int32 scaled = (Int32)DoubleType.Round((256.0 * value / divisor));
            if (scaled <= 0)
            {
                scaled = 1;
            }
            if (scaled > 255)
            {
                scaled = 255;
            }
            return (Byte)scaled;
        }

        /// <summary>
        /// Returns 0 unless the angle is nonzero and style bit 32 is set. Otherwise the regulated
        /// angle is scaled so that a full turn spans 256; for example, pi/2 gives 64.
        /// </summary>
        private static Byte ToAngleByte(Double angle, FontStyle style)
        {
            if (angle == 0.0)
            {
                return 0;
            }
            if ((style & (FontStyle)32) == 0)
            {
                return 0;
            }
            Double fullTurn = AngleType.Pi * 2.0;
            angle = AngleType.Regulate(angle);
            return (Byte)DoubleType.Round((256.0 * angle / fullTurn));
        }

        private Nullable<ArenaX2DModelExporter.ExportResult> WriteText(Element element)
        {
            Text2DElement text = element as Text2DElement;
            if (text == null)
            {
                return null;
            }

            Font font = text.Font;
            Vector2 size = text.GetTextRect().Size;
            // The color index is resolved first, and glyphs are looked up only when it is not
            // 65535. So an unresolved color also leaves the glyph index at 65535.
            UInt16 colorIndex = this.ResolveColorIndex(font.PenColor, null);
            UInt16 glyphIndex = 65535;
            if (colorIndex != 65535)
            {
                TextUtility.Glyph[] glyphs = text.GetGlyphs();
                glyphIndex = this.GetTextIndex(glyphs, null);
            }
            // Text with no glyph index is dropped unless style bit 128 is set, in which case it is
            // still written with glyph index 65535.
            if (glyphIndex == 65535 && (font.Style & (FontStyle)128) == 0)
            {
                return default(ArenaX2DModelExporter.ExportResult);
            }

            Byte stretch = ToByteScale(font.Stretch);
            Byte slant = ToAngleByte(font.Orientation, font.Style);
            ArenaX2DModelExporter.AlignmentCode styleFlags = GetTextStyleFlags(font.Style, text.Alignment);
            // The record packs the alignment rectangle and its angle, the text size, the stretch
            // and slant bytes, the color and glyph indices, and the style flags.
            ArenaX2DModelExporter.PathRecord record = new ArenaX2DModelExporter.PathRecord();
            record.Start = this.ConvertRect(text.AlignmentRect.GetRect());
            record.Length = ToFloat(text.AlignmentRect.Angle);
            record.Anchor = ToArenaPoint(size);
            record.Kind = stretch;
            record.Closed = slant;
            record.Count = colorIndex;
            record.Extra = glyphIndex;
            record.Flags = styleFlags;
            Write<ArenaX2DModelExporter.PathRecord>(this.writer, record);

            return (ArenaX2DModelExporter.ExportResult)96;
        }
    }
}
