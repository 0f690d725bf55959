/*
 * Small projection, filter and pair-building functions for the exporter's LINQ-style queries over
 * model parts, animations, layers, plan, floor and camera records, materials and plane normals.
 * They fall into three groups. Getters pull a key or value out of a pair. Has/Is predicates reject
 * null entries or pick records by orientation. Create functions pair an item with its sequence
 * position. Most positions are later narrowed to ushort by a matching getter. The only shared
 * state is the static animationLabelSelector delegate, which SelectAnimationLabels creates on
 * first use and reuses afterwards.
 */
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{

	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry3D;
	using CyteNo.TrendX.VisualModel.Base3D;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Media.Imaging;

	public sealed partial class ArenaX3DModelExporter
	{
		private static BlockType GetIndexedKey(IndexedPair<BlockType, int> itm)
		{
			return itm.First;
		}
		private static int GetIndexedIndex(IndexedPair<BlockType, int> itm)
		{
			return itm.Second;
		}
		private static BoundsBox ConvertBounds(Rect3D b)
		{
			return ToBoxF3(b);
		}
		private static byte ToByteId(BlockType cid)
		{
			// The cast keeps the low eight bits of the enum's underlying value, so any BlockType
			// above 255 wraps.
			return (byte) cid;
		}
		private static AnimatedObject AsCompositeElement(ModelPart elm)
		{
			// The "as" test yields null for parts that are not AnimatedObject instead of throwing,
			// so HasElement can filter those results out afterwards.
			return (object) elm as AnimatedObject;
		}
		private static bool HasElement(AnimatedObject elm)
		{
			return !(elm == null);
		}
		private static bool HasItems(AnimatedObject elm)
		{
			// SelectAnimationLabels reads elm.Animations.Items without a null check, so a caller
			// should pass only parts for which this returns true.
			return !((object) elm.Animations == null);
		}
		private static IEnumerable<AnimationLabel<Animation3D, string>> SelectAnimationLabels(AnimatedObject elm)
		{
			// The Items array is read now, but the labels are built lazily, each time the returned
			// sequence is enumerated.
			Animation3D[] animations = elm.Animations.Items;
			// The delegate is built once and stored in a static field, so later calls reuse it
			// instead of allocating a new one per animated part.
			if (animationLabelSelector == null)
			{
				animationLabelSelector = new Func<Animation3D, AnimationLabel<Animation3D, string>>(CreateAnimationLabel);
			}
			return System.Linq.Enumerable.Select<Animation3D, AnimationLabel<Animation3D, string>>((IEnumerable<Animation3D>) animations, animationLabelSelector);
		}
		private static IEnumerable<AnimationLabel<Animation3D, string>> PassThroughLabels(IEnumerable<AnimationLabel<Animation3D, string>> elm)
		{
			return elm;
		}
		private static string GetLabelText(AnimationLabel<Animation3D, string> itm)
		{
			return itm.v_;
		}
		private static bool IsNamePresent(string nam)
		{
			return !(nam == null);
		}
		private static NameIndexPair<string, int> CreateNameIndex(string nam, int idx)
		{
			return new NameIndexPair<string, int>(nam, idx);
		}
		private static string GetNameOfIndex(NameIndexPair<string, int> item)
		{
			return item.First;
		}
		private static ushort GetIndexAsUshort(NameIndexPair<string, int> item)
		{
			// The position is narrowed without a check in the default unchecked context, so index
			// 65536 becomes 0 and 65537 becomes 1.
			return (ushort) item.Second;
		}
		private static ushort GetUshortValue(KeyValuePair<string, ushort> pair)
		{
			return pair.Value;
		}
		private static string GetPairKey(KeyValuePair<string, ushort> pair)
		{
			return pair.Key;
		}
		private static AnimationLabel<Animation3D, string> CreateAnimationLabel(Animation3D anm)
		{
			int key = 18;
			// The animation's Id goes through TruncateGraphemes, together with a string that
			// Module.DecodeString builds at run time from the literal and key 18. GetLabelText
			// later reads the label's v_ field.
			return new AnimationLabel<Animation3D, string>(anm, TruncateGraphemes(anm.Id, global::Module.DecodeString("」」ྐུ午ཱྀུ།ཛྷฏྡྷ་ཱུྤྥྎྫྷྲྷྶྞྟྔྣྷྦྔཫྺྺྯྵྖྲྴྲྐྑྚ", key)));
		}
		private static IEnumerable<uint> GetSortedKeys(ModelPart elm)
		{
			return elm.MorphKeys();
		}
		private static bool HasKeys(IEnumerable<uint> cKeys)
		{
			return !(cKeys == null);
		}
		private static IEnumerable<uint> PassThroughKeys(IEnumerable<uint> cKeys)
		{
			return cKeys;
		}
		private static BitmapSource GetThumbnail(ModelPart elm)
		{
			return elm.GetImageBackTexture();
		}
		private static bool HasThumbnail(BitmapSource img)
		{
			return !((object) img == null);
		}
		private static uint GetUintKey(IndexedPair<uint, int> item)
		{
			return item.First;
		}
		private static int GetIntIndex(IndexedPair<uint, int> item)
		{
			return item.Second;
		}
		private static int GetIntKey(IndexedPair<int, int> item)
		{
			return item.First;
		}
		private static int GetIntValue(IndexedPair<int, int> item)
		{
			return item.Second;
		}
		private static bool HasByteData(KeyValuePair<int, byte[]> pair)
		{
			return !(pair.Value == null);
		}
		private static bool HasByteDataEntry(KeyValuePair<int, byte[]> pair)
		{
			return !(pair.Value == null);
		}
		private static int GetDataKey(KeyValuePair<int, byte[]> item)
		{
			return item.Key;
		}
		private static byte[] GetDataBytes(KeyValuePair<int, byte[]> item)
		{
			return item.Value;
		}
		private static IndexedPair<int, ushort> CreateIndexedEntry(KeyValuePair<int, byte[]> pair, int idx)
		{
			// The byte payload is dropped here; only the dictionary key and the entry's position,
			// narrowed to ushort, are kept.
			return new IndexedPair<int, ushort>(pair.Key, (ushort) idx);
		}
		private static int GetEntryKey(IndexedPair<int, ushort> item)
		{
			return item.First;
		}
		private static ushort GetEntryValue(IndexedPair<int, ushort> item)
		{
			return item.Second;
		}
		private static byte[] GetPairBytes(KeyValuePair<int, byte[]> pair)
		{
			return pair.Value;
		}
		private static uint GetElementId(ModelPart elm)
		{
			return elm.LayerId;
		}
		private ImageEntry CreateLayer(uint lay)
		{
			// This is the only instance member in the group, because ImageEntry.FromLayer needs
			// the exporter's current Model. It must therefore run on an exporter instance, not
			// from a static context.
			return ImageEntry.FromLayer(lay, this.Model);
		}
		private static bool HasLayer(ImageEntry lay)
		{
			return !(lay == null);
		}
		private static uint GetLayerId(ImageEntry lay)
		{
			return lay.LayerKey;
		}
		private static Pair<uint, int> CreateLayerIndex(ImageEntry lay, int idx)
		{
			return new Pair<uint, int>(lay.LayerKey, idx);
		}
		private static uint GetLayerIndexKey(Pair<uint, int> itm)
		{
			return itm.First;
		}
		private static ushort GetLayerIndexValue(Pair<uint, int> itm)
		{
			// Like the other ushort getters, this wraps positions above 65535 instead of failing.
			return (ushort) itm.Second;
		}
		private static string GetLayerName(ImageEntry lay)
		{
			return lay.Name;
		}
		private static bool HasName(string nam)
		{
			return !(nam == null);
		}
		private static Couple<string, int> CreateNamedIndex(string nam, int idx)
		{
			return new Couple<string, int>(nam, idx);
		}
		private static string GetNamedIndexName(Couple<string, int> itm)
		{
			return itm.Left;
		}
		private static ushort GetNamedIndexValue(Couple<string, int> itm)
		{
			return (ushort) itm.Right;
		}
		private static ushort GetNameUshortValue(KeyValuePair<string, ushort> pair)
		{
			return pair.Value;
		}
		private static string GetNameKey(KeyValuePair<string, ushort> pair)
		{
			return pair.Key;
		}
		private static uint GetLayerKey(ImageEntry lay)
		{
			return lay.LayerKey;
		}
		private static bool HasEntry(ArenaX3DModelExporter.PlanRecord itm)
		{
			return !(itm == null);
		}
		private static bool IsKindZero(ArenaX3DModelExporter.PlanRecord itm)
		{
			// IsKindZero and IsKindOne both hand on PlanKey through their matching getters. A
			// record whose Orientation is neither 0 nor 1 passes neither predicate.
			return itm.Orientation == 0;
		}
		private static uint GetZeroKindLayer(ArenaX3DModelExporter.PlanRecord itm)
		{
			return itm.PlanKey;
		}
		private static bool IsKindOne(ArenaX3DModelExporter.PlanRecord itm)
		{
			return itm.Orientation == 1;
		}
		private static uint GetOneKindLayer(ArenaX3DModelExporter.PlanRecord itm)
		{
			return itm.PlanKey;
		}
		private static bool HasCamera(CameraRecord itm)
		{
			return !(itm == null);
		}
		private static uint GetCameraId(CameraRecord itm)
		{
			// GetCameraKey returns the same FloorKey value, so either getter can serve as the
			// camera's floor key.
			return itm.FloorKey;
		}
		private static double GetCameraY(CameraRecord itm)
		{
			return itm.Origin.Y;
		}
		private static double GetCameraX(CameraRecord itm)
		{
			return itm.Origin.X;
		}
		private static uint GetCameraKey(CameraRecord cam)
		{
			return cam.FloorKey;
		}
		private static bool HasFloorItem(FloorRecord itm)
		{
			return !(itm == null);
		}
		private static uint GetFloorLevel(FloorRecord itm)
		{
			return itm.FloorKey;
		}
		private static string GetEntryName(ArenaX3DModelExporter.PlanRecord itm)
		{
			return itm.Name;
		}
		private static string GetEntryLabel(ArenaX3DModelExporter.PlanRecord itm)
		{
			return itm.Name;
		}
		private static string GetFloorName(FloorRecord itm)
		{
			return itm.Name;
		}
		private static string GetCameraLabel(CameraRecord itm)
		{
			return itm.Name;
		}
		private static bool HasLabelName(string nam)
		{
			return !(nam == null);
		}
		private static Couple<string, int> CreateLabelIndex(string nam, int idx)
		{
			return new Couple<string, int>(nam, idx);
		}
		private static string GetLabelIndexName(Couple<string, int> item)
		{
			return item.Left;
		}
		private static ushort GetLabelIndexValue(Couple<string, int> item)
		{
			return (ushort) item.Right;
		}
		private static ushort GetLabelValue(KeyValuePair<string, ushort> pair)
		{
			return pair.Value;
		}
		private static string GetLabelKey(KeyValuePair<string, ushort> pair)
		{
			return pair.Key;
		}
		private static byte[] ConvertFloorData(FloorRecord flr)
		{
			return EncodeImageData(flr);
		}
		private static bool IsCompositeElement(ModelPart elm)
		{
			// This is the boolean form of AsCompositeElement: it tests the type without producing
			// a reference.
			return (object) elm is AnimatedObject;
		}
		private static IEnumerable<ExportItem> GetMaterials(ModelPart elm)
		{
			return elm.MorphChildrenTree();
		}
		private static Twin<int, ExportItem> CreateMaterialEntry(ExportItem mtr, int idx)
		{
			// Position comes first and the material second, so HasMaterial and GetMaterial read
			// Tail while GetMaterialIndex reads Head.
			return new Twin<int, ExportItem>(idx, mtr);
		}
		private static bool HasMaterial(Twin<int, ExportItem> itm)
		{
			return !(itm.Tail == null);
		}
		private static ExportItem GetMaterial(Twin<int, ExportItem> itm)
		{
			return itm.Tail;
		}
		private static int GetMaterialIndex(Twin<int, ExportItem> itm)
		{
			return itm.Head;
		}
		private static IEnumerable<Duet<int, int>> SelectGroupedIndices(IGrouping<ExportItem, int> grp, int idxGrp)
		{
			GroupIndexer indexer;
			// A fresh indexer object per group holds this group's position in offset. The delegate
			// returned by Select keeps that object alive, so the offset still applies when the
			// sequence is enumerated later.
			indexer = new GroupIndexer();
			indexer.offset = idxGrp;
			// Each int in the group passes through indexer.ApplyOffset, which sees the offset
			// stored above.
			return System.Linq.Enumerable.Select<int, Duet<int, int>>((IEnumerable<int>)grp, new Func<int, Duet<int, int>>(indexer.ApplyOffset));
		}
		private static uint GetGroupFirst(Duet<int, int> itm)
		{
			// Min and Max are reinterpreted as uint, so a negative value such as -1 becomes
			// 4294967295.
			return (uint) itm.Min;
		}
		private static uint GetGroupSecond(Duet<int, int> itm)
		{
			return (uint) itm.Max;
		}
		private static ExportItem GetGroupKey(IGrouping<ExportItem, int> grp)
		{
			return grp.Key;
		}
		private static int GetDataLength(byte[] dat)
		{
			return dat.Length;
		}
		private static IEnumerable<Plane3D> GetPlanes(Geometry2 cls)
		{
			return cls.Planes;
		}
		private static Link<int, Vector3> CreateNormalEntry(Plane3D pln, int idx)
		{
			// Grouping these entries by Value relies on Vector3 equality, so planes with equal
			// normals end up in one group while each keeps its own position.
			return new Link<int, Vector3>(idx, pln.Normal);
		}
		private static Vector3 GetNormalVector(Link<int, Vector3> itm)
		{
			return itm.Value;
		}
		private static Vector3 GetNormalGroupKey(IGrouping<Vector3, Link<int, Vector3>> grp)
		{
			return grp.Key;
		}
		private static IEnumerable<IndexedPair<int, ushort>> SelectNormalGroupIndices(IGrouping<Vector3, Link<int, Vector3>> grp, int idx)
		{
			VertexIndexer indexer;
			indexer = new VertexIndexer();
			// As in SelectGroupedIndices, the group's position goes into a per-call indexer that
			// ToKeyValue reads for every link in the group.
			indexer.index = idx;
			return System.Linq.Enumerable.Select<Link<int, Vector3>, IndexedPair<int, ushort>>((IEnumerable<Link<int, Vector3>>)grp, new Func<Link<int, Vector3>, IndexedPair<int, ushort>>(indexer.ToKeyValue));
		}
		private static int GetVertexIndex(IndexedPair<int, ushort> itm)
		{
			return itm.First;
		}
		private static ushort GetVertexIndexValue(IndexedPair<int, ushort> itm)
		{
			return itm.Second;
		}
		private static ArenaX3DModelExporter.NormalVector ConvertNormal(Vector3 nml)
		{
			// ToVector3F converts the normal into the exporter's NormalVector form.
			return ToVector3F(nml);
		}
		private static float ConvertOffset(Plane3D pln)
		{
			// ToSingle narrows the plane offset to float, so digits beyond float precision are
			// lost.
			return ToSingle(pln.Offset);
		}
		private static int ToDisplayCodePoint(int chr)
		{
			// Code points above 0xFFFF cannot fit in one UTF-16 char, so they are replaced with
			// the fixed code point 9632. For example, 0x1F600 becomes 9632, while 0x41 passes
			// through unchanged.
			if (chr > char.MaxValue)
			{
				return 9632;
			}
			return chr;
		}
		private static char ToCharacter(int chr)
		{
			// The cast keeps the low 16 bits of the value. Values from ToDisplayCodePoint fit
			// unless they are negative.
			return (char) chr;
		}
		private static int CountVerticesMain(List<FaceRecord2> vtx)
		{
			return vtx.Count;
		}
		private static int CountVerticesAlt(List<FaceEntry> vtx)
		{
			return vtx.Count;
		}
		private static int CountVerticesBase(List<EdgeEntry> vtx)
		{
			return vtx.Count;
		}
		private static int CountVerticesExtra(List<LightEntry> vtx)
		{
			return vtx.Count;
		}
		private static int CountVerticesSecondary(List<FaceRecord2> vtx)
		{
			return vtx.Count;
		}
		/// <summary>
		/// MorphChildren supplies the meshes, and HasMesh removes null entries from that sequence.
		/// </summary>
		private static IEnumerable<FaceSet> GetMeshes(ModelPart elm)
		{
			return elm.MorphChildren();
		}
		private static bool HasMesh(FaceSet msh)
		{
			return !(msh == null);
		}
		private static IEnumerable<LineObject> GetNodes(ModelPart elm)
		{
			// Lines from MorphLines are filtered the same way by HasNode.
			return elm.MorphLines();
		}
		private static bool HasNode(LineObject lns)
		{
			return !(lns == null);
		}
	}

}
