/*
 * Converts collections of source drawing items into a target dcModel and records how each source
 * position or key maps to a target key. ConvertLayer wraps each ILayerConverter in a
 * ConverterLayer and passes them to ConvertItems. For each item, ConvertItems chooses from the
 * conversion type whether to append, reuse an existing key, overwrite or fall back to a default.
 * It fills LayersMap and LayersIndex in place as it goes. When layers succeed, layer groups are
 * rebuilt in or added to the model's LayerSetMap. GetConversionFlags makes a similar per-key
 * decision from a ConversionSettings value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CyteNo.TrendX.DataConverter
{
    public static partial class EntityConverter
    {

        /// <summary>
        /// Each method returns the target key it used so callers can record the mapping. Append
        /// lets the target choose that key, AppendWithOffset places the item at or above an offset,
        /// and Overwrite receives an existing target key.
        /// </summary>
        public interface IConverter
        {
            uint Append();
            uint AppendWithOffset(uint offset);
            void Overwrite(uint key);
        }

        public interface ILayerConverter
        {
            dcLayerItem GetLayerItem();
        }

        public interface ILinetypeConverter
        {
            dcPenDashStyleItem GetPenDashStyleItem();
        }

        public interface IPenColorConverter
        {
            dcPenColorItem GetPenColorItem();
        }

        public interface IPenWidthConverter
        {
            dcPenThicknessItem GetPenThicknessItem();
        }

        /// <summary>
        /// Supplies the target's existing keys. ConvertItems calls it once before converting and
        /// indexes the result by position, and ConvertLayer supplies them in ascending order.
        /// </summary>
        private delegate uint[] KeySort();

        /// <summary>
        /// Adapts one ILayerConverter to IConverter by adding its layer item to the LayerMap of the
        /// model given at construction.
        /// </summary>
        private class ConverterLayer : IConverter
        {

            private ILayerConverter Object;
            private dcModel Target;

            public ConverterLayer(ILayerConverter obj, dcModel model)
            {
                Object = obj;
                Target = model;
            }

            uint IConverter.Append()
            {
                return Target.LayerMap.Add(Object.GetLayerItem());
            }
            /// <summary>
            /// Picks a key that is at least offset and above every existing key. With keys 0, 1 and
            /// 5, offset 10 gives 10 and offset 3 gives 6; an empty map uses offset as is.
            /// </summary>
            uint IConverter.AppendWithOffset(uint offset)
            {
                uint key;
                if (Target.LayerMap.Count > 0)
                {
                    uint highestKey = Target.LayerMap.Max(p => p.Key);
                    key = ((offset > highestKey) ? offset : (highestKey + 1u));
                }
                else
                {
                    key = offset;
                }
                Target.LayerMap.Add(key, Object.GetLayerItem());
                return key;
            }
            void IConverter.Overwrite(uint key)
            {
            }
        }

        /// <summary>
        /// Bundles the inputs GetConversionFlags reads; ChoiceKey is looked up only for
        /// AppendIfFewer and ChoiceInfo only for Choice.
        /// </summary>
        private struct ConversionSettings
        {
            internal ConverterParameters.ConversionType ConversionMethod;
            internal Dictionary<uint, uint> ChoiceKey;
            internal Dictionary<uint, ConvertInfoBase> ChoiceInfo;
            internal uint ConversionKeyOffset;
        }

        /// <summary>
        /// Returns false when getKeys or converters is null, when any step throws, or when keyIndex
        /// ends with more than maxCount entries. keyMap receives source position or key to target
        /// key, keyIndex the reverse for appended items, both filled in place.
        /// </summary>
        private static bool ConvertItems(uint maxCount, ConverterParameters.ConversionType conversionType, Dictionary<uint, uint> keyMap, Dictionary<uint, uint> keyIndex, Dictionary<uint, ConvertInfoBase> infos, uint defaultKey, IEnumerable<IConverter> converters, uint keyOffset, KeySort getKeys)
        {
            if (getKeys == null || converters == null)
            {
                return false;
            }
            bool result = true;
            try
            {
                // Info keys are sorted ascending, so in Choice mode the n-th converter is paired
                // with the n-th smallest info key; fewer infos than converters throws and yields
                // false.
                uint[] infoKeys = infos.OrderBy(SortKeyOfInfo).Select(SelectKeyOfInfo).ToArray();
                // Snapshot taken before any append, so existingKeys excludes items added during
                // this call.
                uint[] existingKeys = getKeys();
                // Entry count of keyIndex on entry: for AppendIfFewer the first count converters
                // reuse existing target keys and the rest append. Example: count 3 with five
                // converters reuses existingKeys[0], [1] and [2], then appends items 3 and 4.
                uint count = (uint)keyIndex.Count;
                uint index = 0;
                foreach (IConverter current in converters)
                {
                    uint key;
                    uint value = key = index;
                    bool append = false;
                    bool overwrite = false;
                    bool useExisting = false;
                    // A zero offset lets Append pick the key; AppendAll and Choice appends clear
                    // this below so they always use AppendWithOffset, even with offset 0.
                    bool plainAppend = keyOffset == 0;

                    switch (conversionType)
                    {
                        case ConverterParameters.ConversionType.DefaultOnly:
                            // No converter is called; this source index maps straight to
                            // defaultKey.
                            keyMap[index] = defaultKey;
                            break;
                        case ConverterParameters.ConversionType.AppendAll:
                            append = true;
                            plainAppend = false;
                            break;
                        case ConverterParameters.ConversionType.AppendIfFewer:
                            append = index >= count;
                            useExisting = index < count;
                            break;
                        case ConverterParameters.ConversionType.Overload:
                            overwrite = true;
                            break;
                        case ConverterParameters.ConversionType.Choice:
                            {
                                key = infoKeys[index];
                                ConvertInfoBase info = infos[key];
                                if (info != null)
                                {
                                    switch (info.ImportType)
                                    {
                                        case ImportItemType.Ignore:
                                            break;
                                        case ImportItemType.Overload:
                                            useExisting = true;
                                            // Overload looks up ReferenceKey in keyIndex and uses
                                            // the result to index existingKeys below; a missing
                                            // ReferenceKey throws and the call returns false.
                                            key = keyIndex[info.ReferenceKey];
                                            break;
                                        case ImportItemType.Append:
                                            append = true;
                                            plainAppend = false;
                                            break;
                                    }
                                }
                                break;
                            }
                        case ConverterParameters.ConversionType.Backward:
                        case ConverterParameters.ConversionType.AppendOne:
                            append = true;
                            break;
                    }

                    if (append)
                    {
                        value = plainAppend ? current.Append() : current.AppendWithOffset(keyOffset);
                        // Add throws on a duplicate key, ending the loop through the catch with
                        // earlier mappings kept.
                        keyIndex.Add(value, key);
                        keyMap.Add(key, value);
                    }
                    else if (overwrite || useExisting)
                    {
                        // For Overload and AppendIfFewer key equals index, so the converter's
                        // position selects the existing target key; a position past the end
                        // throws.
                        value = existingKeys[key];
                        keyMap[index] = value;
                        if (overwrite)
                        {
                            current.Overwrite(value);
                        }
                    }
                    index++;
                }
                // Only keyMap is cleared here; items already appended to the model and their
                // keyIndex entries remain.
                if (keyIndex.Count > maxCount)
                {
                    keyMap.Clear();
                    result = false;
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded; the caller sees only false.
                _ = ex.Message;
                result = false;
            }
            return result;
        }


        private static IEnumerable<IConverter> CreateLayerConverters(IEnumerable<ILayerConverter> layerConverters, dcModel model)
        {
            foreach (var item in layerConverters)
            {
                // Runs lazily, so each wrapper is created while ConvertItems enumerates, inside
                // its try block.
                yield return new ConverterLayer(item, model);
            }
        }

        /// <summary>
        /// Returns false without touching layer groups when layer conversion fails.
        /// </summary>
        public static bool ConvertLayer(IEnumerable<ILayerConverter> layIt, ConverterParameters Parameters)
        {
            // Layer conversion fails once keyIndex holds more than 65535 entries; the key source
            // lists the model's layer keys in ascending order.
            bool result = ConvertItems(65535u, Parameters.LayerConversion, Parameters.LayersMap, Parameters.LayersIndex, Parameters.Layers, Parameters.LayerDefaultKey, CreateLayerConverters(layIt, Parameters.Model), Parameters.LayerNumberOffset, () => (from v in Parameters.Model.LayerMap
                                                                                                                                                                                                                                                                         orderby v.Key
                                                                                                                                                                                                                                                                         select v.Key).ToArray());
            if (!result)
            {
                return result;
            }
            // Overload replaces all existing layer sets, Append adds to them, and any other value
            // leaves them untouched.
            switch (Parameters.LayerGroupImportConversion)
            {
                case ImportItemType.Overload:
                    Parameters.Model.LayerSetMap.Clear();
                    break;
                case ImportItemType.Append:
                    break;
                default:
                    return result;
            }
            ConverterLayerGroupInfo[] layerGroups = Parameters.LayerGroups;
            for (int i = 0; i < layerGroups.Length; i++)
            {
                ConverterLayerGroupInfo converterLayerGroupInfo = layerGroups[i];
                var dcLayerSetItem = new dcLayerSetItem
                {
                    Name = converterLayerGroupInfo.Name
                };
                // Only the ushort values of LayerAlign are used, added in the order the collection
                // enumerates; its keys are ignored.
                foreach (KeyValuePair<uint, ushort> item in converterLayerGroupInfo.LayerAlign)
                {
                    dcLayerSetItem.LayerIndex.Add(item.Value);
                }
                Parameters.Model.LayerSetMap.Add(dcLayerSetItem);
            }
            return result;
        }

        /// <summary>
        /// Sets append and overwrite from the conversion method for sourceKey and returns the flag;
        /// both are reset to false first, so callers never see values from a previous call.
        /// </summary>
        private static bool GetConversionFlags(ConversionSettings settings, uint sourceKey, ref bool append, ref bool overwrite)
        {
            // Starting value is true when the offset exceeds sourceKey. Overload, and Choice
            // entries that are null or match no import type, return it unchanged. Example: offset
            // 5 with Overload returns true for sourceKey 3 and false for sourceKey 7, with
            // overwrite true both times.
            bool flag = settings.ConversionKeyOffset > sourceKey;
            append = false;
            overwrite = false;
            switch (settings.ConversionMethod)
            {
                case ConverterParameters.ConversionType.DefaultOnly:
                    append = false;
                    flag = true;
                    break;
                case ConverterParameters.ConversionType.AppendAll:
                    append = true;
                    flag = true;
                    break;
                case ConverterParameters.ConversionType.AppendIfFewer:
                    // Keys up to and including the offset overwrite. Example: offset 4 and
                    // sourceKey 6 append unless ChoiceKey contains 10.
                    if (sourceKey <= settings.ConversionKeyOffset)
                    {
                        overwrite = true;
                    }
                    else
                    {
                        // Appends only when no choice entry exists at sourceKey shifted by the offset.
                        append = !settings.ChoiceKey.ContainsKey(sourceKey + settings.ConversionKeyOffset);
                    }
                    flag = append || overwrite;
                    break;
                case ConverterParameters.ConversionType.Overload:
                    overwrite = true;
                    break;
                case ConverterParameters.ConversionType.Choice:
                    {
                        // The indexer throws when sourceKey has no entry in ChoiceInfo.
                        ConvertInfoBase convertInfoBase = settings.ChoiceInfo[sourceKey];
                        if (convertInfoBase != null)
                        {
                            switch (convertInfoBase.ImportType)
                            {
                                case ImportItemType.Ignore:
                                    flag = true;
                                    break;
                                case ImportItemType.Overload:
                                    overwrite = true;
                                    flag = true;
                                    break;
                                case ImportItemType.Append:
                                    append = true;
                                    flag = true;
                                    break;
                            }
                        }
                        break;
                    }
                // Backward, AppendOne and any other method append.
                default:
                    append = true;
                    flag = true;
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Key selector that orders infos in ConvertItems; SelectKeyOfInfo then projects the same
        /// key.
        /// </summary>
        private static uint SortKeyOfInfo(KeyValuePair<uint, ConvertInfoBase> atom)
        {
            return atom.Key;
        }

        private static uint SelectKeyOfInfo(KeyValuePair<uint, ConvertInfoBase> atom)
        {
            return atom.Key;
        }

        /// <summary>
        /// Returns the key of a dash-style map entry; KeyOfThickness and KeyOfColor do the same for
        /// thickness and color entries.
        /// </summary>
        private static uint KeyOfDashStyle(KeyValuePair<uint, dcPenDashStyleItem> pair)
        {
            return pair.Key;
        }

        private static uint KeyOfThickness(KeyValuePair<uint, dcPenThicknessItem> pair)
        {
            return pair.Key;
        }

        private static uint KeyOfColor(KeyValuePair<uint, dcPenColorItem> pair)
        {
            return pair.Key;
        }
    }
}
