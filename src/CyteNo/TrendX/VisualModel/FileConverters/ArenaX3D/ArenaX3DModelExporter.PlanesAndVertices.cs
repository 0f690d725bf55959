/*
 * Turns the export state into the binary model's geometry sections: distinct plane normals with
 * per-plane normal indices and offsets, per-material mesh chunks, and per-point vertex records for
 * meshes and lines. BuildPlaneGeometry has to run before ReserveOffset, because it sets
 * sectionIndex to the plane count and resets the nodeCount counter that ReserveOffset hands out
 * from. BuildMeshChunks builds the shared indexMap first and then writes each material's chunk,
 * passing one running offset through WriteMeshChunk. The two ReadNext methods walk the same
 * vertexTypes, indexBuffer and offsetBuffer arrays with separate cursors. Each keeps separate
 * running offsets for 16-bit and 32-bit index types. Counts that the format's integer widths
 * cannot hold end in ThrowFormatError.
 */
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry3D;
    using CyteNo.TrendX.Framework;

    using Vector = CyteNo.TrendX.Math.Geometry.Vector3;

    public sealed partial class ArenaX3DModelExporter {
        private void BuildMeshChunks(out MeshChunk[] chunks, out byte[][] chunkData) {
            // Keeps composite parts, expands each into its material entries, drops entries
            // HasMaterial rejects, and groups the remaining int values by material, so each group
            // becomes one chunk.
            IGrouping<global::ExportItem, int>[] groups = ExportState.Parts
                .Where<global::ModelPart>(IsCompositeElement)
                .SelectMany<global::ModelPart, global::ExportItem>(GetMaterials)
                .Select<global::ExportItem, global::Twin<int, global::ExportItem>>(CreateMaterialEntry)
                .Where<global::Twin<int, global::ExportItem>>(HasMaterial)
                .GroupBy<global::Twin<int, global::ExportItem>, global::ExportItem, int>(GetMaterial, GetMaterialIndex)
                .ToArray();
            // Group counts are stored as uint, so anything above 0xfffffffe is rejected before any
            // chunk is written.
            if (groups.LongLength > 0xfffffffeL) {
                ThrowFormatError(global::Module.DecodeString("", 5), null);
            }
            // ToDictionary throws if two grouped entries produce the same first value, so each
            // index must appear in only one material group.
            indexMap = groups
                .SelectMany<IGrouping<global::ExportItem, int>, global::Duet<int, int>>(SelectGroupedIndices)
                .ToDictionary<global::Duet<int, int>, uint, uint>(GetGroupFirst, GetGroupSecond);
            indexLimit = (uint)indexMap.Count;
            // indexLimit and maxIndex are reset here because each BuildMeshChunks run starts a new
            // mapping; WriteMeshChunk presumably updates them.
            maxIndex = 0u;
            global::ExportItem[] items = groups.Select<IGrouping<global::ExportItem, int>, global::ExportItem>(GetGroupKey).ToArray();
            int count = items.Length;
            chunks = new MeshChunk[count];
            chunkData = new byte[count][];
            // One offset is shared across all chunks, so each chunk's position depends on the
            // sizes of the chunks written before it and on their order in groups.
            uint offset = 0u;
            for (int index = 0; index < count; index++) {
                MeshChunk chunk;
                byte[] data;
                WriteMeshChunk(items[index], out chunk, out data, ref offset);
                chunks[index] = chunk;
                chunkData[index] = data;
            }
        }

        /// <summary>
        /// Hands out consecutive ranges from nodeCount. For example, with nodeCount 4 and size 3,
        /// offset is 4 and nodeCount becomes 7.
        /// </summary>
        private void ReserveOffset(uint size, out uint offset) {
            // The guard checks only the current start against sectionIndex, the plane count set by
            // BuildPlaneGeometry, so a reservation is allowed whenever its start lies below that
            // count.
            if (nodeCount >= sectionIndex) {
                throw new ArgumentOutOfRangeException();
            }
            offset = nodeCount;
            nodeCount += size;
        }

        private void BuildPlaneGeometry(out NormalVector[] normals, out ushort[] normalIndices, out float[] offsets) {
            IndexMap map = new IndexMap();
            Plane3D[] planes = ExportState.Geometries.SelectMany<global::Geometry2, Plane3D>(GetPlanes).ToArray();
            // Planes whose normals planeCache treats as equal fall into one group, so each
            // distinct normal is stored once and shared by index.
            IGrouping<Vector, global::Link<int, Vector>>[] groups = planes
                .Select<Plane3D, global::Link<int, Vector>>(CreateNormalEntry)
                .GroupBy<global::Link<int, Vector>, Vector>(GetNormalVector, (IEqualityComparer<Vector>)planeCache)
                .ToArray();
            IEnumerable<Vector> vectors = groups.Select<IGrouping<Vector, global::Link<int, Vector>>, Vector>(GetNormalGroupKey);
            // Maps each plane position to the ushort position of its normal group; map.Lookup
            // reads this map to fill normalIndices in plane order.
            map.indexMap = groups
                .SelectMany<IGrouping<Vector, global::Link<int, Vector>>, global::IndexedPair<int, ushort>>(SelectNormalGroupIndices)
                .ToDictionary<global::IndexedPair<int, ushort>, int, ushort>(GetVertexIndex, GetVertexIndexValue);
            // vectors is lazy and is only enumerated here, in group order, so group order and the
            // ushort indices line up.
            normals = vectors.Select<Vector, NormalVector>(ConvertNormal).ToArray();
            normalIndices = planes.Select<Plane3D, ushort>(map.Lookup).ToArray();
            offsets = planes.Select<Plane3D, float>(ConvertOffset).ToArray();
            // Normal indices are ushort, so at most 0xffff distinct normals fit.
            if (normals.LongLength > 0xffffL || normalIndices.LongLength > 0xffffffffL || offsets.LongLength > 0xffffffffL) {
                ThrowFormatError(global::Module.DecodeString("", 0), null);
            }
            // Resets the counters that ReserveOffset depends on: later reservations start at 0 and
            // are bounded by the plane count.
            sectionIndex = (uint)normalIndices.Length;
            nodeCount = 0u;
        }

        private void WriteModel() {
            NormalVector[] normals;
            ushort[] normalIndices;
            float[] offsets;
            this.BuildPlaneGeometry(out normals, out normalIndices, out offsets);
            // A single count covers both normalIndices and offsets, because both arrays hold one
            // entry per plane.
            IndexPair header = default(IndexPair);
            header.First = (uint)normals.Length;
            header.Second = (uint)normalIndices.Length;
            // A reader expects this order: the header, then the normals, then the per-plane
            // indices, then the offsets.
            WriteStruct<IndexPair>(writer, header);
            WriteArray<NormalVector>(writer, normals);
            WriteArray<ushort>(writer, normalIndices);
            WriteArray<float>(writer, offsets);
        }

        /// <summary>
        /// A null sequence, or one that yields no characters, gives defaultText. Only the first 256
        /// code points are kept, after each is mapped through ToDisplayCodePoint and ToCharacter.
        /// </summary>
        private static string CodePointsToText(IEnumerable<int> codePoints, string defaultText) {
            if (codePoints == null) {
                return defaultText;
            }
            char[] characters = codePoints
                .Take<int>(256)
                .Select<int, int>(ToDisplayCodePoint)
                .Select<int, char>(ToCharacter)
                .ToArray();
            if (characters.Length == 0) {
                return defaultText;
            }
            return new string(characters);
        }

        private static string TruncateGraphemes(string text, string defaultText) {
            CodePointConverter converter = new CodePointConverter();
            converter.text = text;
            if (string.IsNullOrEmpty(converter.text)) {
                return defaultText;
            }
            // ParseCombiningCharacters returns the start index of each text element, so only the
            // code point at the start of each element is kept. For "e" followed by a combining
            // accent and then "x", the starts are 0 and 2, giving two code points and dropping the
            // accent.
            IEnumerable<int> codePoints = StringInfo.ParseCombiningCharacters(converter.text).Select<int, int>(converter.CodePointAt);
            return CodePointsToText(codePoints, defaultText);
        }

        private uint WriteNullTerminatedString(string text) {
            // A null text makes Encoding.UTF8.GetBytes throw ArgumentNullException.
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            // Array.Resize fills the new slot with 0, which supplies the terminator after the
            // UTF-8 bytes.
            Array.Resize<byte>(ref bytes, bytes.Length + 1);
            return WriteArray<byte>(writer, bytes);
        }

        /// <summary>
        /// The suffix number encodes the attribute set: 3 is texture coordinates plus normals, 2 is
        /// texture coordinates only, 1 is normals only, and 0 is neither.
        /// </summary>
        private static VertexType ChooseMeshVertexType(global::FaceSet faces) {
            StrippedMesh3D mesh = faces.Mesh;
            bool hasNormals = mesh.Normals != null;
            bool hasTextureCoordinates = mesh.TextureCoordinates != null;
            uint[] indices = mesh.Indices;
            // The index width is chosen from the number of indices, not from their values. For
            // example, 70000 indices with normals and no texture coordinates give Vertex1Index32.
            if (indices.Length <= 0xffff) {
                if (hasTextureCoordinates) {
                    return hasNormals ? VertexType.Vertex3Index16 : VertexType.Vertex2Index16;
                }
                return hasNormals ? VertexType.Vertex1Index16 : VertexType.Vertex0Index16;
            }
            if (hasTextureCoordinates) {
                return hasNormals ? VertexType.Vertex3Index32 : VertexType.Vertex2Index32;
            }
            return hasNormals ? VertexType.Vertex1Index32 : VertexType.Vertex0Index32;
        }

        /// <summary>
        /// Lines carry positions only, so only the Vertex0 types are returned, with the index width
        /// chosen by index count as for meshes.
        /// </summary>
        private static VertexType ChooseLineVertexType(global::LineObject line) {
            Lines3D lines = line.Lines;
            uint[] indices = lines.Indices;
            if (indices.Length > 0xffff) {
                return VertexType.Vertex0Index32;
            }
            return VertexType.Vertex0Index16;
        }

        /// <summary>
        /// Reads entry baseIndexA from the parallel arrays and advances it. The offset comes from
        /// baseIndexC for 16-bit types and from baseIndexB otherwise, and that counter then grows
        /// by size. For example, sizes 10 (16-bit), 20 (32-bit) and 5 (16-bit) get offsets 0, 0 and
        /// 10.
        /// </summary>
        private void ReadNextMeshVertex(out VertexType vertexType, out ushort elementSize, out uint offset, out uint size) {
            if (baseIndexA >= vertexTypes.Length) {
                throw new ArgumentOutOfRangeException();
            }
            vertexType = vertexTypes[baseIndexA];
            elementSize = indexBuffer[baseIndexA];
            size = offsetBuffer[baseIndexA];
            baseIndexA++;
            switch (vertexType) {
                case VertexType.Vertex0Index16:
                case VertexType.Vertex1Index16:
                case VertexType.Vertex2Index16:
                case VertexType.Vertex3Index16:
                    offset = baseIndexC;
                    baseIndexC += size;
                    break;

                default:
                    offset = baseIndexB;
                    baseIndexB += size;
                    break;
            }
        }

        /// <summary>
        /// Works like ReadNextMeshVertex over the same arrays, but uses its own cursor,
        /// bufferLength, and its own counters, indexCount and faceIndexCount, so line and mesh
        /// reads do not disturb each other's offsets.
        /// </summary>
        private void ReadNextLineVertex(out VertexType vertexType, out ushort elementSize, out uint offset, out uint size) {
            if (bufferLength >= vertexTypes.Length) {
                throw new ArgumentOutOfRangeException();
            }
            vertexType = vertexTypes[bufferLength];
            elementSize = indexBuffer[bufferLength];
            size = offsetBuffer[bufferLength];
            bufferLength++;
            switch (vertexType) {
                case VertexType.Vertex0Index16:
                case VertexType.Vertex1Index16:
                case VertexType.Vertex2Index16:
                case VertexType.Vertex3Index16:
                    offset = indexCount;
                    indexCount += size;
                    break;

                default:
                    offset = faceIndexCount;
                    faceIndexCount += size;
                    break;
            }
        }

        /// <summary>
        /// For 16-bit types the result is 1 plus the run of elements after the first that
        /// check.IsOverflow accepts, stopping at the first one it rejects. An empty sequence still
        /// counts 1. For example, with four indices where IsOverflow accepts the second and third
        /// but not the fourth, the count is 3.
        /// </summary>
        private static ushort CountMatchingPrefix(VertexType vertexType, int start, IEnumerable<int> indices) {
            CodePointRangeCheck check = new CodePointRangeCheck();
            check.offset = start;
            uint count;
            switch (vertexType) {
                case VertexType.Vertex0Index16:
                case VertexType.Vertex1Index16:
                case VertexType.Vertex2Index16:
                case VertexType.Vertex3Index16:
                    if (EnumerableUtility.IsEmpty<int>(indices)) {
                        count = 1u;
                    } else {
                        IEnumerable<int> rest = indices.Skip<int>(1);
                        count = (uint)(1 + rest.TakeWhile<int>(check.IsOverflow).Count<int>());
                    }
                    break;

                // 32-bit index types always count 0.
                default:
                    count = 0u;
                    break;
            }
            // The result is returned as ushort, so a run longer than 0xffff is a format error.
            if (count > 0xffffu) {
                ThrowFormatError(global::Module.DecodeString("", 5), null);
            }
            return (ushort)count;
        }

        private NormalVector MeshPointToVertex(global::FaceSet faces, int index) {
            return ToVector3F(faces.Mesh.Points[index]);
        }

        private NormalVector MeshNormalToVertex(global::FaceSet faces, int index) {
            NormalVector normal = ToVector3F(faces.Mesh.Normals[index]);
            bool marked = false;
            uint[] markedIndices = faces.NormalIndices;
            // Array.BinarySearch requires NormalIndices to be sorted ascending; a missing array
            // means no normal is marked.
            if (markedIndices != null) {
                marked = Array.BinarySearch<uint>(markedIndices, (uint)index) >= 0;
            }
            // The marked flag is stored in the lowest bit of the first byte of Z's bytes: it is
            // set for marked normals and cleared for the rest.
            byte[] bytes = ExportScope.GetBytes(normal.Z);
            bool changed = false;
            if (marked) {
                if ((bytes[0] & 1) == 0) {
                    bytes[0] |= 1;
                    changed = true;
                }
            } else if ((bytes[0] & 1) != 0) {
                bytes[0] &= 254;
                changed = true;
            }
            // Z is rebuilt only when the bit actually changed, so Z values that already carry the
            // right bit keep their exact value.
            if (changed) {
                normal.Z = ExportScope.ReadSingle();
            }
            return normal;
        }

        private TextureCoordinate MeshTextureCoordinate(global::FaceSet faces, int index) {
            return ToVector2F(faces.Mesh.TextureCoordinates[index]);
        }

        private NormalVector LinePointToVertex(global::LineObject line, int index) {
            return ToVector3F(line.Lines.Points[index]);
        }

        /// <summary>
        /// Returns a lazy sequence with one record per mesh point; the PointSelector captures faces
        /// and this exporter, so records are built only when the sequence is enumerated.
        /// </summary>
        private IEnumerable<FaceRecord2> EnumeratePointVertices(global::FaceSet faces) {
            PointSelector selector = new PointSelector();
            selector.source = faces;
            selector.owner = this;
            return Enumerable.Range(0, selector.source.Mesh.Points.Length).Select<int, FaceRecord2>(selector.CreateVertex);
        }

        private IEnumerable<FaceEntry> EnumerateNormalVertices(global::FaceSet faces) {
            FaceFactory factory = new FaceFactory();
            factory.source = faces;
            factory.owner = this;
            // The range follows the point count rather than the normal count, so one entry is
            // produced per point.
            return Enumerable.Range(0, factory.source.Mesh.Points.Length).Select<int, FaceEntry>(factory.CreateFace);
        }
    }
}
