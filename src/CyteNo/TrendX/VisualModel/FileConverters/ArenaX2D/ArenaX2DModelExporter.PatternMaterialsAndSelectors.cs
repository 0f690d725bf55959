/*
 * Turns 2D fill materials into records written to writer2: symbol tiles, parametric patterns and
 * sets of parallel lines. Each exporter returns null when the material is of another type. It
 * returns EdgeKind.None when there is nothing to write, and a specific EdgeKind after writing.
 * When OriginUnits is non-default, the origin is read as a fraction of the element bounds around
 * their center. Symbol and pattern fills measure those bounds in a frame rotated by the fill
 * direction; line fills use unrotated bounds scaled by ratio. Symbol and line fills are skipped
 * when their tile or repeat count is zero or above 10000. The file ends with small static
 * accessors and predicates over iterators, indexed items, key/byte pairs, images and layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
    public sealed partial class ArenaX2DModelExporter
    {
        /// <summary>
        /// Writes one SkewRecord for a Symbol2DMaterial. It returns EdgeKind.None when the symbol
        /// size is tiny, the symbol key is not in Model.SymbolMap, either bounds query is tiny, or
        /// the tile count is out of range.
        /// </summary>
        private EdgeKind? ExportSymbolMaterial(Material material, BoundsGetter getBounds)
        {
            var symbolMaterial = material as Symbol2DMaterial;
            if (symbolMaterial == null)
                return null;

            SymbolItem symbol = null;
            // The map is only consulted for a non-tiny size, so a tiny size leaves symbol null and
            // takes the early exit below.
            if (symbolMaterial.SymbolSize > RealType.TinyValue)
                Model.SymbolMap.TryGetValue(symbolMaterial.SymbolKey, out symbol);
            if (symbol == null)
                return EdgeKind.None;

            ushort symbolIndex = GetSymbolIndex(symbolMaterial.SymbolKey);
            double direction = 0, ratio = 0, scale = 0;
            symbolMaterial.GetDrawParameters2D(Model, null, out direction, out ratio, out scale);
            // The material's own Direction is added on top of the direction returned by
            // GetDrawParameters2D.
            direction += symbolMaterial.Direction;
            Vector2 origin = symbolMaterial.Origin;
            if (symbolMaterial.OriginUnits != default(MaterialUnits))
            {
                // The bounds are taken in a frame rotated by -direction, so the fractional origin
                // is measured along the fill's own axes before being rotated back by direction.
                Rect2D rotatedBounds = getBounds(Matrix2D.Rotation(-direction));
                if (rotatedBounds.Size.IsTiny)
                    return EdgeKind.None;
                Vector2 center = rotatedBounds.Center;
                Vector2 size = rotatedBounds.Size;
                // Fractions are relative to the center: with center (10,5), size (20,10) and
                // origin (0.5,-0.5), the origin becomes (20,0) before rotation.
                origin.X = center.X + size.X * origin.X;
                origin.Y = center.Y + size.Y * origin.Y;
                origin.Rotate(direction);
            }

            double symbolSize = symbolMaterial.SymbolSize;
            Rect2D symbolBounds = (Rect2D)symbol.GetElementBounds(symbolMaterial.SymbolKey);
            if (!symbolBounds.IsEmpty)
            {
                // The symbol's larger side becomes the unit, so SymbolSize means the size of that
                // side. For example, SymbolSize 2 over 4x1 bounds gives 0.5, which is then
                // multiplied by scale.
                double extent = symbolBounds.Size.X >= symbolBounds.Size.Y ? symbolBounds.Size.X : symbolBounds.Size.Y;
                if (!RealType.IsTiny(extent))
                    symbolSize /= extent;
            }

            symbolSize *= scale;
            Vector2 pitch = symbolMaterial.Pitch * scale;
            double shiftRatio = symbolMaterial.ShiftRatio;
            Rect2D bounds = getBounds(Matrix2D.Identity);
            if (bounds.Size.IsTiny)
                return EdgeKind.None;

            // Empty symbol bounds give a zero tile size for the tile count.
            Vector2 tileSize = symbolBounds.IsEmpty ? Vector2.Zero : symbolBounds.Size * symbolSize;
            int tileCount = CountTiles(bounds, tileSize, origin, direction, pitch);
            // Zero tiles or more than 10000 tiles drop the fill entirely rather than writing a
            // partial record.
            if (tileCount <= 0 || tileCount > 10000)
                return EdgeKind.None;

            var record = new SkewRecord();
            record.Origin = ToArenaPoint(origin);
            // The record fields are filled as shown: Width takes the symbol size, Height the
            // direction, Anchor the pitch and Angle the shift ratio. Readers of writer2 depend on
            // this layout.
            record.Width = ToFloat(symbolSize);
            record.Height = ToFloat(direction);
            record.Anchor = ToArenaPoint(pitch);
            record.Angle = ToFloat(shiftRatio);
            record.Kind = symbolIndex;
            Write(writer2, record);
            return EdgeKind.Triple;
        }

        /// <summary>
        /// Maps a pattern type to its code through the patternCodes table. Unmapped types yield
        /// null, which the caller treats as nothing to export.
        /// </summary>
        private static PatternCode? GetPatternInfo(Pattern2DMaterialType patternType)
        {
            PatternCode code;
            if (!patternCodes.TryGetValue(patternType, out code))
                return null;
            return code;
        }

        /// <summary>
        /// Writes one PatternRecord for a Pattern2DMaterial, resolving both pens to indices and
        /// storing the pattern code in Flags.
        /// </summary>
        private EdgeKind? ExportPattern2DMaterial(Material material, BoundsGetter getBounds)
        {
            var patternMaterial = material as Pattern2DMaterial;
            if (patternMaterial == null)
                return null;

            ushort pen0Thickness = GetPenIndex(patternMaterial.Pen0Thickness, null);
            ushort pen0DashStyle = ResolveColorIndexFromCache(patternMaterial.Pen0DashStyle, null);
            ushort pen0Color = ResolveColorIndex(patternMaterial.Pen0Color, null);
            ushort pen1Thickness = GetPenIndex(patternMaterial.Pen1Thickness, null);
            ushort pen1DashStyle = ResolveColorIndexFromCache(patternMaterial.Pen1DashStyle, null);
            ushort pen1Color = ResolveColorIndex(patternMaterial.Pen1Color, null);
            // ushort.MaxValue marks a color that did not resolve. The pattern is kept if at least
            // one pen has a color.
            if (pen0Color == ushort.MaxValue && pen1Color == ushort.MaxValue)
                return EdgeKind.None;

            PatternCode? code = GetPatternInfo(patternMaterial.PatternType);
            if (!code.HasValue)
                return EdgeKind.None;

            double direction = 0, ratio = 0, scale = 0;
            patternMaterial.GetDrawParameters2D(Model, null, out direction, out ratio, out scale);
            direction += patternMaterial.Direction;
            Vector2 origin = patternMaterial.Origin;
            // Same rotated-frame origin rule as the symbol export.
            if (patternMaterial.OriginUnits != default(MaterialUnits))
            {
                Rect2D rotatedBounds = getBounds(Matrix2D.Rotation(-direction));
                if (rotatedBounds.Size.IsTiny)
                    return EdgeKind.None;
                Vector2 center = rotatedBounds.Center;
                Vector2 size = rotatedBounds.Size;
                origin.X = center.X + size.X * origin.X;
                origin.Y = center.Y + size.Y * origin.Y;
                origin.Rotate(direction);
            }

            var record = new PatternRecord();
            record.Origin = ToArenaPoint(origin);
            // Width holds the direction and Height the scale. The four pattern parameters follow,
            // then the six pen indices in Left through Group.
            record.Width = ToFloat(direction);
            record.Height = ToFloat(scale);
            record.Angle = ToFloat(patternMaterial.Parameter0);
            record.Skew = ToFloat(patternMaterial.Parameter1);
            record.Scale = ToFloat(patternMaterial.Parameter2);
            record.Opacity = ToFloat(patternMaterial.Parameter3);
            record.Left = pen0Thickness;
            record.Top = pen0DashStyle;
            record.Right = pen0Color;
            record.Bottom = pen1Thickness;
            record.Layer = pen1DashStyle;
            record.Group = pen1Color;
            record.Flags = code.Value;
            Write(writer2, record);
            return EdgeKind.DoubleAlt;
        }

        /// <summary>
        /// Rotates the bounds about origin by -direction so the lines run horizontally. It then
        /// counts the integers k for which origin.Y + k·pitch lies between Bottom and Top. Example:
        /// origin.Y 0, Bottom -2.5, Top 7, pitch 2 gives first -1 and last 3, so 5 repeats. A range
        /// holding no such k gives zero or less.
        /// </summary>
        private int CountRepeats(Rect2D bounds, Vector2 origin, double direction, double pitch)
        {
            Matrix2D rotation = Matrix2D.RotationAt(-direction, origin);
            Rect2D rotatedBounds = bounds.GetTransformedBounds(rotation);
            int first = (int)System.Math.Ceiling((rotatedBounds.Bottom - origin.Y) / pitch);
            int last = (int)System.Math.Floor((rotatedBounds.Top - origin.Y) / pitch);
            return last - first + 1;
        }

        /// <summary>
        /// Writes a LinesRecord header followed by six parallel arrays, each with one entry per
        /// kept line.
        /// </summary>
        private EdgeKind? ExportLines2DMaterial(Material material, BoundsGetter getBounds)
        {
            var linesMaterial = material as Lines2DMaterial;
            if (linesMaterial == null)
                return null;

            // Lines whose pen color does not resolve are dropped before any geometry is computed.
            Lines2DMaterial.Line[] lines = linesMaterial.ActualLines
                .Where(lin => ResolveColorIndex(lin.PenColor, null) != ushort.MaxValue)
                .ToArray();
            int lineCount = lines.Length;
            if (lineCount == 0)
                return EdgeKind.None;

            Rect2D bounds = getBounds(Matrix2D.Identity);
            if (bounds.Size.IsTiny)
                return EdgeKind.None;

            double direction = 0, ratio = 0, scale = 0;
            linesMaterial.GetDrawParameters2D(Model, null, out direction, out ratio, out scale);
            direction += linesMaterial.Direction;
            Vector2 origin = linesMaterial.Origin;
            // Unlike symbols and patterns, the origin here uses unrotated bounds with their size
            // scaled by ratio, and it is not rotated.
            if (linesMaterial.OriginUnits != default(MaterialUnits))
            {
                Vector2 center = bounds.Center;
                Vector2 size = bounds.Size * ratio;
                origin.X = center.X + size.X * origin.X;
                origin.Y = center.Y + size.Y * origin.Y;
            }

            var records = new List<LineRecord>(lineCount);
            int totalRepeats = 0;
            for (int i = 0; i < lineCount; i++)
            {
                Lines2DMaterial.Line line = lines[i];
                Vector2 offset = line.Origin * scale;
                double lineDirection = direction + line.Direction;
                // The pitch is made non-negative so CountRepeats divides by a positive spacing, as
                // long as Pitch and scale are non-zero.
                double pitch = System.Math.Abs(line.Pitch * scale);
                int repeats = CountRepeats(bounds, origin + offset, lineDirection, pitch);
                // A line with no repeats inside the bounds gets no record, so the arrays below can
                // be shorter than lines.
                if (repeats <= 0)
                    continue;

                totalRepeats += repeats;
                var record = new LineRecord();
                record.source = ToArenaPoint(offset);
                record.x2 = ToFloat(lineDirection);
                record.y2 = ToFloat(pitch);
                record.index0 = GetPenIndex(line.PenThickness, null);
                record.index1 = ResolveColorIndexFromCache(line.PenDashStyle, null);
                record.index2 = ResolveColorIndex(line.PenColor, null);
                records.Add(record);
            }

            // The 10000 cap applies to the sum of repeats over all kept lines, not to each line.
            if (totalRepeats <= 0 || totalRepeats > 10000)
                return EdgeKind.None;

            // Each selector field is filled on first use, then every column is projected from the
            // same records list in the same order. This keeps the arrays aligned by index.
            if (lineDescriptorSelector == null)
                lineDescriptorSelector = GetLineStart;
            ArenaPoint[] starts = records.Select(lineDescriptorSelector).ToArray();
            if (lineOffsetSelector == null)
                lineOffsetSelector = GetLineWidth;
            float[] directions = records.Select(lineOffsetSelector).ToArray();
            if (linePitchSelector == null)
                linePitchSelector = GetLineHeight;
            float[] pitches = records.Select(linePitchSelector).ToArray();
            if (penThicknessSelector == null)
                penThicknessSelector = GetLineStyleIndex;
            ushort[] thicknesses = records.Select(penThicknessSelector).ToArray();
            if (dashStyleSelector == null)
                dashStyleSelector = GetLineEndIndex;
            ushort[] dashStyles = records.Select(dashStyleSelector).ToArray();
            if (penColorSelector == null)
                penColorSelector = GetLineFlagIndex;
            ushort[] colors = records.Select(penColorSelector).ToArray();

            var header = new LinesRecord();
            header.Point = ToArenaPoint(origin);
            // The record count is narrowed to a byte, so Mode carries the number of entries in
            // each array that follows.
            header.Mode = (byte)records.Count;
            // Write order is the header, then the arrays in the order projected above.
            Write(writer2, header);
            Write(writer2, starts);
            Write(writer2, directions);
            Write(writer2, pitches);
            Write(writer2, thicknesses);
            Write(writer2, dashStyles);
            Write(writer2, colors);
            return EdgeKind.Quad;
        }

        /// <summary>
        /// Returns the iterator's ActualLayer unchanged; the two accessors below do the same for
        /// the user layers.
        /// </summary>
        private static uint? GetActualLayer(ElementIterator itr)
        {
            return itr.ActualLayer;
        }

        private static uint? GetActualUserLayer0(ElementIterator itr)
        {
            return itr.ActualUserLayer0;
        }

        private static uint? GetActualUserLayer1(ElementIterator itr)
        {
            return itr.ActualUserLayer1;
        }

        /// <summary>
        /// Pairs an ElementId with an integer index; the two accessors below read each part back.
        /// </summary>
        private static IndexedItem<ElementId, int> CreateIndexedItem(ElementId cid, int idx)
        {
            return new IndexedItem<ElementId, int>(cid, idx);
        }

        private static ElementId GetItemId(IndexedItem<ElementId, int> itm)
        {
            return itm.Item;
        }

        private static int GetItemIndex(IndexedItem<ElementId, int> itm)
        {
            return itm.Index;
        }

        /// <summary>
        /// Narrows the ElementId to a byte through its explicit conversion.
        /// </summary>
        private static byte GetElementIdByte(ElementId cid)
        {
            return (byte)cid;
        }

        /// <summary>
        /// Null test for materials, used before asking a material for its image keys.
        /// </summary>
        private static bool HasMaterial(Material mtr)
        {
            return mtr != null;
        }

        private static IEnumerable<uint> GetMaterialImageKeys(Material mtr)
        {
            return mtr.GetImageKeys();
        }

        /// <summary>
        /// Yields null when the runner's current element is not an Image2DElement, which HasImage
        /// then filters out.
        /// </summary>
        private static Image2DElement AsImageElement(ElementOperationRunner elm)
        {
            return elm.CurrentElement as Image2DElement;
        }

        private static bool HasImage(Image2DElement elm)
        {
            return elm != null;
        }

        private static BitmapSource GetImageSource(Image2DElement elm)
        {
            return elm.Image;
        }

        private static uint GetUintItemKey(IndexedItem<uint, int> item)
        {
            return item.Item;
        }

        private static int GetUintItemIndex(IndexedItem<uint, int> item)
        {
            return item.Index;
        }

        private static int GetIntItemKey(IndexedItem<int, int> item)
        {
            return item.Item;
        }

        private static int GetIntItemIndex(IndexedItem<int, int> item)
        {
            return item.Index;
        }

        /// <summary>
        /// Both this predicate and PairHasBytes keep only pairs that carry a byte array.
        /// </summary>
        private static bool PairHasData(KeyValuePair<int, byte[]> pair)
        {
            return pair.Value != null;
        }

        private static bool PairHasBytes(KeyValuePair<int, byte[]> pair)
        {
            return pair.Value != null;
        }

        private static int GetPairKey(KeyValuePair<int, byte[]> item)
        {
            return item.Key;
        }

        private static byte[] GetPairValue(KeyValuePair<int, byte[]> item)
        {
            return item.Value;
        }

        /// <summary>
        /// Keeps the pair's key and stores idx narrowed to ushort, so an index must stay within 0
        /// to 65535 to keep its value.
        /// </summary>
        private static IndexedItem<int, ushort> CreateIndexedPair(KeyValuePair<int, byte[]> pair, int idx)
        {
            return new IndexedItem<int, ushort>(pair.Key, (ushort)idx);
        }

        private static int GetIndexedPairKey(IndexedItem<int, ushort> item)
        {
            return item.Item;
        }

        private static ushort GetIndexedPairIndex(IndexedItem<int, ushort> item)
        {
            return item.Index;
        }

        private static byte[] GetPairBytes(KeyValuePair<int, byte[]> pair)
        {
            return pair.Value;
        }

        /// <summary>
        /// Reads the layer from the current element's header.
        /// </summary>
        private static uint GetElementLayer(ElementOperationRunner elm)
        {
            return elm.CurrentElement.Header.Layer;
        }

        /// <summary>
        /// Builds the layer info from the layer value and the current Model; HasLayer then filters
        /// out null results.
        /// </summary>
        private LayerInfo GetLayer(uint lay)
        {
            return LayerInfo.Build(lay, Model);
        }

        private static bool HasLayer(LayerInfo lay)
        {
            return lay != null;
        }
    }
}
