/*
 * Private helper types for the exporter that turn the model's layer, layer set, dash style, pen
 * color, pen thickness and image tables into compact indexed records. ColorIndexMap and ItemSet
 * use ushort.MaxValue to mean "no index", and ItemSet drops such entries before storing them.
 * DashPattern converts a list of dash lengths into a 256-sample on/off bitmask, and its value
 * equality lets dictionaries merge identical patterns. The mapper and context classes keep shared
 * state (a running counter, a reused pen color operation, lookup dictionaries), so their
 * dictionaries and selectors must be assigned before their index methods are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
  public sealed partial class ArenaX2DModelExporter
  {
    /// <summary>
    /// Read-only wrapper over a key-to-index dictionary that never throws on a missing key.
    /// </summary>
    private sealed class ColorIndexMap
    {
      private readonly Dictionary<uint, ushort> valueMap;

      public ColorIndexMap(Dictionary<uint, ushort> valueMap) => this.valueMap = valueMap;

      [IndexerName("Item")]
      public ushort this[uint key]
      {
        // Returns ushort.MaxValue for an unknown key, so callers can filter misses instead of
        // catching exceptions.
        get
        {
          ushort num;
          if (!this.valueMap.TryGetValue(key, out num))
            return ushort.MaxValue;
          else
            return num;
        }
      }
    }

    private sealed class ItemSet
    {
      public string name;
      public ushort[] indices;
      private static Func<LayerSetItem, uint> selectLayerKey;
      private static Func<ushort, bool> hasIndex;

      /// <summary>
      /// Returns null both when the layer set has no items and when none of its layers resolves to
      /// an index. Indices come out in ascending layer order, and layers missing from layerIndices
      /// are silently dropped.
      /// </summary>
      public static ItemSet CreateFromLayerSet(LayerSet layerSet, ColorIndexMap layerIndices)
      {
        LayerIndexResolver resolver = new LayerIndexResolver();
        resolver.lookup = layerIndices;
        UndoableObjectList<LayerSetItem> items = layerSet.Items;
        if (((ObservableList<LayerSetItem>) items).Count == 0)
          return (ItemSet) null;
        // The delegate for GetLayerKey is created once and cached in a static field, so later
        // calls reuse it.
        IEnumerable<ushort> ordered = Enumerable.Select(Enumerable.OrderBy((IEnumerable<LayerSetItem>) items, ItemSet.selectLayerKey ?? (ItemSet.selectLayerKey = new Func<LayerSetItem, uint>(ItemSet.GetLayerKey))), new Func<LayerSetItem, ushort>(resolver.ResolveIndex));
        ushort[] array1 = Enumerable.ToArray(Enumerable.Where(ordered, ItemSet.hasIndex ?? (ItemSet.hasIndex = new Func<ushort, bool>(ItemSet.HasIndex))));
        if (array1.Length == 0)
          return (ItemSet) null;
        string str = ArenaX2DModelExporter.ToText(layerSet.Name, "Selection");
        ItemSet itemSet = new ItemSet();
        itemSet.name = str;
        itemSet.indices = array1;
        return itemSet;
      }

      public static ItemSet CreateFromIndices(string name, ushort[] indices)
      {
        if (indices.Length == 0)
          return (ItemSet) null;
        string str = ArenaX2DModelExporter.ToText(name, "Selection");
        ItemSet itemSet = new ItemSet();
        itemSet.name = str;
        itemSet.indices = indices;
        return itemSet;
      }

      public ushort unassignedIndex = ushort.MaxValue;

      private static uint GetLayerKey(LayerSetItem itm) => itm.Layer;

      private static bool HasIndex(ushort id) => id != ushort.MaxValue;

      private sealed class LayerIndexResolver
      {
        public ColorIndexMap lookup;

        public ushort ResolveIndex(LayerSetItem item) => this.lookup[item.Layer];
      }
    }

    private sealed class LayerInfo
    {
      public uint layerId;
      public string label;
      public LayerFlags visibility;

      /// <summary>
      /// A layer id missing from LayerMap still yields a record, built from a default LayerItem.
      /// </summary>
      public static LayerInfo Build(uint layerId, Model model)
      {
        LayerItem layerItem1 = model.LayerMap[layerId];
        if (layerItem1 == null)
          layerItem1 = new LayerItem();
        // The label shows the id plus one in two-digit lowercase hex before the name, so layer id
        // 9 named "Walls" becomes "0a Walls".
        string str = string.Format("{0:x2} {1}", (object) (1U + layerId), (object) layerItem1.Name);
        str = ArenaX2DModelExporter.ToText(str, "Layer");
        LayerFlags flags = layerItem1.IsVisible ? LayerFlags.Visible : LayerFlags.None;
        LayerInfo layerInfo = new LayerInfo();
        layerInfo.layerId = layerId;
        layerInfo.label = str;
        layerInfo.visibility = flags;
        return layerInfo;
      }

      public ushort NoIndex = ushort.MaxValue;
    }

    private sealed class DashPattern
    {
      public float thickness;
      public byte patternLength;
      public byte[] bits;
      private static Func<int, byte> bitSelector;

      /// <summary>
      /// Returns null when the style is missing or has no dash lengths. Otherwise it samples the
      /// pattern at 256 evenly spaced points and packs the on/off result into 32 bytes.
      /// </summary>
      public static DashPattern FromDashStyle(Model model, uint penDashStyle)
      {
        DashPatternBuilder builder = new DashPatternBuilder();
        PenDashStyleItem dashStyleItem = model.PenDashStyleMap[penDashStyle];
        if (dashStyleItem == null || dashStyleItem.DashStyle == null || dashStyleItem.DashStyle.Length == 0)
          return (DashPattern) null;
        // The lengths are cloned so that scaling by the root scale below does not change the
        // model's stored dash style.
        builder.dashLengths = (double[]) dashStyleItem.DashStyle.Clone();
        double num2 = 1.0 / model.FigureMap.RootScale;
        for (int index1 = 0; index1 < builder.dashLengths.Length; ++index1)
          builder.dashLengths[index1] *= num2;
        int count = builder.dashLengths.Length;
        int repeat = 1;
        // With an odd number of lengths, one pass would end on a dash and the next pass would
        // start its dashes in the gaps. Doubling the pass keeps even positions as dashes and odd
        // positions as gaps.
        if (count % 2 != 0)
        {
          count *= 2;
          repeat *= 2;
        }
        int divisor = 1;
        // Short patterns are repeated until they have 8 entries. Two lengths give divisor 4 and
        // repeat 4, and one length gives count 2, divisor 4 and repeat 8. Count is always even at
        // this point.
        if (count <= 4)
        {
          divisor = 8 / count;
          repeat *= divisor;
        }
        // A trailing 0.0 entry is appended after the repeated lengths. The next lines move half of
        // the first dash into it, so the pattern is centred on a dash without changing its total
        // length.
        builder.cumulativeLengths = Enumerable.ToArray(EnumerableUtility.Append<double>(Enumerable.SelectMany(Enumerable.Range(0, repeat), new Func<int, IEnumerable<double>>(builder.GetDashes)), 0.0));
        double half = builder.cumulativeLengths[0] / 2.0;
        builder.cumulativeLengths[0] -= half;
        builder.cumulativeLengths[builder.cumulativeLengths.Length - 1] += half;
        // Turns the lengths into running totals, so each entry marks where its segment ends.
        for (int index3 = 1; index3 < builder.cumulativeLengths.Length; ++index3)
          builder.cumulativeLengths[index3] += builder.cumulativeLengths[index3 - 1];
        double total = builder.cumulativeLengths[builder.cumulativeLengths.Length - 1];
        int sampleCount = 256;
        builder.unitScale = total / sampleCount;
        // Each sample is taken at the centre of its 1/256 slice. FindIndex returns the first
        // segment ending past that point: an even index is a dash and an odd index is a gap. The
        // wrap-around entry has an even index, so it counts as a dash.
        IEnumerable<int> sampleIndices = Enumerable.Select(Enumerable.Select(Enumerable.Range(0, sampleCount), new Func<int, double>(builder.GetOffset)), new Func<double, int>(builder.FindIndex));
        byte[] source = Enumerable.ToArray(Enumerable.Select(sampleIndices, DashPattern.bitSelector ?? (DashPattern.bitSelector = new Func<int, byte>(DashPattern.ToBit))));
        byte[] array = new byte[sampleCount / 8];
        // Packs samples least significant bit first, so sample 8k+j becomes bit j of byte k.
        for (int index4 = 0; index4 < array.Length; ++index4)
          array[index4] = (byte) ((uint) source[8 * index4] | (uint) source[8 * index4 + 1] << 1 | (uint) source[8 * index4 + 2] << 2 | (uint) source[8 * index4 + 3] << 3 | (uint) source[8 * index4 + 4] << 4 | (uint) source[8 * index4 + 5] << 5 | (uint) source[8 * index4 + 6] << 6 | (uint) source[8 * index4 + 7] << 7);
        DashPattern dashPattern = new DashPattern();
        // The total length is divided by the repetition factor added for short patterns, and that
        // factor is stored as the pattern length.
        dashPattern.thickness = (float) (total / divisor);
        dashPattern.patternLength = (byte) divisor;
        dashPattern.bits = array;
        return dashPattern;
      }

      public override int GetHashCode()
      {
        // OR-ing the component hashes gives equal hashes for equal patterns, which keeps
        // dictionary lookups consistent with Equals.
        int num = this.thickness.GetHashCode() | this.patternLength.GetHashCode();
        foreach (byte value in this.bits)
          num |= value.GetHashCode();
        return num;
      }

      public override bool Equals(object obj)
      {
        DashPattern other = (DashPattern) obj;
        if (this.thickness != other.thickness || this.patternLength != other.patternLength)
          return false;
        // Two patterns match only when their thickness, length and all 32 mask bytes are
        // identical.
        return Enumerable.SequenceEqual<byte>((IEnumerable<byte>) this.bits, (IEnumerable<byte>) other.bits);
      }

      private static byte ToBit(int idx) => idx % 2 == 0 ? (byte) 1 : (byte) 0;

      private sealed class DashPatternBuilder
      {
        public double[] dashLengths;
        public double[] cumulativeLengths;
        public double unitScale;

        /// <summary>
        /// The repeat argument is ignored, so each pass yields the same scaled lengths.
        /// </summary>
        public IEnumerable<double> GetDashes(int repeat) => this.dashLengths;

        public double GetOffset(int sample) => (sample + 0.5f) * this.unitScale;

        public int FindIndex(double offset)
        {
          ThresholdPredicate predicate = new ThresholdPredicate();
          predicate.owner = this;
          predicate.threshold = offset;
          return Array.FindIndex<double>(this.cumulativeLengths, new Predicate<double>(predicate.IsAboveThreshold));
        }

        private sealed class ThresholdPredicate
        {
          public DashPatternBuilder owner;
          public double threshold;

          public bool IsAboveThreshold(double length) => length > this.threshold;
        }
      }
    }

    private sealed class LineRecord
    {
      public ArenaPoint source;
      public float x2;
      public float y2;
      public ushort index0;
      public ushort index1;
      public ushort index2;
    }

    private sealed class ExportContext
    {
      public BitmapSource[] images;
      public int counter;
      public ArenaX2DModelExporter exporter;

      /// <summary>
      /// NextKey and NextImageKey draw from the same counter, so together they number keys
      /// consecutively in the order they are called.
      /// </summary>
      public IndexedItem<uint, int> NextKey(uint key) => new IndexedItem<uint, int>(key, this.counter++);

      public IndexedItem<int, int> NextImageKey(BitmapSource image, int index) => new IndexedItem<int, int>(index, this.counter++);

      /// <summary>
      /// pair.Key selects the image to encode, and pair.Value becomes the key of the encoded bytes.
      /// </summary>
      public KeyValuePair<int, byte[]> EncodeImage(KeyValuePair<int, int> pair) => new KeyValuePair<int, byte[]>(pair.Value, ArenaX2DModelExporter.EncodeBitmap(this.images[pair.Key], false));
    }

    private sealed class ColorMapper
    {
      public uint defaultColor;
      public HashSet<uint> usedColors;
      public GetFontElementOperation penColorOperation;
      public Func<uint, uint> colorSelector;
      public Dictionary<uint, ushort> colorIndices;
      public ArenaX2DModelExporter exporter;

      /// <summary>
      /// Returns false when the element does not handle the operation. On success it records any
      /// pen color found and resets the shared operation, so the next element does not inherit this
      /// element's value.
      /// </summary>
      public bool TryApplyPenColor(Element element, ElementOperation operation, OperationElementModifier modifier)
      {
        if (!element.Operate(this.penColorOperation, modifier))
          return false;
        uint? nullable = this.penColorOperation.PenColor.Value;
        if (nullable.HasValue)
          this.usedColors.Add(nullable.Value);
        this.penColorOperation.PenColor.Reset();
        return true;
      }

      public uint GetPenColor(uint penColor)
      {
        // Pen colors missing from the model's map fall back to defaultColor.
        PenColorItem penColorItem = this.exporter.Model.PenColorMap[penColor];
        if (penColorItem == null)
          return this.defaultColor;
        return penColorItem.Color;
      }

      public DualValue<uint, uint> SelectColor(uint penColor) => new DualValue<uint, uint>(penColor, this.colorSelector(penColor));

      /// <summary>
      /// Uses the dictionary indexer, which throws for a color that was never assigned an index.
      /// </summary>
      public ushort GetColorIndex(KeyValuePair<uint, uint> pair) => this.colorIndices[pair.Value];
    }

    private sealed class DashIndexMapper
    {
      /// <summary>
      /// Keyed by DashPattern value equality, so different dash styles that produce the same mask
      /// share one index.
      /// </summary>
      public Dictionary<DashPattern, ushort> dashIndices;
      public ArenaX2DModelExporter exporter;

      public ushort GetDashIndex(KeyValuePair<uint, DashPattern> pair) => this.dashIndices[pair.Value];
    }

    private sealed class ScaleIndexContext
    {
      public double scale;
      public Func<uint, float> thicknessSelector;
      public Dictionary<float, ushort> thicknessIndices;
      public ArenaX2DModelExporter exporter;

      public float GetThickness(uint penThickness)
      {
        // Missing thickness entries become 0. After scaling, values that SingleRealType.IsTiny
        // reports as tiny are also snapped to 0, which merges near-zero widths into one entry.
        PenThicknessItem penThicknessItem = this.exporter.Model.PenThicknessMap[penThickness];
        if (penThicknessItem == null)
          return 0.0f;
        float num1 = (float) (penThicknessItem.Thickness * this.scale);
        if (SingleRealType.IsTiny(num1))
          return 0.0f;
        return num1;
      }

      public DualBox<uint, float> SelectThickness(uint penThickness) => new DualBox<uint, float>(penThickness, this.thicknessSelector(penThickness));

      /// <summary>
      /// thicknessIndices is keyed by exact float values, so the lookup only succeeds for a value
      /// produced by the same thickness selector.
      /// </summary>
      public ushort GetThicknessIndex(KeyValuePair<uint, float> pair) => this.thicknessIndices[pair.Value];
    }

    private sealed partial class CodePointReader
    {
      public string Text;
    }
  }
}
