/*
 * Builds and writes an exporter's layer, layer-set, name and color tables to writer3. BuildTables
 * gathers layers from the section's elements, groups their indices into sets and assigns each set
 * and layer a slot in a shared name table; WriteFile then writes a header, per-set ranges,
 * per-layer records, the flat index list and an offset-prefixed string table. BuildColorTable
 * collects pen and material colors into a palette that WritePalette writes, and it fills
 * penColorIndices, which ResolveColorIndex reads afterwards. Both resolvers return UInt16.MaxValue
 * for an invisible material frame.
 */
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
    using System;
    using System.Linq;
    using System.IO;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using CyteNo.TrendX.Framework;
    using CyteNo.TrendX.VisualModel.Base2D;

    public sealed partial class ArenaX2DModelExporter
    {
        private void BuildTables(out ItemSet[] sets, out LayerInfo[] layers, out UInt16[] setIndices, out String[] names)
        {
            const String lay = "淺淾滈滅滐";
            var one = new SectionElements(Section, false);
            // Layers are deduplicated by element layer before LayerInfo is built, so each layer
            // appears once, sorted by LayerId; a layer's position in this array is the index that
            // the sets hold.
            layers = one.Select(GetElementLayer).Distinct().Select(id => LayerInfo.Build(id, Model)).Where(HasLayer).OrderBy(LayerId).ToArray();
            if (layers.Length > 1023)
            {
                ReportError(lay, null);
            }
            Dictionary<UInt32, UInt16> measured = layers.Select(CreateLayerEntry).ToDictionary(GetEntryKey, GetEntryIndex);
            // The context built here from the layer entries is passed to every
            // ItemSet.CreateFromLayerSet call below, so it must be set before sets are made.
            context = new ColorIndexMap(measured);

            sets = Model.LayerSets.Select(set => ItemSet.CreateFromLayerSet(set, context)).Where(HasSet).ToArray();
            if (sets.Length == 0)
            {
                // With no usable model layer sets, each layer gets a set of its own.
                sets = layers.Select(CreateSingleSet).ToArray();
            }
            setIndices = sets.SelectMany(GetSetIndices).ToArray();

            // Any layer index that no set refers to goes into one extra set, so every layer
            // belongs to some set; with layers 0 to 3 and sets holding 0 and 2, the extra set
            // holds 1 and 3.
            UInt16[] unassigned = Enumerable.Range(0, layers.Length).Select(ToIndex).Except(setIndices).ToArray();
            ItemSet rest = ItemSet.CreateFromIndices(lay, unassigned);
            if (rest != null)
            {
                sets = EnumerableUtility.Append(sets, rest).ToArray();
                // The flat index list is rebuilt so that it also covers the added set.
                setIndices = sets.SelectMany(GetSetValues).ToArray();
            }

            if (sets.Length > 1023 || ((Array)setIndices).LongLength > UInt32.MaxValue)
            {
                ReportError(lay, null);
            }

            // Set names and layer names share one table; duplicates collapse to one entry and
            // names rejected by HasName are left out.
            var datapropset = sets.Select(GetSetName).Concat(layers.Select(GetLayerName)).Where(HasName).Distinct().Select(CreateNameEntry).ToDictionary(GetNameEntryName, GetNameEntryIndex);
            if (datapropset.Count > 65535 - 1)
            {
                ReportError(lay, null);
            }
            foreach (var set in sets)
            {
                // Each set and layer stores the index of its name in the shared table, which
                // WriteFile later writes into its records.
                set.unassignedIndex = datapropset[set.name];
            }
            foreach (var layer in layers)
            {
                layer.NoIndex = datapropset[layer.label];
            }

            // Names are ordered by their assigned index, so array position matches the stored name
            // indices.
            names = datapropset.OrderBy(GetNameIndexValue).Select(GetNameIndexKey).ToArray();
        }

        private void WriteFile()
        {
            ItemSet[] sets;
            LayerInfo[] layers;
            UInt16[] setIndices;
            String[] names;
            BuildTables(out sets, out layers, out setIndices, out names);

            var mmm = default(FileHeader2);
            mmm.Vertex = (UInt16)sets.Length;
            mmm.Face = (UInt16)layers.Length;
            mmm.Id = (UInt32)setIndices.Length;
            mmm.Kind = (UInt16)names.Length;
            // Header counts are cast to 16 bits, which the limit checks in BuildTables keep in
            // range.
            Write<FileHeader2>(writer3, mmm);

            UInt32 dum = 0;
            foreach (var set in sets)
            {
                UInt16 count = (UInt16)set.indices.Length;
                var op = default(ItemRange);
                op.Row = set.unassignedIndex;
                // Id is the running offset of this set's first entry in the flat index list; sets
                // with 3 and 2 indices get offsets 0 and 3.
                op.Id = dum;
                op.Column = count;
                Write<ItemRange>(writer3, op);
                dum += count;
            }
            foreach (var layer in layers)
            {
                var record = default(ClassRecord);
                record.Id = layer.NoIndex;
                record.Kind = layer.visibility;
                Write<ClassRecord>(writer3, record);
            }
            Write<UInt16>(writer3, setIndices);
            writer3.Flush();
            // Flushing first makes BaseStream.Position include buffered bytes; this position marks
            // where the string offset table will go.
            long position = writer3.BaseStream.Position;
            Int32 val = names.Length;
            Int32 num3 = Marshal.SizeOf(typeof(UInt32));
            // Space for one UInt32 per name is skipped now and filled once the string sizes are
            // known.
            writer3.Seek(num3 * val, SeekOrigin.Current);

            UInt32[] bbbn = new UInt32[val];
            Int32 num5 = 0;
            UInt32 num6 = 0;
            foreach (var name in names)
            {
                num6 += WriteString(name);
                // Each entry is the running total of WriteString results, so it marks where a
                // string ends; results of 2 and 3 give entries 2 and 5.
                bbbn[num5++] = num6;
            }
            writer3.Flush();
            long num8 = writer3.BaseStream.Position;
            // The writer goes back to fill the reserved table and then returns to the end so later
            // writes follow the strings; the Int32 casts limit both positions to Int32 range.
            writer3.Seek((Int32)position, SeekOrigin.Begin);
            Write<UInt32>(writer3, bbbn);
            writer3.Seek((Int32)num8, SeekOrigin.Begin);
        }

        /// <summary>
        /// Reads penColorIndices, so BuildColorTable must run first; a color absent from the table
        /// gives UInt16.MaxValue once isPrepared is set and 0 before.
        /// </summary>
        private UInt16 ResolveColorIndex(UInt32 color, Material material)
        {
            if (material != null && !material.FrameIsVisible)
            {
                return UInt16.MaxValue;
            }
            UInt16 crt;
            if (penColorIndices.TryGetValue(color, out crt))
            {
                return crt;
            }
            if (isPrepared)
            {
                return UInt16.MaxValue;
            }
            return 0;
        }

        private void BuildColorTable(out UInt32[] colors)
        {
            var mapper = new ColorMapper();
            mapper.exporter = this;
            // The default uniform color is used unless the model has a ModelExtension2D, whose
            // UniformColor replaces it.
            mapper.defaultColor = ColorType.ToArgb(ModelExtension2D.DefaultUniformColor);
            ModelExtension2D hkg = Model.GetExtension<ModelExtension2D>();
            if (hkg != null)
            {
                mapper.defaultColor = ColorType.ToArgb(hkg.UniformColor);
            }

            mapper.usedColors = new HashSet<UInt32>();
            List<Material> fat = new List<Material>();
            var retut = new GetPensElementOperation(null, null, mapper.usedColors, false);
            var muet = new GetMaterial2DElementOperation(fat, false);
            mapper.penColorOperation = new GetFontElementOperation();
            var b = new ActionElementOperation(false, false, false, mapper.TryApplyPenColor);
            var one = new SectionElements(Section, true);

            // Three separate passes run over all elements: pen colors are gathered first, then
            // materials, then TryApplyPenColor on each element.
            foreach (ElementOperationRunner runner in one)
            {
                runner.Run(retut, false);
            }
            foreach (ElementOperationRunner runner in one)
            {
                runner.Run(muet, false);
            }
            foreach (ElementOperationRunner runner in one)
            {
                runner.Run(b, false);
            }

            var a = fat.Where(HasMaterial2).SelectMany(GetPenColorList);
            mapper.usedColors.UnionWith(a);
            mapper.colorSelector = mapper.GetPenColor;

            // ToDictionary throws if two selected colors give the same key; only colors passing
            // HasVisibleColor are kept.
            Dictionary<UInt32, UInt32> colorMap = mapper.usedColors.Select(mapper.SelectColor).Where(HasVisibleColor).ToDictionary(GetColorEntryValue, GetColorEntryKey);
            mapper.colorIndices = colorMap.Values.Distinct().Select(CreateSymbolKeyIndex).ToDictionary(GetSymbolKey, GetSymbolIndex);
            // Up to 1023 distinct palette entries are accepted before an error is reported.
            if (mapper.colorIndices.Count > 1024 - 1)
            {
                ReportError("淺淾滈滅滐", null);
            }

            penColorIndices = colorMap.ToDictionary(GetColorPairKey, mapper.GetColorIndex);
            // The palette is ordered by assigned index, so an index found in penColorIndices
            // matches a position in this array.
            colors = mapper.colorIndices.OrderBy(GetIndexPairValue).Select(GetIndexPairKey).ToArray();
        }

        private void WritePalette()
        {
            UInt32[] color;
            BuildColorTable(out color);
            var cons = default(IndexRecord);
            cons.Index = (UInt16)color.Length;
            // The palette is written as its entry count followed by the colors.
            Write<IndexRecord>(writer3, cons);
            Write<UInt32>(writer3, color);
        }

        /// <summary>
        /// Unlike ResolveColorIndex, any color absent from diagramPenIndicesDictionary gives
        /// UInt16.MaxValue, whatever the preparation state.
        /// </summary>
        private UInt16 ResolveColorIndexFromCache(UInt32 color, Material material)
        {
            if (material != null && !material.FrameIsVisible)
            {
                return UInt16.MaxValue;
            }
            UInt16 correct;
            if (diagramPenIndicesDictionary.TryGetValue(color, out correct))
            {
                return correct;
            }
            return UInt16.MaxValue;
        }
    }
}
