using System;
using System.Collections.Generic;
using System.Linq;

namespace CyteNo.TrendX.DataConverter
{
    public static partial class EntityConverter
    {
        /// <summary>
        /// Adds one item to a map of the model, the way ConverterLayer adds a layer.
        /// </summary>
        private class ConverterMapItem<T> : IConverter where T : class
        {
            private readonly Func<T> getItem;
            private readonly dcMap<T> target;

            public ConverterMapItem(Func<T> getItem, dcMap<T> target)
            {
                this.getItem = getItem;
                this.target = target;
            }

            uint IConverter.Append()
            {
                return target.Add(getItem());
            }

            uint IConverter.AppendWithOffset(uint offset)
            {
                // As for layers, keys above the current highest are never reused.
                uint key = target.Count > 0 ? System.Math.Max(offset, target.Max(p => p.Key) + 1u) : offset;
                target.Add(key, getItem());
                return key;
            }

            void IConverter.Overwrite(uint key)
            {
            }
        }

        /// <summary>
        /// Converts the line types of a drawing into the model's dash styles according to
        /// LinetypeConversion, filling LinetypesMap and LinetypesIndex.
        /// </summary>
        public static bool ConvertLinetype(IEnumerable<ILinetypeConverter> linetypes, ConverterParameters Parameters)
        {
            dcPenDashStyleMap map = Parameters.Model.PenDashStyleMap;
            return ConvertItems(65535u, Parameters.LinetypeConversion, Parameters.LinetypesMap, Parameters.LinetypesIndex, Parameters.Linetypes, 0u,
                linetypes.Select(item => (IConverter)new ConverterMapItem<dcPenDashStyleItem>(item.GetPenDashStyleItem, map)), 0u,
                () => map.OrderBy(KeyOfDashStyle).Select(KeyOfDashStyle).ToArray());
        }

        /// <summary>
        /// Converts the pen widths of a drawing into the model's pen thicknesses according to
        /// PenThicknessConversion, filling PenWidthsMap and PenWidthsIndex.
        /// </summary>
        public static bool ConvertPenWidth(IEnumerable<IPenWidthConverter> penWidths, ConverterParameters Parameters)
        {
            dcPenThicknessMap map = Parameters.Model.PenThicknessMap;
            return ConvertItems(65535u, Parameters.PenThicknessConversion, Parameters.PenWidthsMap, Parameters.PenWidthsIndex, Parameters.PenWidths, 0u,
                penWidths.Select(item => (IConverter)new ConverterMapItem<dcPenThicknessItem>(item.GetPenThicknessItem, map)), 0u,
                () => map.OrderBy(KeyOfThickness).Select(KeyOfThickness).ToArray());
        }

        /// <summary>
        /// Converts the pen colours of a drawing into the model's pen colours according to
        /// PenColorConversion, filling PenColorsMap and PenColorsIndex.
        /// </summary>
        public static bool ConvertPenColor(IEnumerable<IPenColorConverter> penColors, ConverterParameters Parameters)
        {
            dcPenColorMap map = Parameters.Model.PenColorMap;
            return ConvertItems(65535u, Parameters.PenColorConversion, Parameters.PenColorsMap, Parameters.PenColorsIndex, Parameters.PenColors, Parameters.PenColorDefaultKey,
                penColors.Select(item => (IConverter)new ConverterMapItem<dcPenColorItem>(item.GetPenColorItem, map)), 0u,
                () => map.OrderBy(KeyOfColor).Select(KeyOfColor).ToArray());
        }
    }
}
