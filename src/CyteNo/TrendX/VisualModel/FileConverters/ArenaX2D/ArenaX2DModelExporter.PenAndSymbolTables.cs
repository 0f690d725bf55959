/*
 * Builds and writes the pen dash, pen width and symbol index tables for the export, each from a
 * set of ids gathered from the section's elements and their 2D materials. The dash and width
 * builders each collect ids in two passes over the elements, one with a pen operation and one with
 * a material operation, then merge in ids found on materials. They deduplicate the resulting
 * patterns or widths, give each distinct value an index, and keep an id-to-index dictionary in a
 * field for later lookups. The table builders must run before the matching index lookups, since
 * those read the dictionaries they fill.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using System.Windows;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
    public sealed partial class ArenaX2DModelExporter
    {
        /// <summary>
        /// Pens that share an equal pattern get one index: for example, three pens where two have
        /// the same dash pattern give two entries in the returned array, and both matching pens map
        /// to one index.
        /// </summary>
        private void BuildPenTable(out DashPattern[] patterns)
        {
            var mapper = new DashIndexMapper();
            mapper.exporter = this;
            var ids = new HashSet<uint>();
            var materialList = new List<Material>();
            // The id set goes in the second slot here, while the width builder passes it in the
            // first slot.
            var pensOperation = new GetPensElementOperation(null, ids, null, false);
            var materialOperation = new GetMaterial2DElementOperation(materialList, false);
            IEnumerable<ElementOperationRunner> elements = new SectionElements(Section, true);

            // Each pass takes a fresh enumerator from the same element sequence, so the pen pass
            // finishes before the material pass starts.
            using (var enumerator = elements.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current.Run(pensOperation, false);
            }

            using (var enumerator = elements.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current.Run(materialOperation, false);
            }

            ids.UnionWith(materialList.Where(HasPenDashes).SelectMany(GetPenDashStyleList));

            // Ids whose pattern fails HasDashStyle are dropped, so they get no entry in the pen
            // dictionary.
            var dictionary = ids
                .Select(pen => new DualTag<uint, DashPattern>(pen, DashPattern.FromDashStyle(Model, pen)))
                .Where(HasDashStyle)
                .ToDictionary(GetDashEntryKey, GetDashEntryStyle);
            mapper.dashIndices = dictionary.Values.Distinct()
                .Select(CreateDashIndex)
                .ToDictionary(GetDashIndexStyle, GetDashIndexValue);
            // Only a warning is reported here; the export goes on with the full table.
            if (mapper.dashIndices.Count > 1023)
            {
                ReportWarning(Module.DecryptString("ⲇ늉㭍鑏媑䶓⭕ᴧ랙흛䅝࿟䑡⹣ᵥ랧흩䅫࿭凯⥱■", 19), null);
            }

            diagramPenIndicesDictionary = dictionary.ToDictionary(GetDashPairKey, mapper.GetDashIndex);
            // Sorting by the assigned index makes the order of the returned array follow the index
            // values.
            patterns = mapper.dashIndices
                .OrderBy(GetDashPairValue)
                .Select(GetDashPairStyle)
                .ToArray();
        }

        private void WritePenData()
        {
            DashPattern[] patterns;
            BuildPenTable(out patterns);
            // Scales, flags and dash data are written as three separate runs, so a reader has to
            // take each run in this order.
            var scales = patterns.Select(GetDashScale).ToArray();
            var flags = patterns.Select(GetDashFlags).ToArray();
            var dashes = patterns.Select(GetDashPattern).ToArray();

            var header = default(PenTableHeader);
            // The count is cast to ushort, so a table with more than 65535 entries would wrap
            // here.
            header.First = (ushort)patterns.Length;
            Write<PenTableHeader>(writer3, header);
            Write<float>(writer3, scales);
            Write<byte>(writer3, flags);
            foreach (var dash in dashes)
            {
                Write<byte>(writer3, dash);
            }
        }

        /// <summary>
        /// Returns 65535 when the material's frame is hidden or the id has no entry. The lookup
        /// reads the width index dictionary, so BuildScaleTable must have run before this is
        /// called.
        /// </summary>
        private ushort GetPenIndex(uint penId, Material material)
        {
            if (material != null && !material.FrameIsVisible)
            {
                return 65535;
            }

            ushort index;
            if (diagramPenWidthIndicesDictionary.TryGetValue(penId, out index))
            {
                return index;
            }

            return 65535;
        }

        private void BuildScaleTable(out float[] scales)
        {
            var context = new ScaleIndexContext();
            context.exporter = this;
            var ids = new HashSet<uint>();
            var materialList = new List<Material>();
            var pensOperation = new GetPensElementOperation(ids, null, null, false);
            var materialOperation = new GetMaterial2DElementOperation(materialList, false);
            IEnumerable<ElementOperationRunner> elements = new SectionElements(Section, true);

            using (var enumerator = elements.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current.Run(pensOperation, false);
            }

            using (var enumerator = elements.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current.Run(materialOperation, false);
            }

            ids.UnionWith(materialList.Where(HasPenThicknesses).SelectMany(GetThicknessValues));
            // Stores the reciprocal of the root scale on the context before the ids are mapped: a
            // root scale of 2 gives 0.5.
            context.scale = 1d / Model.FigureMap.RootScale;
            context.thicknessSelector = context.GetThickness;

            // Ids whose thickness fails HasThickness get no index, so GetPenIndex returns 65535
            // for them.
            var dictionary = ids
                .Select(context.SelectThickness)
                .Where(HasThickness)
                .ToDictionary(GetThicknessKey, GetThicknessEntryValue);
            context.thicknessIndices = dictionary.Values.Distinct()
                .Select(CreateThicknessIndex)
                .ToDictionary(GetThicknessIndexValue, GetThicknessIndex);
            if (context.thicknessIndices.Count > 1023)
            {
                ReportWarning(Module.DecryptString("ⲇ늉㭍鑏媑䶓⭕ᴧ랙흛䅝࿟䑡⹣ᵥ랧흩䅫࿭凯⥱■", 12), null);
            }

            // Fills the width index dictionary that GetPenIndex reads.
            diagramPenWidthIndicesDictionary = dictionary.ToDictionary(GetThicknessPairKey, context.GetThicknessIndex);
            scales = context.thicknessIndices
                .OrderBy(GetThicknessPairIndex)
                .Select(GetThicknessPairValue)
                .ToArray();
        }

        private void WriteScaleTable()
        {
            float[] scales;
            BuildScaleTable(out scales);
            var header = default(IndexPair);
            header.Index = (ushort)scales.Length;
            Write<IndexPair>(writer3, header);
            Write<float>(writer3, scales);
        }

        /// <summary>
        /// Uses the dictionary indexer, so a key that BuildSymbolTable did not add throws
        /// KeyNotFoundException.
        /// </summary>
        private ushort GetSymbolIndex(uint key)
        {
            return symbolIndices[key];
        }

        private void BuildSymbolTable()
        {
            IEnumerable<ElementOperationRunner> elements = new SectionElements(Section, true);
            var keys = new HashSet<uint>();

            // Only keys that also exist in the model's symbol map are kept, both from symbol
            // elements and from materials.
            keys.UnionWith(elements
                .Select(AsSymbolElement)
                .Where(HasSymbolElement)
                .Select(GetSymbolElementKey)
                .Where(key => Model.SymbolMap.Keys.Contains(key)));

            var materialList = new List<Material>();
            var materialOperation = new GetMaterial2DElementOperation(materialList, false);
            // The earlier Select pass and this material pass each enumerate the section elements
            // separately.
            using (var enumerator = elements.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current.Run(materialOperation, false);
            }

            keys.UnionWith(materialList
                .Where(HasSymbolKeys)
                .SelectMany(GetSymbolKeyList)
                .Where(key => Model.SymbolMap.Keys.Contains(key)));

            symbolIndices = keys
                .Select(CreateKeyEntry)
                .ToDictionary(GetKeyEntryKey, GetKeyEntryIndex);
            // 65535 is the largest ushort value, so a count above it cannot fit the ushort
            // indices; this reports an error and does not stop.
            if (symbolIndices.Count > 65535)
            {
                ReportError(Module.DecryptString("", 5), null);
            }
        }
    }
}
