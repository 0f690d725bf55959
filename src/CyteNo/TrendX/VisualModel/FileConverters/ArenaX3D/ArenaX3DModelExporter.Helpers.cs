namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Media.Imaging;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry3D;
	using CyteNo.TrendX.VisualModel.Base3D;

	/// <summary>
	/// The exporter's helpers that hold a value for a selector (the cursors, factories and matchers), the
	/// faces of an animated model's node, and the block of materials.
	/// </summary>
	public sealed partial class ArenaX3DModelExporter
	{
		/// <summary>
		/// Writes the materials of the animated models, each equal material once: the number of materials and
		/// the bytes of all of them, each material's kind, blending and offset, then the bytes one after another.
		/// </summary>
		private void WriteFooter()
		{
			MeshChunk[] chunks;
			byte[][] chunkData;
			this.BuildMeshChunks(out chunks, out chunkData);
			if (selectByteLength == null)
			{
				selectByteLength = GetDataLength;
			}
			IndexRange header = default(IndexRange);
			header.Start = (uint)chunks.Length;
			header.Length = (uint)chunkData.Sum(selectByteLength);
			WriteStruct(this.writer, header);
			WriteArray(this.writer, chunks);
			WriteArray(this.writer, chunkData.SelectMany(data => data).ToArray());
		}

		/// <summary>
		/// The faces of a node's meshes: each mesh's range of indices and vertex buffer (taken in the order the
		/// meshes were laid out), its material's index in the block of materials, and its kind of vertices.
		/// </summary>
		private IEnumerable<IndexedFace> ExpandNode(MeshGraph.MeshNode node)
		{
			foreach (FaceSet faces in node.Faces)
			{
				VertexType vertexType;
				ushort buffer;
				uint start;
				uint count;
				this.ReadNextMeshVertex(out vertexType, out buffer, out start, out count);
				IndexedFace face = default(IndexedFace);
				face.Start = start;
				face.Count = count;
				face.Offset = buffer;
				face.Material = (ushort)this.AllocateIndex();
				face.Kind = GetVertexFlags(vertexType);
				yield return face;
			}
		}

		private sealed partial class BuildState
		{
			/// <summary>The number of entries laid out so far.</summary>
			public uint Position;

			/// <summary>The same as the overload for lights, for the other kinds of vertices (points, faces, edges).</summary>
			public uint AddEdges<T>(List<T> entries)
			{
				Position += (uint)entries.Count;
				return Position;
			}
		}

		private sealed class ExportContext2
		{
			public ModelExtension3D Extension;

			public PlanRecord CreatePlan(uint key)
			{
				return PlanRecord.FromPlan(key, this.Extension);
			}

			public CameraRecord CreateCamera(uint key)
			{
				return CameraRecord.FromCamera(key, this.Extension);
			}

			public FloorRecord CreateFloor(uint key)
			{
				return FloorRecord.FromFloor(key, this.Extension);
			}
		}

		private sealed class CameraSearchContext
		{
			public ExportContext2 factory;
			public FloorRecord floor;

			public bool MatchesFloor(CameraRecord camera)
			{
				return camera.FloorKey == this.floor.FloorKey;
			}

			public bool DoesNotMatchFloor(CameraRecord camera)
			{
				return !this.MatchesFloor(camera);
			}
		}

		private sealed class FloorIdMatcher
		{
			public uint floorKey;

			public bool MatchesKey(FloorRecord floor)
			{
				return floor.FloorKey == this.floorKey;
			}
		}

		/// <summary>Numbers the image keys and the shapes' own images in one count.</summary>
		private sealed class ImageIndexer
		{
			public ArenaX3DModelExporter owner;
			public BitmapSource[] Images;
			public int nextIndex;

			public IndexedPair<uint, int> AssignUintIndex(uint key)
			{
				return new IndexedPair<uint, int>(key, this.nextIndex++);
			}

			public IndexedPair<int, int> AssignImageIndex(BitmapSource image, int index)
			{
				return new IndexedPair<int, int>(index, this.nextIndex++);
			}

			public KeyValuePair<int, byte[]> EncodeImage(KeyValuePair<int, int> pair)
			{
				return new KeyValuePair<int, byte[]>(pair.Value, EncodeBitmap(this.Images[pair.Key], false));
			}
		}

		/// <summary>A plane's index to the index of its normal.</summary>
		private sealed class IndexMap
		{
			public Dictionary<int, ushort> indexMap;

			public ushort Lookup(Plane3D plane, int index)
			{
				return this.indexMap[index];
			}
		}

		private sealed class VertexIndexer
		{
			public int index;

			public IndexedPair<int, ushort> ToKeyValue(Link<int, Vector3> plane)
			{
				return new IndexedPair<int, ushort>(plane.Key, (ushort)this.index);
			}
		}

		private sealed class GroupIndexer
		{
			public int offset;

			public Duet<int, int> ApplyOffset(int index)
			{
				return new Duet<int, int>(index, this.offset);
			}
		}

		private sealed class CodePointConverter
		{
			public string text;

			/// <summary>The code point at the index; a broken surrogate gives U+25A0.</summary>
			public int CodePointAt(int index)
			{
				try
				{
					return char.ConvertToUtf32(this.text, index);
				}
				catch (ArgumentException)
				{
					return 9632;
				}
			}
		}

		/// <summary>Whether a vertex buffer of 16-bit indices is too full for the points of a mesh.</summary>
		private sealed class CodePointRangeCheck
		{
			public int offset;

			public bool IsOverflow(int size)
			{
				return (long)size + this.offset > 0x10000;
			}
		}

		private sealed class PointSelector
		{
			public FaceSet source;
			public ArenaX3DModelExporter owner;

			public FaceRecord2 CreateVertex(int index)
			{
				FaceRecord2 vertex = default(FaceRecord2);
				vertex.Position = this.owner.MeshPointToVertex(this.source, index);
				return vertex;
			}
		}

		private sealed class FaceFactory
		{
			public FaceSet source;
			public ArenaX3DModelExporter owner;

			public FaceEntry CreateFace(int index)
			{
				FaceEntry vertex = default(FaceEntry);
				vertex.Min = this.owner.MeshPointToVertex(this.source, index);
				vertex.Max = this.owner.MeshNormalToVertex(this.source, index);
				return vertex;
			}
		}

		private sealed class EdgeFactory
		{
			public FaceSet source;
			public ArenaX3DModelExporter owner;

			public EdgeEntry CreateEdge(int index)
			{
				EdgeEntry vertex = default(EdgeEntry);
				vertex.Position = this.owner.MeshPointToVertex(this.source, index);
				vertex.Uv = this.owner.MeshTextureCoordinate(this.source, index);
				return vertex;
			}
		}

		private sealed class TriangleContext
		{
			public FaceSet source;
			public ArenaX3DModelExporter owner;

			public LightEntry CreateTriangle(int index)
			{
				LightEntry vertex = default(LightEntry);
				vertex.Position = this.owner.MeshPointToVertex(this.source, index);
				vertex.Normal = this.owner.MeshNormalToVertex(this.source, index);
				vertex.Uv = this.owner.MeshTextureCoordinate(this.source, index);
				return vertex;
			}
		}

		private sealed class MaterialEntry
		{
			public LineObject source;
			public ArenaX3DModelExporter owner;

			public FaceRecord2 CreatePolygon(int index)
			{
				FaceRecord2 vertex = default(FaceRecord2);
				vertex.Position = this.owner.LinePointToVertex(this.source, index);
				return vertex;
			}
		}
	}
}
