/*
 * Converts the model's double-precision vectors, rectangles, boxes and matrices into
 * single-precision structs and writes them to a BinaryWriter as raw marshalled bytes. WriteStruct
 * writes one struct at its unmanaged size; WriteArray writes a whole array padded to a four-byte
 * boundary and returns the written byte count. WriteFixedString makes a zero-filled UTF-8 buffer
 * whose length comes from a struct field's MarshalAs SizeConst. GetIndex and GetEdgeFlags turn
 * parts and stages into packed numeric codes. Instance fields hold writers, memory buffers, lookup
 * dictionaries and bounds shared across an export, while static Func fields hold selector, key and
 * filter delegates typed for LINQ queries over model parts and records.
 */
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Reflection;
  using System.Text;
  using System.Runtime.InteropServices;
  using System.Windows.Input;
  using System.Windows.Media.Imaging;
  using System.Linq;
  using CyteNo.TrendX.Math.Geometry;
  using CyteNo.TrendX.Math.Geometry2D;
  using CyteNo.TrendX.Math.Geometry3D;
  using CyteNo.TrendX.Framework;
  using CyteNo.TrendX.VisualModel;
  using CyteNo.TrendX.VisualModel.Base3D;
  using CyteNo.TrendX.VisualModel.Elements.Standard3D;
  using CyteNo.TrendX.VisualModel.Elements.Materials;

  public sealed partial class ArenaX3DModelExporter
  {
    #region Constants
    private const int MaxSubMeshCount = 5;

    /// <summary>
    /// Equals 65535, the largest ushort, so a real ushort index of 65535 could not be told apart
    /// from this value; NoVertex and NoMaterial share the same value.
    /// </summary>
    private const ushort NoIndex = ushort.MaxValue;

    private const ushort NoVertex = ushort.MaxValue;

    /// <summary>
    /// Only declared here; the shown methods never compare a texture size against this limit.
    /// </summary>
    private const int MaxTextureSize = 1024;

    private const ushort NoMaterial = ushort.MaxValue;

    /// <summary>
    /// The palette, color, gradient-step and bone limits are each 256, the number of distinct
    /// values one byte can hold.
    /// </summary>
    private const int MaxPaletteSize = 256;

    private const int MaxColorCount = 256;

    private const int MaxGradientSteps = 256;

    /// <summary>
    /// Same value as the uint.MaxValue that GetIndex returns for a null part or a part of an
    /// unrecognized kind.
    /// </summary>
    private const uint NoValue = uint.MaxValue;

    private const int MaxBoneCount = 256;
    #endregion

    #region Constant Fields
    /// <summary>
    /// Being a public const, its value is compiled into any assembly that reads it, so changing it
    /// needs those callers rebuilt to see the new value.
    /// </summary>
    public const uint formatVersion = 0x02010001;
    #endregion

    #region Fields
    /// <summary>
    /// Readonly, so it can only be set by an initializer or a constructor of this class.
    /// </summary>
    private readonly string AuthorName;
    private readonly string OrganizationName;
    private Dictionary<string, ushort> materialIndexByName;
    private ushort itemLimit;
    private ushort currentIndex;
    private Dictionary<int, ushort> imageIndices;
    private Dictionary<uint, int> keyToSlot;
    private Dictionary<int, int> faceCountById;
    private int imageCount;
    private int faceCount;
    private Dictionary<uint, ushort> layerIndices;
    private Dictionary<uint, uint> indexMap;
    private uint indexLimit;
    private uint maxIndex;
    /// <summary>
    /// Static, so one PlaneCache is shared by every exporter instance; readonly only stops the
    /// reference from being replaced, not the cache's own contents from changing.
    /// </summary>
    private static readonly PlaneCache planeCache;
    private uint sectionIndex;
    private uint nodeCount;
    private VertexType[] vertexTypes;
    /// <summary>
    /// Entries are ushort, so each stored index is at most 65535, the same value as NoIndex.
    /// </summary>
    private ushort[] indexBuffer;
    private uint[] offsetBuffer;
    private uint baseIndexA;
    private uint bufferLength;
    private uint baseIndexB;
    private uint baseIndexC;
    private uint faceIndexCount;
    private uint indexCount;
    /// <summary>
    /// Rect3D values here are later narrowed by ToBoxF3, which stores the origin and the size, not
    /// two corner points.
    /// </summary>
    private Rect3D ModelBounds;
    private Rect3D ElementBounds;
    private Rect3D[] LayerBounds;
    private global::ExportContext ExportState;
    /// <summary>
    /// WriteStruct and WriteArray take a BinaryWriter as their destination, so any of these writers
    /// can receive their output.
    /// </summary>
    private BinaryWriter writer;
    /// <summary>
    /// MemoryStreams grow as needed, so data can be collected in memory before being copied
    /// elsewhere.
    /// </summary>
    private MemoryStream ShapeBuffer;
    private MemoryStream MaterialBuffer;
    private BinaryWriter ShapeWriter;
    private BinaryWriter MaterialWriter;
    private global::ExportScope ExportScope;
    #endregion

    #region Properties
    /// <summary>
    /// Gets the file name filter to be used for exporting the model file
    /// </summary>
    public static readonly string FileFilterName;

    /// <summary>
    /// Gets the file extension of the exported model file
    /// </summary>
    public static readonly string FileExtension;

    private static readonly string DialogTitle;
    #endregion

    #region Commands
    /// <summary>
    /// Gets the command for exporting the model
    /// </summary>
    public static readonly RoutedUICommand Command;
    #endregion

    #region Methods
    /// <summary>
    /// Gets the edge flags for the specified stage
    /// </summary>
    /// <param name="stage">Stage</param>
    /// <returns>Edge flags</returns>
    private static EdgeFlags GetEdgeFlags(global::Stage stage)
    {
      // The result starts at None8; Start leaves it unchanged, Middle ORs in bit value 1 and End
      // ORs in bit value 2, going through byte because enum values cannot be ORed with an int
      // directly.
      EdgeFlags flags = EdgeFlags.None8;
      // A stage value with no matching case falls through the switch and returns None8 unchanged,
      // just as Start does.
      switch (stage)
      {
        case global::Stage.Start:
          break;
        case global::Stage.Middle:
          flags = (EdgeFlags)((byte)flags | 1);
          break;
        case global::Stage.End:
          flags = (EdgeFlags)((byte)flags | 2);
          break;
      }
      return flags;
    }

    /// <summary>
    /// Gets the index of a part; indices of node lists carry the high bit
    /// </summary>
    /// <typeparam name="T">Item type parameter</typeparam>
    /// <param name="part">Part</param>
    /// <returns>Index</returns>
    private static uint GetIndex<T>(global::Part<T> part) where T : global::ModelItem
    {
      // A null part gets uint.MaxValue, the same code as a part of an unrecognized kind, so
      // callers cannot tell these two cases apart.
      if (part == null)
      {
        return uint.MaxValue;
      }
      if ((object)part is global::Node<T>)
      {
        // Node indices are returned as they are, so their top bit stays clear for any index from 0
        // up to int.MaxValue.
        return (uint)part.Index;
      }
      if ((object)part is global::ModelNodeList<T>)
      {
        // ORing with int.MinValue sets bit 31, which marks list indices; for example index 5
        // becomes 0x80000005, that is 2147483653, while a Node with index 5 gives plain 5.
        return (uint)(part.Index | int.MinValue);
      }
      return uint.MaxValue;
    }

    /// <summary>
    /// Converts a real number into a float value
    /// </summary>
    /// <param name="value">Real number</param>
    /// <returns>Float value</returns>
    private static float ToSingle(double value)
    {
      // Narrowing loses precision beyond about seven significant digits, and magnitudes beyond
      // float's range become positive or negative infinity instead of throwing.
      return (float)value;
    }

    /// <summary>
    /// Converts a Vector2 value into a Vector2f struct
    /// </summary>
    /// <param name="value">Vector2 value</param>
    /// <returns>Vector2f struct</returns>
    private static TextureCoordinate ToVector2F(Vector2 value)
    {
      return new TextureCoordinate
      {
        X = ToSingle(value.X),
        Y = ToSingle(value.Y)
      };
    }

    /// <summary>
    /// Converts a Vector3 value into a Vector3f struct
    /// </summary>
    /// <param name="value">Vector3 value</param>
    /// <returns>Vector3f struct</returns>
    private static NormalVector ToVector3F(Vector3 value)
    {
      return new NormalVector
      {
        X = ToSingle(value.X),
        Y = ToSingle(value.Y),
        Z = ToSingle(value.Z)
      };
    }

    /// <summary>
    /// Converts a Vector4 value into a Vector4f struct
    /// </summary>
    /// <param name="value">Vector4 value</param>
    /// <returns>Vector4f struct</returns>
    private static Quaternion ToVector4F(Vector4 value)
    {
      return new Quaternion
      {
        X = ToSingle(value.X),
        Y = ToSingle(value.Y),
        Z = ToSingle(value.Z),
        W = ToSingle(value.W)
      };
    }

    /// <summary>
    /// Converts a Rect2D value into a CRect2f struct
    /// </summary>
    /// <param name="value">Rect2D value</param>
    /// <returns>CRect2f struct</returns>
    private static RectF2 ToRectF2(Rect2D value)
    {
      // Origin goes to Uv0 and Size goes to Uv1 unchanged, so Uv1 holds the rectangle's extent,
      // not its far corner.
      return new RectF2
      {
        Uv0 = ToVector2F(value.Origin),
        Uv1 = ToVector2F(value.Size)
      };
    }

    /// <summary>
    /// Converts a Rect3D value into a CRect3f struct
    /// </summary>
    /// <param name="value">Rect3D value</param>
    /// <returns>CRect3f struct</returns>
    private static BoundsBox ToBoxF3(Rect3D value)
    {
      // Size is stored in End unchanged; for example origin (1,1,1) with size (2,2,2) gives End
      // (2,2,2), not (3,3,3).
      return new BoundsBox
      {
        Start = ToVector3F(value.Origin),
        End = ToVector3F(value.Size)
      };
    }

    /// <summary>
    /// Converts a Matrix4 value into a Matrix4f struct
    /// </summary>
    /// <param name="value">Matrix4 value</param>
    /// <returns>Matrix4f struct</returns>
    private static Matrix4F ToMatrix4F(Matrix4 value)
    {
      // Copies all sixteen elements row by row through ToSingle, so element positions stay the
      // same and only precision changes.
      return new Matrix4F
      {
        M11 = ToSingle(value.M11),
        M12 = ToSingle(value.M12),
        M13 = ToSingle(value.M13),
        M14 = ToSingle(value.M14),
        M21 = ToSingle(value.M21),
        M22 = ToSingle(value.M22),
        M23 = ToSingle(value.M23),
        M24 = ToSingle(value.M24),
        M31 = ToSingle(value.M31),
        M32 = ToSingle(value.M32),
        M33 = ToSingle(value.M33),
        M34 = ToSingle(value.M34),
        M41 = ToSingle(value.M41),
        M42 = ToSingle(value.M42),
        M43 = ToSingle(value.M43),
        M44 = ToSingle(value.M44)
      };
    }

    /// <summary>
    /// Gets the data corresponding to the specified struct
    /// </summary>
    /// <param name="item">Structure instance</param>
    /// <returns>Data</returns>
    private static byte[] StructToBytes<T>(T item)
    {
      // Marshal.SizeOf gives the unmanaged size, which follows any marshalling attributes and
      // packing on T, so the buffer matches what StructureToPtr writes.
      int marshalledDataSize = Marshal.SizeOf(typeof(T));
      byte[] data = new byte[marshalledDataSize];
      // The array is pinned so the garbage collector cannot move it while StructureToPtr writes
      // through the raw address.
      GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
      try
      {
        IntPtr marshalledData = pinnedData.AddrOfPinnedObject();
        // false is passed because the buffer is freshly allocated and zeroed, so there is no
        // earlier structure in it whose contents would need freeing.
        Marshal.StructureToPtr(item, marshalledData, false);
      }
      finally
      {
        // Freeing in finally releases the pin even when marshalling throws; a pin left in place
        // would keep the array fixed in memory.
        pinnedData.Free();
      }
      return data;
    }

    /// <summary>
    /// Gets the data corresponding to the specified structure array, padded to a multiple of four bytes
    /// </summary>
    /// <param name="items">Structure array</param>
    /// <returns>Data</returns>
    private static byte[] ArrayToBytes<T>(T[] items)
    {
      int marshalledDataSingleSize = Marshal.SizeOf(typeof(T));
      int marshalledDataSize = marshalledDataSingleSize * items.Length;

      const int dataAlignment = 4;
      // Rounds up to the next multiple of four; for example three 6-byte items give 18 bytes, and
      // (18 + 3) / 4 * 4 = 20, leaving two zero padding bytes.
      int marshalledDataAlignedSize = (marshalledDataSize + dataAlignment - 1) / dataAlignment * dataAlignment;
      byte[] marshalledData = new byte[marshalledDataAlignedSize];

      // Pinning an array this way needs a blittable element type; GCHandle.Alloc throws for arrays
      // whose elements hold references.
      GCHandle pinnedItems = GCHandle.Alloc(items, GCHandleType.Pinned);
      try
      {
        var processedData = pinnedItems.AddrOfPinnedObject();
        // Only the unpadded byte count is copied, so the padding bytes at the end of the buffer
        // stay zero.
        Marshal.Copy(processedData, marshalledData, 0, marshalledDataSize);
      }
      finally
      {
        pinnedItems.Free();
      }
      return marshalledData;
    }

    /// <summary>
    /// Writes the data corresponding to the specified struct
    /// </summary>
    /// <param name="stream">Destination stream</param>
    /// <param name="item">Structure instance</param>
    private static void WriteStruct<T>(BinaryWriter stream, T item)
    {
      // No padding is added here, unlike WriteArray, so consecutive structs are written back to
      // back at their exact marshalled size.
      byte[] marshalledData = StructToBytes<T>(item);
      stream.Write(marshalledData);
    }

    /// <summary>
    /// Writes the data corresponding to the specified structure array
    /// </summary>
    /// <param name="stream">Destination stream</param>
    /// <param name="items">Structure array</param>
    /// <returns>Data count</returns>
    private static uint WriteArray<T>(BinaryWriter stream, T[] items)
    {
      byte[] marshalledData;
      // A null or empty array writes nothing and returns 0, so callers can add the result to a
      // running length without checking first.
      if (items == null
        || items.Length == 0)
        return 0;

      marshalledData = ArrayToBytes<T>(items);
      stream.Write(marshalledData);
      // The return value is the padded byte count, not the item count; the three 6-byte items
      // above return 20.
      return (uint)marshalledData.Length;
    }

    /// <summary>
    /// Sets the data corresponding to the specified string into the referenced byte array
    /// </summary>
    /// <param name="value">String value</param>
    /// <param name="structType">Structure type</param>
    /// <param name="fieldName">Structure field name</param>
    /// <param name="byteArray">Referenced byte array</param>
    private static void WriteFixedString(string value, System.Type structType, string fieldName, out byte[] byteArray)
    {
      // GetField with just a name finds only public fields, and both this lookup and the attribute
      // read below must succeed, or the SizeConst access fails with an exception.
      FieldInfo textureNameFieldInfo = structType.GetField(fieldName);
      MarshalAsAttribute textureNameMarshalAs = (MarshalAsAttribute)Attribute
        .GetCustomAttribute(textureNameFieldInfo, typeof(MarshalAsAttribute));

      // SizeConst fixes the output length whatever the string length, so each record keeps the
      // same size.
      int byteArraySize = textureNameMarshalAs.SizeConst;
      byteArray = new byte[byteArraySize];
      byte[] valueBytes = Encoding.UTF8.GetBytes(value);
      // Strings shorter than the field leave the rest zero, so "abc" in an 8-byte field gives
      // three bytes and five zeros; longer strings are cut to exactly SizeConst bytes with no
      // terminating zero.
      int valueBytesCopyCount = Math.Min(valueBytes.Length, byteArraySize);
      Array.Copy(valueBytes, byteArray, valueBytesCopyCount);
    }
    #endregion
  }

  sealed partial class ArenaX3DModelExporter
  {
    private Section CurrentSection;

    /// <summary>
    /// Each delegate field here is static, so a delegate assigned once serves every exporter
    /// instance; each one's signature fixes the element type it can select, key or filter.
    /// </summary>
    private static System.Func<global::ModelNodeList<global::Geometry2>, global::IndexGroup<global::ModelNodeList<global::Geometry2>, int[]>> pointGroupSelector;
    private static System.Func<global::IndexGroup<global::ModelNodeList<global::Geometry2>, int[]>, IEnumerable<int>> pointIndexSelector;
    private static System.Func<global::ModelNode<global::Geometry2>, global::Geometry2> SelectModelNode;
    private static System.Func<global::Geometry2, int> ModelOrderKey;
    /// <summary>
    /// These three selectors chain node lists into element groups, then into partitions holding
    /// three int arrays, then into a flat sequence of ints.
    /// </summary>
    private static System.Func<global::ModelNodeList<global::ModelPart>, global::ElementGroup<global::ModelNodeList<global::ModelPart>, IEnumerable<global::ModelPart>>> selectVertexGroups;
    private static System.Func<global::ElementGroup<global::ModelNodeList<global::ModelPart>, IEnumerable<global::ModelPart>>, global::ElementPartition<global::ModelNodeList<global::ModelPart>, int[], int[], int[]>> selectVertexGroupIndices;
    private static System.Func<global::ElementPartition<global::ModelNodeList<global::ModelPart>, int[], int[], int[]>, IEnumerable<int>> selectVertexIndices;
    private static System.Func<global::ModelNode<global::ModelPart>, global::ModelPart> SelectElementNode;
    /// <summary>
    /// Visible, selected and unselected parts each get a filter and a matching int order key, so
    /// the three subsets can be filtered and sorted the same way.
    /// </summary>
    private static System.Func<global::ModelPart, bool> IsVisibleElement;
    private static System.Func<global::ModelPart, int> VisibleElementOrderKey;
    private static System.Func<global::ModelPart, bool> IsSelectedElement;
    private static System.Func<global::ModelPart, int> SelectedElementOrderKey;
    private static System.Func<global::ModelPart, bool> IsUnselectedElement;
    private static System.Func<global::ModelPart, int> UnselectedElementOrderKey;
    /// <summary>
    /// Pairs each BlockType with an int position, and the next two selectors take the item and the
    /// position back out of the pair.
    /// </summary>
    private static System.Func<BlockType, int, global::IndexedPair<BlockType, int>> cachedChildSelector;
    private static System.Func<global::IndexedPair<BlockType, int>, BlockType> cachedItemSelector;
    private static System.Func<global::IndexedPair<BlockType, int>, int> cachedIndexSelector;
    /// <summary>
    /// Its signature matches ToBoxF3, mapping a Rect3D to a BoundsBox.
    /// </summary>
    private static System.Func<Rect3D, BoundsBox> cachedBoundsSelector;
    private static System.Func<BlockType, byte> cachedByteSelector;
    private static System.Func<global::ModelPart, global::AnimatedObject> modelObjectSelector;
    private static System.Func<global::AnimatedObject, bool> animatedObjectFilter;
    private static System.Func<global::AnimatedObject, bool> hasMeshNormals;
    private static System.Func<global::AnimatedObject, IEnumerable<global::AnimationLabel<Animation3D, string>>> motionSelector;
    private static System.Func<IEnumerable<global::AnimationLabel<Animation3D, string>>, IEnumerable<global::AnimationLabel<Animation3D, string>>> flattenAnimations;
    private static System.Func<global::AnimationLabel<Animation3D, string>, string> namedAnimationSelector;
    /// <summary>
    /// Filters names before each remaining one is paired with its position, then split into a
    /// string key and a ushort value.
    /// </summary>
    private static System.Func<string, bool> isNonEmptyName;
    private static System.Func<string, int, global::NameIndexPair<string, int>> indexedNameSelector;
    private static System.Func<global::NameIndexPair<string, int>, string> nameKeySelector;
    private static System.Func<global::NameIndexPair<string, int>, ushort> indexValueSelector;
    /// <summary>
    /// Reads the ushort value and the string key of a name-to-index entry, the same pair of types
    /// as materialIndexByName.
    /// </summary>
    private static System.Func<KeyValuePair<string, ushort>, ushort> entryValueSelector;
    private static System.Func<KeyValuePair<string, ushort>, string> entryNameSelector;
    private static System.Func<Animation3D, global::AnimationLabel<Animation3D, string>> animationLabelSelector;
    private static System.Func<global::ModelPart, IEnumerable<uint>> selectLayerIds;
    private static System.Func<IEnumerable<uint>, bool> hasAnyLayer;
    private static System.Func<IEnumerable<uint>, IEnumerable<uint>> flattenLayerIds;
    private static System.Func<global::ModelPart, BitmapSource> selectBitmaps;
    private static System.Func<BitmapSource, bool> hasBitmap;
    private static System.Func<global::IndexedPair<uint, int>, uint> pairKeyAsUint;
    private static System.Func<global::IndexedPair<uint, int>, int> pairValueAsInt;
    private static System.Func<global::IndexedPair<int, int>, int> intPairKey;
    private static System.Func<global::IndexedPair<int, int>, int> intPairValue;
    /// <summary>
    /// Two filters over image entries that map an int key to image bytes, followed by selectors for
    /// the key and the bytes.
    /// </summary>
    private static System.Func<KeyValuePair<int, byte[]>, bool> hasImageBytes;
    private static System.Func<KeyValuePair<int, byte[]>, bool> hasImageData;
    private static System.Func<KeyValuePair<int, byte[]>, int> entryKey;
    private static System.Func<KeyValuePair<int, byte[]>, byte[]> selectEntryBytes;
    /// <summary>
    /// Pairs an image entry with its position as a ushort, the same value type that imageIndices
    /// stores.
    /// </summary>
    private static System.Func<KeyValuePair<int, byte[]>, int, global::IndexedPair<int, ushort>> pairImageIndex;
    private static System.Func<global::IndexedPair<int, ushort>, int> indexedKey;
    private static System.Func<global::IndexedPair<int, ushort>, ushort> indexedValue;
    private static System.Func<KeyValuePair<int, byte[]>, byte[]> extractEntryBytes;
    private static System.Func<global::ModelPart, uint> layerIdOfPart;
    private static System.Func<ImageEntry, bool> hasEntryName;
    private static System.Func<ImageEntry, uint> materialLayerId;
    /// <summary>
    /// Pairs a layer id with an int position, with selectors returning the id as uint and the
    /// position as ushort, the key and value types of layerIndices.
    /// </summary>
    private static System.Func<ImageEntry, int, global::Pair<uint, int>> indexLayerPair;
    private static System.Func<global::Pair<uint, int>, uint> indexedLayerId;
    private static System.Func<global::Pair<uint, int>, ushort> indexedLayerIndex;
    private static System.Func<ImageEntry, string> materialName;
    private static System.Func<string, bool> hasLabel;
    private static System.Func<string, int, global::Couple<string, int>> makeNamedIndex;
    private static System.Func<global::Couple<string, int>, string> namedIndexName;
    private static System.Func<global::Couple<string, int>, ushort> namedIndexValue;
    private static System.Func<KeyValuePair<string, ushort>, ushort> nameValueOrder;
    private static System.Func<KeyValuePair<string, ushort>, string> nameOfEntry;
    private static System.Func<ImageEntry, uint> layerKeySelector;
    /// <summary>
    /// Filters and sort keys for plan records; sorting uses uint keys, and there are separate
    /// filters for name, color and texture.
    /// </summary>
    private static System.Func<PlanRecord, bool> hasMaterialName;
    private static System.Func<PlanRecord, bool> hasMaterialColor;
    private static System.Func<PlanRecord, uint> planSortKey;
    private static System.Func<PlanRecord, bool> hasMaterialTexture;
    private static System.Func<PlanRecord, uint> secondPlanSortKey;
    /// <summary>
    /// Camera records are filtered and then ordered by a uint key, then by yaw and pitch as
    /// doubles.
    /// </summary>
    private static System.Func<CameraRecord, bool> cameraFilter;
    private static System.Func<CameraRecord, uint> cameraSortKey;
    private static System.Func<CameraRecord, double> cameraYawKey;
    private static System.Func<CameraRecord, double> cameraPitchKey;
    private static System.Func<CameraRecord, uint> cameraFloorSelector;
    private static System.Func<FloorRecord, bool> floorFilter;
    private static System.Func<FloorRecord, uint> floorSortKey;
    private static System.Func<PlanRecord, string> planNameSelector;
    private static System.Func<PlanRecord, string> secondPlanNameSelector;
    private static System.Func<FloorRecord, string> floorNameSelector;
    private static System.Func<CameraRecord, string> cameraNameSelector;
    /// <summary>
    /// A second name filter and index pairing with the same shape as the earlier ones, ending in a
    /// ushort index.
    /// </summary>
    private static System.Func<string, bool> isValidName;
    private static System.Func<string, int, global::Couple<string, int>> nameIndexSelector;
    private static System.Func<global::Couple<string, int>, string> nameSelector;
    private static System.Func<global::Couple<string, int>, ushort> nameIndexValue;
    private static System.Func<KeyValuePair<string, ushort>, ushort> entryIndexKey;
    private static System.Func<KeyValuePair<string, ushort>, string> entryNameSelector2;
    private static System.Func<FloorRecord, byte[]> floorBytesSelector;
    private static System.Func<global::ModelPart, bool> hasNode;
    private static System.Func<global::ModelPart, IEnumerable<global::ExportItem>> selectNodeChildren;
    /// <summary>
    /// Pairs each export item with an int, and groupNodeEdges turns each resulting group into int
    /// pairs that selectEdgeX and selectEdgeY return as uint.
    /// </summary>
    private static System.Func<global::ExportItem, int, global::Twin<int, global::ExportItem>> pairNodeIndex;
    private static System.Func<global::Twin<int, global::ExportItem>, bool> hasNodeIndex;
    private static System.Func<global::Twin<int, global::ExportItem>, global::ExportItem> selectNodeValue;
    private static System.Func<global::Twin<int, global::ExportItem>, int> selectNodeIndex;
    private static System.Func<System.Linq.IGrouping<global::ExportItem, int>, int, IEnumerable<global::Duet<int, int>>> groupNodeEdges;
    private static System.Func<global::Duet<int, int>, uint> selectEdgeX;
    private static System.Func<global::Duet<int, int>, uint> selectEdgeY;
    private static System.Func<System.Linq.IGrouping<global::ExportItem, int>, global::ExportItem> selectGroupNode;
    private static System.Func<byte[], int> selectByteLength;
    /// <summary>
    /// Planes are paired with their positions, grouped by a Vector3 key, and each group is mapped
    /// to pairs of an int and a ushort.
    /// </summary>
    private static System.Func<global::Geometry2, IEnumerable<Plane3D>> selectPlanes;
    private static System.Func<Plane3D, int, global::Link<int, Vector3>> pairPlaneIndex;
    private static System.Func<global::Link<int, Vector3>, Vector3> selectPlaneVector;
    private static System.Func<IGrouping<Vector3, global::Link<int, Vector3>>, Vector3> selectVectorGroup;
    private static System.Func<IGrouping<Vector3, global::Link<int, Vector3>>, int, IEnumerable<global::IndexedPair<int, ushort>>> groupPlaneVectors;
    private static System.Func<global::IndexedPair<int, ushort>, int> selectPlaneIndex;
    private static System.Func<global::IndexedPair<int, ushort>, ushort> selectPlaneOffset;
    private static System.Func<Vector3, NormalVector> selectVector3F;
    /// <summary>
    /// Reduces a plane to a single float, the only scalar selector for planes.
    /// </summary>
    private static System.Func<Plane3D, float> selectPlaneDistance;
    /// <summary>
    /// Returns an int to itself, and selectChar maps an int to a char.
    /// </summary>
    private static System.Func<int, int> selectIdentity;
    private static System.Func<int, char> selectChar;
    /// <summary>
    /// Count selectors for face, edge and light lists, matched by the four flatten selectors below
    /// that expose each list as an IEnumerable.
    /// </summary>
    private static System.Func<System.Collections.Generic.List<FaceRecord2>, int> countNodes;
    private static System.Func<System.Collections.Generic.List<FaceEntry>, int> countFaces;
    private static System.Func<System.Collections.Generic.List<EdgeEntry>, int> countEdges;
    private static System.Func<System.Collections.Generic.List<LightEntry>, int> countLights;
    private static System.Func<System.Collections.Generic.List<FaceRecord2>, int> countNodeEntries;
    private static System.Func<global::ModelPart, IEnumerable<global::FaceSet>> selectFaceShapes;
    private static System.Func<global::FaceSet, bool> hasMaterial;
    private static System.Func<global::ModelPart, IEnumerable<global::LineObject>> selectLineShapes;
    private static System.Func<global::LineObject, bool> hasTextureEntry;
    /// <summary>
    /// Each flattener hands back its list as an IEnumerable of the same element type, ready for
    /// SelectMany over many lists.
    /// </summary>
    private static System.Func<System.Collections.Generic.List<FaceRecord2>, IEnumerable<FaceRecord2>> flattenNodes;
    private static System.Func<System.Collections.Generic.List<FaceEntry>, IEnumerable<FaceEntry>> flattenFaceGroups;
    private static System.Func<System.Collections.Generic.List<EdgeEntry>, IEnumerable<EdgeEntry>> flattenEdges;
    private static System.Func<System.Collections.Generic.List<LightEntry>, IEnumerable<LightEntry>> flattenLights;
  }
}
