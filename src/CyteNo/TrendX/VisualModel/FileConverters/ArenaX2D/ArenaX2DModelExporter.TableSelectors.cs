using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
    /// <summary>
    /// Exports a model into A2D.
    /// </summary>
    public sealed partial class ArenaX2DModelExporter
    {
        /// <summary>
        /// Layer ID.
        /// </summary>
        private static uint LayerId(LayerInfo lay)
        {
            return lay.layerId;
        }

        /// <summary>
        /// Layer ID + index.
        /// </summary>
        private static KeyIndexPair<uint, int> CreateLayerEntry(LayerInfo lay, int idx)
        {
            return new KeyIndexPair<uint, int>(lay.layerId, idx);
        }

        /// <summary>
        /// Gets item key.
        /// </summary>
        private static uint GetEntryKey(KeyIndexPair<uint, int> itm)
        {
            return itm.b_;
        }

        /// <summary>
        /// Gets item ID.
        /// </summary>
        private static ushort GetEntryIndex(KeyIndexPair<uint, int> itm)
        {
            // The int index is narrowed to ushort; an index of 65536 or more wraps, so a table
            // must stay below 65536 entries.
            return (ushort)itm.c_;
        }

        /// <summary>
        /// Gets an item set from a layer set, if any.
        /// </summary>
        private ItemSet ResolveSet(LayerSet set)
        {
            // May yield null; HasSet is the check callers use before reading indices or name.
            return ItemSet.CreateFromLayerSet(set, context);
        }

        /// <summary>
        /// Checks whether a set is valid.
        /// </summary>
        private static bool HasSet(ItemSet set)
        {
            return set != null;
        }

        /// <summary>
        /// Creates a set with a single layer from a layer.
        /// </summary>
        private static ItemSet CreateSingleSet(LayerInfo lyr, int idx)
        {
            // The single index is narrowed to ushort the same way, so idx must be below 65536 to
            // stay distinct.
            return ItemSet.CreateFromIndices(lyr.label, new ushort[] { (ushort)idx });
        }

        /// <summary>
        /// Gets layer IDs.
        /// </summary>
        private static IEnumerable<ushort> GetSetIndices(ItemSet set)
        {
            // Assumes a non-null set; pass only sets that passed HasSet.
            return set.indices;
        }

        /// <summary>
        /// Gets layer ID.
        /// </summary>
        private static ushort ToIndex(int id)
        {
            // Narrowing from int drops the high bits; ids outside 0..65535 wrap around.
            return (ushort)id;
        }

        /// <summary>
        /// Gets layer IDs.
        /// </summary>
        private static IEnumerable<ushort> GetSetValues(ItemSet set)
        {
            // Returns the same indices as GetSetIndices.
            return set.indices;
        }

        /// <summary>
        /// Gets set name.
        /// </summary>
        private static string GetSetName(ItemSet set)
        {
            return set.name;
        }

        /// <summary>
        /// Gets the optional layer name.
        /// </summary>
        private static string GetLayerName(LayerInfo lay)
        {
            return lay.label;
        }

        /// <summary>
        /// Check name is not null.
        /// </summary>
        private static bool HasName(string nam)
        {
            // Only null counts as missing; an empty name is still accepted.
            return nam != null;
        }

        /// <summary>
        /// Name + ID.
        /// </summary>
        private static DualKey<string, int> CreateNameEntry(string nam, int idx)
        {
            return new DualKey<string, int>(nam, idx);
        }

        /// <summary>
        /// Gets name.
        /// </summary>
        private static string GetNameEntryName(DualKey<string, int> itm)
        {
            return itm.First;
        }

        /// <summary>
        /// Gets ID.
        /// </summary>
        private static ushort GetNameEntryIndex(DualKey<string, int> itm)
        {
            // Narrowing to ushort; the index must stay below 65536 or it wraps.
            return (ushort)itm.Second;
        }

        /// <summary>
        /// Gets ID.
        /// </summary>
        private static ushort GetNameIndexValue(KeyValuePair<string, ushort> pair)
        {
            return pair.Value;
        }

        /// <summary>
        /// Gets name.
        /// </summary>
        private static string GetNameIndexKey(KeyValuePair<string, ushort> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Is valid.
        /// </summary>
        private static bool HasMaterial2(Material mtr)
        {
            // Null material means no pen colors to collect; GetPenColorList must not be called for
            // it.
            return mtr != null;
        }

        /// <summary>
        /// Gets pen colors.
        /// </summary>
        private static IEnumerable<uint> GetPenColorList(Material mtr)
        {
            return mtr.GetPenColors();
        }

        /// <summary>
        /// Is not transparent.
        /// </summary>
        private static bool HasVisibleColor(DualValue<uint, uint> item)
        {
            // An entry counts as visible when the top byte of its second value is nonzero;
            // 0x00FFFFFF is skipped, 0x01000000 is kept.
            return (item.Second & 0xFF000000u) != 0u;
        }

        /// <summary>
        /// First value.
        /// </summary>
        private static uint GetColorEntryValue(DualValue<uint, uint> item)
        {
            return item.First;
        }

        /// <summary>
        /// Second value.
        /// </summary>
        private static uint GetColorEntryKey(DualValue<uint, uint> item)
        {
            return item.Second;
        }

        /// <summary>
        /// Value + ID.
        /// </summary>
        private static DualCell<uint, int> CreateSymbolKeyIndex(uint col, int idx)
        {
            return new DualCell<uint, int>(col, idx);
        }

        /// <summary>
        /// Gets item value.
        /// </summary>
        private static uint GetSymbolKey(DualCell<uint, int> item)
        {
            return item.First;
        }

        /// <summary>
        /// Gets item ID.
        /// </summary>
        private static ushort GetSymbolIndex(DualCell<uint, int> item)
        {
            // Narrowing to ushort; symbol indices of 65536 or more wrap.
            return (ushort)item.Second;
        }

        /// <summary>
        /// Gets key.
        /// </summary>
        private static uint GetColorPairKey(KeyValuePair<uint, uint> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Gets ID.
        /// </summary>
        private static ushort GetIndexPairValue(KeyValuePair<uint, ushort> pair)
        {
            return pair.Value;
        }

        /// <summary>
        /// Gets color value.
        /// </summary>
        private static uint GetIndexPairKey(KeyValuePair<uint, ushort> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Checks whether a material is valid.
        /// </summary>
        private static bool HasPenDashes(Material mtr)
        {
            // Guards GetPenDashStyleList, which reads from the material.
            return mtr != null;
        }

        /// <summary>
        /// Gets pen dash styles.
        /// </summary>
        private static IEnumerable<uint> GetPenDashStyleList(Material mtr)
        {
            return mtr.GetPenDashStyles();
        }

        /// <summary>
        /// Is dash style valid.
        /// </summary>
        private static bool HasDashStyle(DualTag<uint, DashPattern> item)
        {
            // Entries whose pattern is null are skipped, so later pattern reads can assume a
            // non-null pattern.
            return item.Second != null;
        }

        /// <summary>
        /// Gets key.
        /// </summary>
        private static uint GetDashEntryKey(DualTag<uint, DashPattern> item)
        {
            return item.First;
        }

        /// <summary>
        /// Gets pattern.
        /// </summary>
        private static DashPattern GetDashEntryStyle(DualTag<uint, DashPattern> item)
        {
            return item.Second;
        }

        /// <summary>
        /// Pattern + ID.
        /// </summary>
        private static DualNode<DashPattern, int> CreateDashIndex(DashPattern dsh, int idx)
        {
            return new DualNode<DashPattern, int>(dsh, idx);
        }

        /// <summary>
        /// Gets dash pattern.
        /// </summary>
        private static DashPattern GetDashIndexStyle(DualNode<DashPattern, int> item)
        {
            return item.First;
        }

        /// <summary>
        /// Gets dash ID.
        /// </summary>
        private static ushort GetDashIndexValue(DualNode<DashPattern, int> item)
        {
            // Narrowing to ushort; dash indices of 65536 or more wrap.
            return (ushort)item.Second;
        }

        /// <summary>
        /// Gets key.
        /// </summary>
        private static uint GetDashPairKey(KeyValuePair<uint, DashPattern> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Gets item ID.
        /// </summary>
        private static ushort GetDashPairValue(KeyValuePair<DashPattern, ushort> pair)
        {
            return pair.Value;
        }

        /// <summary>
        /// Gets pattern.
        /// </summary>
        private static DashPattern GetDashPairStyle(KeyValuePair<DashPattern, ushort> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Gets thickness.
        /// </summary>
        private static float GetDashScale(DashPattern dsh)
        {
            return dsh.thickness;
        }

        /// <summary>
        /// Gets size.
        /// </summary>
        private static byte GetDashFlags(DashPattern dsh)
        {
            return dsh.patternLength;
        }

        /// <summary>
        /// Gets data.
        /// </summary>
        private static byte[] GetDashPattern(DashPattern dsh)
        {
            return dsh.bits;
        }

        /// <summary>
        /// Checks whether a material is valid.
        /// </summary>
        private static bool HasPenThicknesses(Material mtr)
        {
            // Guards GetThicknessValues, which reads from the material.
            return mtr != null;
        }

        /// <summary>
        /// Gets pen thicknesses.
        /// </summary>
        private static IEnumerable<uint> GetThicknessValues(Material mtr)
        {
            return mtr.GetPenThicknesses();
        }

        /// <summary>
        /// Is defined.
        /// </summary>
        private static bool HasThickness(DualBox<uint, float> item)
        {
            // A thickness of exactly 0 is treated as undefined and filtered out; negative or tiny
            // nonzero values still pass.
            return item.Second != 0f;
        }

        /// <summary>
        /// Gets key.
        /// </summary>
        private static uint GetThicknessKey(DualBox<uint, float> item)
        {
            return item.First;
        }

        /// <summary>
        /// Value.
        /// </summary>
        private static float GetThicknessEntryValue(DualBox<uint, float> item)
        {
            return item.Second;
        }

        /// <summary>
        /// Thickness + ID.
        /// </summary>
        private static DualPoint<float, int> CreateThicknessIndex(float tck, int idx)
        {
            return new DualPoint<float, int>(tck, idx);
        }

        /// <summary>
        /// Gets item thickness.
        /// </summary>
        private static float GetThicknessIndexValue(DualPoint<float, int> item)
        {
            return item.First;
        }

        /// <summary>
        /// Gets item ID.
        /// </summary>
        private static ushort GetThicknessIndex(DualPoint<float, int> item)
        {
            // Narrowing to ushort; thickness indices of 65536 or more wrap.
            return (ushort)item.Second;
        }

        /// <summary>
        /// Gets key.
        /// </summary>
        private static uint GetThicknessPairKey(KeyValuePair<uint, float> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Gets pen thickness ID.
        /// </summary>
        private static ushort GetThicknessPairIndex(KeyValuePair<float, ushort> pair)
        {
            return pair.Value;
        }

        /// <summary>
        /// Gets pen thickness.
        /// </summary>
        private static float GetThicknessPairValue(KeyValuePair<float, ushort> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Gets element.
        /// </summary>
        private static Symbol2DElement AsSymbolElement(ElementOperationRunner elm)
        {
            // Yields null when the current element is not a Symbol2DElement; guard with
            // HasSymbolElement before reading Key.
            return elm.CurrentElement as Symbol2DElement;
        }

        /// <summary>
        /// Is not null.
        /// </summary>
        private static bool HasSymbolElement(Symbol2DElement elm)
        {
            return elm != null;
        }

        /// <summary>
        /// Gets symbol key.
        /// </summary>
        private static uint GetSymbolElementKey(Symbol2DElement elm)
        {
            return elm.Key;
        }

        /// <summary>
        /// Checks material.
        /// </summary>
        private static bool HasSymbolKeys(Material mtr)
        {
            // Guards GetSymbolKeyList, which reads from the material.
            return mtr != null;
        }

        /// <summary>
        /// Gets symbol keys.
        /// </summary>
        private static IEnumerable<uint> GetSymbolKeyList(Material mtr)
        {
            return mtr.GetSymbolKeys();
        }

        /// <summary>
        /// Key + ID.
        /// </summary>
        private static KeyIndexPair<uint, int> CreateKeyEntry(uint key, int idx)
        {
            return new KeyIndexPair<uint, int>(key, idx);
        }

        /// <summary>
        /// Gets item key.
        /// </summary>
        private static uint GetKeyEntryKey(KeyIndexPair<uint, int> item)
        {
            return item.b_;
        }

        /// <summary>
        /// Gets item ID.
        /// </summary>
        private static ushort GetKeyEntryIndex(KeyIndexPair<uint, int> item)
        {
            // Narrowing to ushort; key indices of 65536 or more wrap.
            return (ushort)item.c_;
        }

        /// <summary>
        /// Gets ID.
        /// </summary>
        private static ushort GetKeyPairIndex(KeyValuePair<uint, ushort> pair)
        {
            return pair.Value;
        }

        /// <summary>
        /// Gets key.
        /// </summary>
        private static uint GetKeyPairKey(KeyValuePair<uint, ushort> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Gets size.
        /// </summary>
        private static ArenaPoint ToSize2(Vector2 siz)
        {
            return ToArenaPoint(siz);
        }

        /// <summary>
        /// Gets valid char.
        /// </summary>
        private static int ClampGlyphChar(int chr)
        {
            // Code points above 0xFFFF cannot fit in one UTF-16 char, so they become 0x25A0;
            // values up to 0xFFFF pass through unchanged, including 0 and negatives.
            return (chr > 0xFFFF) ? 0x25A0 : chr;
        }

        /// <summary>
        /// Gets char.
        /// </summary>
        private static char ToChar(int chr)
        {
            // Cast is lossless only after ClampGlyphChar has capped the value at 0xFFFF; a larger
            // value would silently keep only its low 16 bits.
            return (char)chr;
        }

        /// <summary>
        /// Gets text.
        /// </summary>
        private static int GetGlyphChar(TextUtility.Glyph glyph)
        {
            return glyph.Char;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        private static string JoinGlyphs(TextUtility.Glyph[] glp)
        {
            // Passes null as the second argument to ConvertToString.
            return GlyphsToText(glp, null);
        }

        /// <summary>
        /// Check text is not null.
        /// </summary>
        private static bool HasText(string txt)
        {
            // Only null is rejected; empty text still gets an entry.
            return txt != null;
        }

        /// <summary>
        /// Text + ID.
        /// </summary>
        private static DualSpan<string, int> CreateNameIndex(string txt, int idx)
        {
            return new DualSpan<string, int>(txt, idx);
        }

        /// <summary>
        /// Gets text.
        /// </summary>
        private static string GetNameIndexName(DualSpan<string, int> item)
        {
            return item.First;
        }

        /// <summary>
        /// Gets item ID.
        /// </summary>
        private static ushort GetNameIndexNumber(DualSpan<string, int> item)
        {
            // Narrowing to ushort; name indices of 65536 or more wrap.
            return (ushort)item.Second;
        }

        /// <summary>
        /// Gets ID.
        /// </summary>
        private static ushort GetNamePairIndex(KeyValuePair<string, ushort> pair)
        {
            return pair.Value;
        }

        /// <summary>
        /// Gets text.
        /// </summary>
        private static string GetNamePairKey(KeyValuePair<string, ushort> pair)
        {
            return pair.Key;
        }

        /// <summary>
        /// Size.
        /// </summary>
        private static ArenaPoint ToPointA(Vector2 pnt)
        {
            // ToPointA to ToPointE and ToSize2 all apply the same size conversion, so positions
            // and sizes are converted alike.
            return ToArenaPoint(pnt);
        }

        /// <summary>
        /// Point.
        /// </summary>
        private static ArenaPoint ToPointB(Vector2 pnt)
        {
            return ToArenaPoint(pnt);
        }

        /// <summary>
        /// Is not null.
        /// </summary>
        private static bool HasPen(Material mtr)
        {
            return mtr != null;
        }

        /// <summary>
        /// Gets size of underlying text rectangle.
        /// </summary>
        private static ArenaPoint GetRowSize(MultilineTextUtility.RowSource row)
        {
            // Uses the size of the row's text rectangle, not its position.
            return ToArenaPoint(row.TextRect.Size);
        }

        /// <summary>
        /// Gets size.
        /// </summary>
        private static ArenaPoint ToPointC(Vector2 pnt)
        {
            return ToArenaPoint(pnt);
        }

        /// <summary>
        /// Gets position.
        /// </summary>
        private static ArenaPoint ToPointD(Vector2 pnt)
        {
            return ToArenaPoint(pnt);
        }

        /// <summary>
        /// Gets position.
        /// </summary>
        private static ArenaPoint GetCurvePosition(PolyCurvePoint2D pnt)
        {
            // Position and type come from the same curve point, so index i in the point array and
            // the type array must refer to one point.
            return ToArenaPoint(pnt.Position);
        }

        /// <summary>
        /// Gets type.
        /// </summary>
        private static byte GetCurveType(PolyCurvePoint2D pnt)
        {
            // Each point type is reduced to one byte for the type array that parallels the points.
            return ConvertPointType(pnt.Type);
        }

        /// <summary>
        /// Gets collection.
        /// </summary>
        private static IEnumerable<ArenaPoint> AsPointSequence(ArenaPoint[] pnts)
        {
            return pnts;
        }

        /// <summary>
        /// Gets collection.
        /// </summary>
        private static IEnumerable<byte> AsTypeSequence(byte[] typs)
        {
            return typs;
        }

        /// <summary>
        /// Gets count.
        /// </summary>
        private static ushort GetPointCount(ArenaPoint[] pnts)
        {
            // The count is stored in 16 bits, so an array of 65536 points would be written as a
            // count of 0.
            return (ushort)pnts.Length;
        }

        /// <summary>
        /// Checks color.
        /// </summary>
        private static bool IsNoneIndex(ushort col)
        {
            // 0xFFFF is the no-index value; it is also returned by GetNoneIndex and tested by
            // IsNoneValue, so all three must keep the same constant.
            return col == 0xFFFF;
        }

        /// <summary>
        /// Pos.
        /// </summary>
        private static ArenaPoint ToPointE(Vector2 pnt)
        {
            return ToArenaPoint(pnt);
        }

        /// <summary>
        /// Is not transparent.
        /// </summary>
        private static bool HasCellContent(Table2DElement.CellItem cel)
        {
            // A cell is kept when its background has a nonzero top byte or its text is neither
            // null nor empty; an empty cell with a zero top byte is dropped.
            return ((cel.Cell.BackgroundColor & 0xFF000000u) != 0u)
                || (!string.IsNullOrEmpty(cel.Cell.Text));
        }

        /// <summary>
        /// Gets background.
        /// </summary>
        private static uint GetCellBackground(Table2DElement.CellItem cel)
        {
            return cel.Cell.BackgroundColor;
        }

        /// <summary>
        /// Color if not transparent, otherwise 0.
        /// </summary>
        private static uint NormalizeColor(uint col)
        {
            // Any color whose top byte is zero collapses to 0, so IsZeroColor later treats every
            // such color alike whatever its low 24 bits.
            return ((col & 0xFF000000u) != 0u) ? col : 0u;
        }

        /// <summary>
        /// Gets rectangle size.
        /// </summary>
        private static ArenaPoint GetRectSize(RotatedRect2D curRct)
        {
            // Only the size of the rotated rectangle is converted here.
            return ToArenaPoint(curRct.Size);
        }

        /// <summary>
        /// No ID.
        /// </summary>
        private static ushort GetNoneIndex(Table2DElement.CellItem cel)
        {
            // The cell argument is ignored; every cell maps to the no-index value 0xFFFF.
            return 0xFFFF;
        }

        /// <summary>
        /// 0.
        /// </summary>
        private static bool IsZeroColor(uint col)
        {
            return col == 0u;
        }

        /// <summary>
        /// No ID.
        /// </summary>
        private static bool IsNoneValue(ushort txt)
        {
            // Same no-index test as IsNoneIndex; keep the two constants equal.
            return txt == 0xFFFF;
        }

        /// <summary>
        /// Height.
        /// </summary>
        private static float ToFloatHeight(double hei)
        {
            // Height and width go through the same coordinate conversion into float.
            return ToFloat(hei);
        }

        /// <summary>
        /// Width.
        /// </summary>
        private static float ToFloatWidth(double wid)
        {
            return ToFloat(wid);
        }

        /// <summary>
        /// Column index.
        /// </summary>
        private static ushort GetCellColumn(Table2DElement.CellItem cel)
        {
            // The column index is narrowed to 16 bits and wraps past 65535.
            return (ushort)cel.IndexX;
        }

        /// <summary>
        /// Row index.
        /// </summary>
        private static ushort GetCellRow(Table2DElement.CellItem cel)
        {
            // The row index is narrowed to 16 bits and wraps past 65535.
            return (ushort)cel.IndexY;
        }

        /// <summary>
        /// Gets cell alignment.
        /// </summary>
        private static byte GetCellAlignment(Table2DElement.CellItem cel)
        {
            // The converted alignment is cut to one byte, so it must lie in 0..255.
            return (byte)ToTextAlignmentCode(cel.Cell.Alignment);
        }

        /// <summary>
        /// Is visible.
        /// </summary>
        private bool HasLinePen(Lines2DMaterial.Line lin)
        {
            // The line counts as drawn only when its pen color resolves to an index other than
            // 0xFFFF, the value used here for no index.
            return ResolveColorIndex(lin.PenColor, null) != 0xFFFF;
        }

        /// <summary>
        /// Gets start point.
        /// </summary>
        private static ArenaPoint GetLineStart(LineRecord lin)
        {
            // The start point is already an ArenaPoint, so no further conversion is applied.
            return lin.source;
        }

        /// <summary>
        /// Gets first value.
        /// </summary>
        private static float GetLineWidth(LineRecord lin)
        {
            // x2 is returned as the first value.
            return lin.x2;
        }

        /// <summary>
        /// Gets second value.
        /// </summary>
        private static float GetLineHeight(LineRecord lin)
        {
            // y2 is returned as the second value.
            return lin.y2;
        }

        /// <summary>
        /// Gets first index.
        /// </summary>
        private static ushort GetLineStyleIndex(LineRecord lin)
        {
            // The three index fields are read unchanged.
            return lin.index0;
        }

        /// <summary>
        /// Gets second index.
        /// </summary>
        private static ushort GetLineEndIndex(LineRecord lin)
        {
            return lin.index1;
        }

        /// <summary>
        /// Gets third index.
        /// </summary>
        private static ushort GetLineFlagIndex(LineRecord lin)
        {
            return lin.index2;
        }
    }
}
