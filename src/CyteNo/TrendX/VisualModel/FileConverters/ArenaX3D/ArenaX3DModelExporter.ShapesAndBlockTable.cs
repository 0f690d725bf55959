/*
 * Writes the model, line and mesh parts of a scene into ShapeWriter and builds a table of sized
 * blocks in this.writer. WriteModel, WriteVertexBlock and WriteIndexBlock each check the part's
 * runtime type and return null when it does not match; otherwise they write a header and its
 * arrays, then return a chunk code. WriteModel flattens the node tree and then walks the list
 * twice in the same order, once for faces and once for submesh records. During that walk
 * BuildSubmesh carries running vertex and child counters from one node to the next.
 * IndexDataSource writes a header, a placeholder size table and one block per block type, then
 * seeks back to fill in the measured sizes. The remaining helpers convert enum and option values
 * into the format's flag types.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
    /// <summary>ARENA X3D model exporter.</summary>
    public sealed partial class ArenaX3DModelExporter
    {
        #region Private Methods
        #region CollectNodes(MeshNode,List<MeshNode>)
        /// <summary>
        /// Breadth-first order: every node is added before its children, siblings are adjacent, and the root always
        /// lands at index 0. A null Children array makes the node a leaf. This is the order of MeshNode.Descendants,
        /// which the model's faces and materials follow.
        /// </summary>
        private static void CollectNodes(MeshGraph.MeshNode node, List<MeshGraph.MeshNode> nodes)
        {
            // Appends to the list rather than replacing its contents, so the root is at index 0
            // only when the caller passes an empty list.
            nodes.AddRange(node.Descendants());
        }
        #endregion
        #region BuildSubmesh(MeshNode,ref UInt32,ref UInt16)
        /// <summary>
        /// Turns one node into a MaterialRef and advances two counters shared across the walk:
        /// vertexOffset becomes the node's start in the combined vertex range, and nextChild
        /// becomes its first child's index. Example: with vertexOffset 20 and nextChild 3, a node
        /// with 12 positions, 10 normals and 2 children gets Offset 20, Length 10, Parent 3 and
        /// Level 2, and the counters end at 30 and 5.
        /// </summary>
        private MaterialRef BuildSubmesh(MeshGraph.MeshNode node, ref uint vertexOffset, ref ushort nextChild)
        {
            ushort liMaterialIndex;
            uint liOffset;
            int liPositionCount;
            int liNormalCount;
            uint liLength;
            ushort liFirstChild;
            ushort liChildCount;
            // LookupNodeIndex yields UInt16.MaxValue for a missing, empty or unregistered name, so
            // Bone holds that value when the node has no resolvable material.
            liMaterialIndex = this.LookupNodeIndex(node.MaterialName);
            liOffset = vertexOffset;
            liPositionCount = node.Positions != null ? node.Positions.Length : 0;
            liNormalCount = node.Normals != null ? node.Normals.Length : 0;
            // Only vertices that have both a position and a normal are counted, and a null array
            // counts as 0, so a node without normals contributes length 0 and leaves vertexOffset
            // unchanged.
            liLength = (uint)System.Math.Min(liPositionCount, liNormalCount);
            liFirstChild = nextChild;
            liChildCount = (ushort)(node.Children != null ? node.Children.Length : 0);
            vertexOffset = vertexOffset + liLength;
            nextChild = (ushort)(nextChild + liChildCount);
            return new MaterialRef()
                {
                    Transform = ToMatrix4F(node.Transform),
                    Offset = liOffset,
                    Length = liLength,
                    Bone = liMaterialIndex,
                    Parent = liFirstChild,
                    Level = liChildCount
                };
        }
        #endregion
        #region WriteModel(ModelPart)
        /// <summary>
        /// Returns null without writing anything when the part is not an AnimatedObject.
        /// </summary>
        private ChunkCode? WriteModel(ModelPart part)
        {
            AnimatedObject loModel;
            loModel = part as AnimatedObject;
            if (loModel == null)
            {
                return null;
            }
            List<MeshGraph.MeshNode> loNodes;
            ushort liFirstItem;
            ushort liItemCount;
            uint liVertexOffset;
            ushort liNextChild;
            IndexedFace[] loFaces;
            MaterialRef[] loMaterialRefs;
            ModelHeader loHeader;
            loNodes = new List<MeshGraph.MeshNode>();
            CollectNodes(loModel.RootNode, loNodes);
			// Reserves a contiguous range of animation item indices for the header; a model
			// without animations gets first item 0 and count 0.
			this.AllocateItemRange(loModel.Animations, out liFirstItem, out liItemCount);
            liVertexOffset = 0u;
            // Child numbering starts at 1, after the root at index 0 of the flattened list.
            liNextChild = 1;
            loFaces =
                loNodes.SelectMany(nod => this.ExpandNode(nod)).ToArray();
            // ToArray runs the Select eagerly and in list order, so each BuildSubmesh call sees
            // the counters left by the node before it; the captured locals are passed by ref.
            // Faces and submesh records both follow the order of loNodes.
            loMaterialRefs =
                loNodes.Select(nod => this.BuildSubmesh(nod, ref liVertexOffset, ref liNextChild)).ToArray();
            // Index0 holds the submesh count, truncated to ushort; Index1 and Index2 hold the
            // reserved animation range.
            loHeader =
                new ModelHeader()
				{
					Edge = ToBoxF3(loModel.Bounds.Actual),
					Index0 = (ushort)loMaterialRefs.Length,
					Index1 = liFirstItem,
					Index2 = liItemCount
				};
            // Written in a fixed order: the header, then the submesh records, then the faces.
            WriteStruct(this.ShapeWriter, loHeader);
            WriteArray(this.ShapeWriter, loMaterialRefs);
            WriteArray(this.ShapeWriter, loFaces);
            return (ChunkCode)164;
        }
        #endregion
        #region GetIndexFlags(VertexType)
		/// <summary>
		/// Only Vertex0Index16 sets bit 1 on top of None7; every other type, including unlisted
		/// values, returns None7 unchanged.
		/// </summary>
		private static ImportOptions GetIndexFlags(VertexType vertexType)
		{
			ImportOptions loOptions =
				ImportOptions.None7;
			switch (vertexType)
			{
				case VertexType.Vertex0Index32:
				{
					break;
				}
				case VertexType.Vertex0Index16:
                {
                    loOptions =
						loOptions | (ImportOptions)1;
                    break;
                }
				default:
				{
					break;
				}
			}
			return loOptions;
		}
		#endregion
		#region WriteVertexBlock(ModelPart)
		/// <summary>
		/// Writes one SkinRecord per line part, filled from the descriptor that ReadNextLineVertex
		/// returns. Start goes to VertexIndex, end to NormalIndex and count to GroupId. The part's
		/// StyleIndex goes to UvIndex.
		/// </summary>
		private ChunkCode? WriteVertexBlock(ModelPart part)
		{
			LinePart loLine;
			VertexType loVertexType;
			ushort liCount;
			uint liStart;
			uint liEnd;
			ImportOptions loOptions;
			SkinRecord loRecord;
			loLine = part as LinePart;
			if (loLine == null)
			{
				return null;
			}
			this.ReadNextLineVertex(out loVertexType, out liCount, out liStart, out liEnd);
			loOptions = GetIndexFlags(loVertexType);
			loRecord =
				new SkinRecord()
				{
					VertexIndex = liStart,
					NormalIndex = liEnd,
					UvIndex = loLine.StyleIndex,
					GroupId = liCount,
					Options = loOptions
				};
			WriteStruct(this.ShapeWriter, loRecord);
			return (ChunkCode)176;
		}
		#endregion
		#region GetVertexFlags(VertexType)
        /// <summary>
        /// Maps the eight vertex types to values 0–7, ORed onto None12. The Index32 variants give
        /// the digit in their name (0–3), and the Index16 variants add 4, so Vertex2Index16 gives
        /// 6. Vertex0Index32 and unlisted values leave None12 unchanged.
        /// </summary>
        private static VertexFlags GetVertexFlags(VertexType vertexType)
        {
            VertexFlags loVertexFlags =
                VertexFlags.None12;
            switch (vertexType)
            {
                case VertexType.Vertex0Index32:
                {
                    break;
                }
                case VertexType.Vertex1Index32:
                {
                    loVertexFlags =
                        loVertexFlags | (VertexFlags)1;
                    break;
                }
                case VertexType.Vertex2Index32:
                {
                    loVertexFlags =
                        loVertexFlags | (VertexFlags)2;
                    break;
                }
                case VertexType.Vertex3Index32:
                {
                    loVertexFlags =
                        loVertexFlags | (VertexFlags)3;
                    break;
                }
                case VertexType.Vertex0Index16:
                {
                    loVertexFlags =
                        loVertexFlags | (VertexFlags)4;
                    break;
                }
                case VertexType.Vertex1Index16:
                {
                    loVertexFlags =
                        loVertexFlags | (VertexFlags)5;
                    break;
                }
                case VertexType.Vertex2Index16:
                {
                    loVertexFlags =
                        loVertexFlags | (VertexFlags)6;
                    break;
                }
                case VertexType.Vertex3Index16:
                {
                    loVertexFlags =
                        loVertexFlags | (VertexFlags)7;
                    break;
                }
                default:
                {
                    break;
                }
            }
            return loVertexFlags;
        }
        #endregion
		#region WriteIndexBlock(ModelPart)
		/// <summary>
		/// Serializes the mesh to bytes before reading the next mesh vertex descriptor. The header
		/// stores the start, the end, the count (in Flags) and the vertex flags, and the serialized
		/// bytes follow it.
		/// </summary>
		private ChunkCode? WriteIndexBlock(ModelPart part)
		{
			MeshPart loMesh;
			byte[] aoData;
			VertexType loVertexType;
			ushort liCount;
			uint liStart;
			uint liEnd;
			VertexFlags loVertexFlags;
			IndexBufferHeader loHeader;
			loMesh = part as MeshPart;
			if (loMesh == null)
			{
				return null;
			}
			aoData = this.SerializeMesh(loMesh.Mesh);
			this.ReadNextMeshVertex(out loVertexType, out liCount, out liStart, out liEnd);
			loVertexFlags = GetVertexFlags(loVertexType);
			loHeader =
				new IndexBufferHeader()
				{
					Index0 = liStart,
					Index1 = liEnd,
					Flags = liCount,
					Kind = loVertexFlags
				};
			WriteStruct(this.ShapeWriter, loHeader);
			WriteArray(this.ShapeWriter, aoData);
			return (ChunkCode)160;
		}
		#endregion
		#region IndexDataSource()
		/// <summary>
		/// Writes the block table to this.writer and returns the stream position where the table
		/// starts. The layout is the CommandTableHeader, one byte per block type, one size per
		/// block type, and then the blocks themselves. Blocks appear in Enum.GetValues order, which
		/// is sorted by underlying value.
		/// </summary>
		private uint IndexDataSource()
		{
			uint liStart;
			BlockType[] aoBlockTypes;
			uint[] aoSizes;
			Dictionary<BlockType, int> loIndexByType;
			CommandTableHeader loHeader;
			long liSizesPosition;
			long liBlockStart;
			long liBlockEnd;
			long liEnd;
			// Flushing before each Position read makes the position count every byte written so
			// far.
			this.writer.Flush();
			liStart = (uint)this.writer.BaseStream.Position;
			aoBlockTypes = (BlockType[])Enum.GetValues(typeof(BlockType));
			aoSizes = new uint[aoBlockTypes.Length];
			loIndexByType =
				aoBlockTypes
					.Select<BlockType, IndexedPair<BlockType, int>>(CreateIndexPair)
					.ToDictionary<IndexedPair<BlockType, int>, BlockType, int>(GetIndexedKey, GetIndexedIndex);
			// Kind records how many block types follow, matching the lengths of the type-id and
			// size arrays.
			loHeader =
				new CommandTableHeader()
				{
					First = ToBoxF3(this.ModelBounds),
					Second = ToBoxF3(this.ElementBounds),
					Points = this.LayerBounds.Select<Rect3D, BoundsBox>(ConvertBounds).ToArray(),
					Kind = (byte)aoBlockTypes.Length
				};
			WriteStruct(this.writer, loHeader);
			WriteArray(this.writer, aoBlockTypes.Select<BlockType, byte>(ToByteId).ToArray());
			this.writer.Flush();
			// Records where the size table starts. Zeros are written there now because a block's
			// size is known only after the block has been written.
			liSizesPosition = this.writer.BaseStream.Position;
			WriteArray(this.writer, aoSizes);
			foreach (BlockType loBlockType in aoBlockTypes)
			{
				this.writer.Flush();
				liBlockStart = this.writer.BaseStream.Position;
				// A block type with no case here writes nothing, so its recorded size stays 0.
				switch (loBlockType)
				{
					case BlockType.None9:
					{
						this.WriteBackground();
						break;
					}
					case BlockType.Header:
					{
						this.WriteGeometryTable();
						break;
					}
					case BlockType.Body:
					{
						this.WriteImageTable();
						break;
					}
					case BlockType.Footer:
					{
						WriteFooter();
						break;
					}
					case BlockType.Marker:
					{
						this.WriteHeader2();
						break;
					}
					case BlockType.Trailer:
					{
						this.WriteModel2();
						break;
					}
					case BlockType.Padding:
					{
						WriteBinaryFile();
						break;
					}
					case BlockType.Extended:
					{
						this.WriteModel();
						break;
					}
				}
				this.writer.Flush();
				liBlockEnd = this.writer.BaseStream.Position;
				// Each size is the position difference around that block's write, stored at the
				// slot loIndexByType gives for its type.
				aoSizes[loIndexByType[loBlockType]] = (uint)(liBlockEnd - liBlockStart);
			}
			this.writer.Flush();
			liEnd = this.writer.BaseStream.Position;
			// Seeks back and overwrites the zero placeholders with the filled array of the same
			// length, then returns to the end so later writes append. Seek takes an int offset, so
			// both positions must fit in Int32.
			this.writer.Seek((int)liSizesPosition, SeekOrigin.Begin);
			WriteArray(this.writer, aoSizes);
			this.writer.Seek((int)liEnd, SeekOrigin.Begin);
			return liStart;
		}
		#endregion
		#region LookupNodeIndex(String)
		/// <summary>
		/// Returns the index stored in materialIndexByName; null, empty or unregistered names all
		/// give UInt16.MaxValue.
		/// </summary>
		private ushort LookupNodeIndex(string materialName)
		{
			ushort liIndex;
			if (string.IsNullOrEmpty(materialName))
			{
				return UInt16.MaxValue;
			}
			if (this.materialIndexByName.TryGetValue(materialName, out liIndex))
			{
				return liIndex;
			}
			return UInt16.MaxValue;
		}
		#endregion
		#region AllocateItemRange(Animations3D,out UInt16,out UInt16)
		/// <summary>
		/// Hands out consecutive item indices starting from currentIndex. Example: currentIndex 5,
		/// 3 items and itemLimit 8 give firstItem 5, itemCount 3 and currentIndex 8, which is
		/// allowed because only exceeding the limit throws; 4 items would reach 9 and throw. The
		/// counter is advanced before the check, so it stays advanced after a throw.
		/// </summary>
		private void AllocateItemRange(Animations3D animations, out ushort firstItem, out ushort itemCount)
		{
			if (animations == null)
			{
				itemCount = 0;
				firstItem = 0;
				return;
			}
			itemCount = (ushort)animations.Items.Length;
			firstItem = this.currentIndex;
			this.currentIndex += itemCount;
			if (this.currentIndex > this.itemLimit)
			{
				throw new ArgumentOutOfRangeException();
			}
		}
		#endregion
		#region GetAnimationOptions(Animation3D)
		/// <summary>
		/// Trigger value 1 maps to TriggerAlways; 0 and any other value map to None.
		/// </summary>
		private AnimationOptions GetAnimationOptions(Animation3D animation)
		{
			AnimationOptions loOptions =
				AnimationOptions.None;
			switch (animation.Trigger)
			{
				case (AnimationTrigger3D)0:
				{
					loOptions = AnimationOptions.None;
					break;
				}
				case (AnimationTrigger3D)1:
				{
					loOptions = AnimationOptions.TriggerAlways;
					break;
				}
			}
			return loOptions;
		}
		#endregion
		#region GetMotionOptions(Motion3D)
		private static MotionOptions GetMotionOptions(Motion3D motion)
		{
			// IsRoundTrip sets bit 1; otherwise the result is None.
			MotionOptions loOptions = MotionOptions.None;
			if (motion.IsRoundTrip)
			{
				loOptions = loOptions | (MotionOptions)1;
			}
			return loOptions;
		}
		#endregion
		#region GetMotionSequenceOptions(MotionSequence3D)
		/// <summary>
		/// Sequence types 1–9 each select exactly one named option, replacing the value rather than
		/// combining flags; 0 and unlisted values give None.
		/// </summary>
		private static MotionSequenceOptions GetMotionSequenceOptions(MotionSequence3D sequence)
		{
			MotionSequenceOptions loOptions =
                MotionSequenceOptions.None;
            switch (sequence.Type)
            {
                case (MotionSequenceType3D)1:
				{
					loOptions =
							MotionSequenceOptions.TypeVisibility;
					break;
				}
                case (MotionSequenceType3D)2:
				{
					loOptions =
							MotionSequenceOptions.TypeScalingCenter;
					break;
				}
                case (MotionSequenceType3D)3:
				{
					loOptions =
							MotionSequenceOptions.TypeScalingRotation;
					break;
				}
                case (MotionSequenceType3D)4:
				{
					loOptions =
							MotionSequenceOptions.TypeScaling;
					break;
				}
                case (MotionSequenceType3D)5:
				{
					loOptions =
							MotionSequenceOptions.TypeRotationCenter;
					break;
				}
                case (MotionSequenceType3D)6:
				{
					loOptions =
							MotionSequenceOptions.TypeRotationAxis;
					break;
				}
                case (MotionSequenceType3D)7:
				{
					loOptions =
							MotionSequenceOptions.TypeAxisRotation;
					break;
				}
                case (MotionSequenceType3D)8:
				{
					loOptions =
							MotionSequenceOptions.TypeQuaternionRotation;
					break;
				}
                case (MotionSequenceType3D)9:
				{
					loOptions =
							MotionSequenceOptions.TypeTranslation;
					break;
				}
			}
			return loOptions;
		}
		#endregion
		#region ToVector4(Double[])
		/// <summary>
		/// Copies up to four components by position, and any missing ones stay 0. Arrays of length
		/// 0 or longer than 4 match no case and yield an all-zero vector, not their first four
		/// values.
		/// </summary>
		private Vector4 ToVector4(Double[] values)
		{
			Vector4 loPoint4 = default(Vector4);
			switch (values.Length)
			{
                case 1:
                {
					loPoint4.X = values[0];
                    break;
                }
				case 2:
				{
					loPoint4.X = values[0];
					loPoint4.Y = values[1];
                    break;
				}
				case 3:
				{
					loPoint4.X = values[0];
					loPoint4.Y = values[1];
					loPoint4.Z = values[2];
					break;
				}
				case 4:
				{
					loPoint4.X = values[0];
					loPoint4.Y = values[1];
					loPoint4.Z = values[2];
					loPoint4.W = values[3];
					break;
				}
			}
			return loPoint4;
		}
		#endregion
		#endregion
	}
}
