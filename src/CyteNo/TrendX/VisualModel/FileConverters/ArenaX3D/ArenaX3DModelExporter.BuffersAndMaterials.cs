/*
 * Flattens the exported parts' face sets and line objects into grouped vertex arrays and remapped
 * index lists, writes them behind a count header, and serializes per-item mesh bytes and
 * appearance values through the material writer. BuildMeshArrays walks face sets that have a mesh,
 * then line objects, routes each into one of four group lists by its chosen vertex type, and
 * appends its indices to a 16-bit or 32-bit list. WriteHeader2 calls it and writes the results in
 * a fixed order. SerializeMesh and WriteMeshChunk share MaterialWriter and MaterialBuffer and
 * rewind to the start each time, so each call's bytes are copied out before the next call
 * overwrites them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
    public sealed partial class ArenaX3DModelExporter
    {
        #region defines, protected methods

        /// <summary>
        /// Produces the per-kind group offsets, the flattened vertex arrays and both index arrays,
        /// and stores per-item type, chunk count and index length in fields as a side effect.
        /// </summary>
        private void BuildMeshArrays(out uint[] recordOffsets, out uint[] entryOffsets, out uint[] edgeOffsets, out uint[] lightOffsets, out ArenaX3DModelExporter.FaceRecord2[] records, out ArenaX3DModelExporter.FaceEntry[] entries, out ArenaX3DModelExporter.EdgeEntry[] edges, out ArenaX3DModelExporter.LightEntry[] lights, out uint[] indices32, out UInt16[] indices16)
        {
            // This one state object is handed to every face context and line offset as Cursor, and
            // is later reused with Position reset to compute the group offsets.
            ArenaX3DModelExporter.BuildState state = new ArenaX3DModelExporter.BuildState();
            List<ArenaX3DModelExporter.VertexType> types = new List<ArenaX3DModelExporter.VertexType>();
            List<UInt16> chunkCounts = new List<UInt16>();
            List<uint> indexLengths = new List<uint>();
            List<ArenaX3DModelExporter.FaceRecord2> recordList = new List<ArenaX3DModelExporter.FaceRecord2>();
            List<ArenaX3DModelExporter.FaceEntry> entryList = new List<ArenaX3DModelExporter.FaceEntry>();
            List<ArenaX3DModelExporter.EdgeEntry> edgeList = new List<ArenaX3DModelExporter.EdgeEntry>();
            List<ArenaX3DModelExporter.LightEntry> lightList = new List<ArenaX3DModelExporter.LightEntry>();
            // Each kind of vertex data is kept as a list of groups seeded with one empty group; a
            // seed that stays empty is dropped below so that kind yields no offsets.
            List<List<ArenaX3DModelExporter.FaceRecord2>> recordGroups = new List<List<ArenaX3DModelExporter.FaceRecord2>>();
            recordGroups.Add(recordList);
            List<List<ArenaX3DModelExporter.FaceEntry>> entryGroups = new List<List<ArenaX3DModelExporter.FaceEntry>>();
            entryGroups.Add(entryList);
            List<List<ArenaX3DModelExporter.EdgeEntry>> edgeGroups = new List<List<ArenaX3DModelExporter.EdgeEntry>>();
            edgeGroups.Add(edgeList);
            List<List<ArenaX3DModelExporter.LightEntry>> lightGroups = new List<List<ArenaX3DModelExporter.LightEntry>>();
            lightGroups.Add(lightList);
            List<uint> indexList32 = new List<uint>();
            List<UInt16> indexList16 = new List<UInt16>();

            IEnumerable<global::FaceSet> faceSets;
            // Both queries are lazy and run once, in the loops below; face sets need HasMesh and
            // lines need HasNode to pass.
            faceSets = Enumerable.Where<global::FaceSet>(Enumerable.SelectMany<global::ModelPart, global::FaceSet>(this.ExportState.Parts, GetMeshes), HasMesh);
            IEnumerable<global::LineObject> lines;
            lines = Enumerable.Where<global::LineObject>(Enumerable.SelectMany<global::ModelPart, global::LineObject>(this.ExportState.Parts, GetNodes), HasNode);
            uint faceSetCount;
            uint index16Total;
            uint index32Total;
            faceSetCount = 0u;
            index16Total = 0u;
            index32Total = 0u;
            foreach (global::FaceSet faceSet in faceSets)
            {
                ArenaX3DModelExporter.FaceContext context = new ArenaX3DModelExporter.FaceContext();
                context.Cursor = state;
                ArenaX3DModelExporter.VertexType type = ChooseMeshVertexType(faceSet);
                UInt16 chunkCount;
                // Vertex1 types go to entryGroups, Vertex2 to edgeGroups and Vertex3 to
                // lightGroups; Vertex0 and any other type fall to recordGroups.
                switch (type)
                {
                    case ArenaX3DModelExporter.VertexType.Vertex1Index32:
                    case ArenaX3DModelExporter.VertexType.Vertex1Index16:
                        // AddFaceChunks sets context.Base, which Resolve and ResolveShort use when
                        // remapping this face set's indices below, so this call must come before
                        // the index step.
                        this.AddFaceChunks(type, faceSet, entryGroups, out chunkCount, out context.Base);
                        break;
                    case ArenaX3DModelExporter.VertexType.Vertex2Index32:
                    case ArenaX3DModelExporter.VertexType.Vertex2Index16:
                        this.AddFaceChunks(type, faceSet, edgeGroups, out chunkCount, out context.Base);
                        break;
                    case ArenaX3DModelExporter.VertexType.Vertex3Index32:
                    case ArenaX3DModelExporter.VertexType.Vertex3Index16:
                        this.AddFaceChunks(type, faceSet, lightGroups, out chunkCount, out context.Base);
                        break;
                    default:
                        this.AddFaceChunks(type, faceSet, recordGroups, out chunkCount, out context.Base);
                        break;
                }
                faceSetCount++;
                uint indexLength;
                // Only the four Index16 types take the 16-bit path; every other type,
                // Vertex0Index32 included, is written as 32-bit indices.
                switch (type)
                {
                    case ArenaX3DModelExporter.VertexType.Vertex0Index16:
                    case ArenaX3DModelExporter.VertexType.Vertex1Index16:
                    case ArenaX3DModelExporter.VertexType.Vertex2Index16:
                    case ArenaX3DModelExporter.VertexType.Vertex3Index16:
                        {
                            // Each mesh index is mapped through ResolveShort, and the array length
                            // becomes this item's index length in indexLengths.
                            UInt16[] shortIndices = Enumerable.ToArray<UInt16>(Enumerable.Select<uint, UInt16>(faceSet.Mesh.Indices, context.ResolveShort));
                            indexList16.AddRange(shortIndices);
                            indexLength = (uint)shortIndices.Length;
                            index16Total += indexLength;
                            break;
                        }
                    default:
                        {
                            uint[] longIndices = Enumerable.ToArray<uint>(Enumerable.Select<uint, uint>(faceSet.Mesh.Indices, context.Resolve));
                            indexList32.AddRange(longIndices);
                            indexLength = (uint)longIndices.Length;
                            index32Total += indexLength;
                            break;
                        }
                }
                // types, chunkCounts and indexLengths stay parallel: one entry per item, all face
                // sets first and then all lines.
                types.Add(type);
                chunkCounts.Add(chunkCount);
                indexLengths.Add(indexLength);
            }
            // Lines always go into recordGroups, through AddMaterialChunks rather than
            // AddFaceChunks.
            foreach (global::LineObject line in lines)
            {
                ArenaX3DModelExporter.IndexOffset offset = new ArenaX3DModelExporter.IndexOffset();
                offset.Cursor = state;
                ArenaX3DModelExporter.VertexType lineType = ChooseLineVertexType(line);
                UInt16 lineChunkCount;
                this.AddMaterialChunks(lineType, line, recordGroups, out lineChunkCount, out offset.Base);
                uint lineIndexLength;
                // Only Vertex0Index16 selects 16-bit line indices; line indices are not added to
                // index16Total, index32Total or faceSetCount.
                if (lineType == ArenaX3DModelExporter.VertexType.Vertex0Index16)
                {
                    UInt16[] shortIndices = Enumerable.ToArray<UInt16>(Enumerable.Select<uint, UInt16>(line.Lines.Indices, offset.ResolveShort));
                    indexList16.AddRange(shortIndices);
                    lineIndexLength = (uint)shortIndices.Length;
                }
                else
                {
                    uint[] longIndices = Enumerable.ToArray<uint>(Enumerable.Select<uint, uint>(line.Lines.Indices, offset.Resolve));
                    indexList32.AddRange(longIndices);
                    lineIndexLength = (uint)longIndices.Length;
                }
                types.Add(lineType);
                chunkCounts.Add(lineChunkCount);
                indexLengths.Add(lineIndexLength);
            }
            // A kind with only its untouched seed group is cleared, so its offset array is empty
            // and its count in the header is 0.
            if (recordGroups.Count == 1)
            {
                if (recordGroups[0].Count == 0)
                {
                    recordGroups.Clear();
                }
            }
            if (entryGroups.Count == 1)
            {
                if (entryGroups[0].Count == 0)
                {
                    entryGroups.Clear();
                }
            }
            if (edgeGroups.Count == 1)
            {
                if (edgeGroups[0].Count == 0)
                {
                    edgeGroups.Clear();
                }
            }
            if (lightGroups.Count == 1)
            {
                if (lightGroups[0].Count == 0)
                {
                    lightGroups.Clear();
                }
            }
            // Position restarts at 0 before each kind, so every kind's offsets are computed by
            // state.AddEdges independently of the others.
            state.Position = 0u;
            uint[] recordOffsetArray = Enumerable.ToArray<uint>(Enumerable.Select<List<ArenaX3DModelExporter.FaceRecord2>, uint>(recordGroups, state.AddEdges));
            state.Position = 0u;
            uint[] entryOffsetArray = Enumerable.ToArray<uint>(Enumerable.Select<List<ArenaX3DModelExporter.FaceEntry>, uint>(entryGroups, state.AddEdges));
            state.Position = 0u;
            uint[] edgeOffsetArray = Enumerable.ToArray<uint>(Enumerable.Select<List<ArenaX3DModelExporter.EdgeEntry>, uint>(edgeGroups, state.AddEdges));
            state.Position = 0u;
            uint[] lightOffsetArray = Enumerable.ToArray<uint>(Enumerable.Select<List<ArenaX3DModelExporter.LightEntry>, uint>(lightGroups, state.AddEdges));
            // The item arrays are stored in fields instead of being returned; indexBuffer takes
            // the chunk counts and offsetBuffer takes the index lengths.
            this.vertexTypes = types.ToArray();
            this.indexBuffer = chunkCounts.ToArray();
            this.offsetBuffer = indexLengths.ToArray();
            recordOffsets = recordOffsetArray;
            entryOffsets = entryOffsetArray;
            edgeOffsets = edgeOffsetArray;
            lightOffsets = lightOffsetArray;
            // Groups are flattened in the same order their offsets were computed, so each offset
            // lines up with its group inside the flat array.
            records = Enumerable.ToArray<ArenaX3DModelExporter.FaceRecord2>(Enumerable.SelectMany<List<ArenaX3DModelExporter.FaceRecord2>, ArenaX3DModelExporter.FaceRecord2>(recordGroups, ToVertexEnumerable));
            entries = Enumerable.ToArray<ArenaX3DModelExporter.FaceEntry>(Enumerable.SelectMany<List<ArenaX3DModelExporter.FaceEntry>, ArenaX3DModelExporter.FaceEntry>(entryGroups, ToFaceEnumerable));
            edges = Enumerable.ToArray<ArenaX3DModelExporter.EdgeEntry>(Enumerable.SelectMany<List<ArenaX3DModelExporter.EdgeEntry>, ArenaX3DModelExporter.EdgeEntry>(edgeGroups, ToEdgeEnumerable));
            lights = Enumerable.ToArray<ArenaX3DModelExporter.LightEntry>(Enumerable.SelectMany<List<ArenaX3DModelExporter.LightEntry>, ArenaX3DModelExporter.LightEntry>(lightGroups, ToTriangleEnumerable));
            indices32 = indexList32.ToArray();
            indices16 = indexList16.ToArray();
            // The counts must fit a uint because they are written as 32-bit values elsewhere.
            if (records.LongLength > 4294967295L || entries.LongLength > 4294967295L || edges.LongLength > 4294967295L || lights.LongLength > 4294967295L)
            {
                ThrowFormatError("Unreachable.", (object)null);
            }
            if (indices32.LongLength > 4294967295L || indices16.LongLength > 4294967295L)
            {
                ThrowFormatError("Unreachable.", (object)null);
            }
            // bufferLength counts face sets only, and the two index totals cover face-set indices
            // only, not lines.
            this.baseIndexA = 0u;
            this.bufferLength = faceSetCount;
            this.baseIndexB = 0u;
            this.baseIndexC = 0u;
            this.faceIndexCount = index32Total;
            this.indexCount = index16Total;
        }

        /// <summary>
        /// Writes the extended header and then every array from BuildMeshArrays to writer, so the
        /// fields that BuildMeshArrays sets are filled by the time this returns.
        /// </summary>
        private void WriteHeader2()
        {
            uint[] recordOffsets;
            uint[] entryOffsets;
            uint[] edgeOffsets;
            uint[] lightOffsets;
            ArenaX3DModelExporter.FaceRecord2[] records;
            ArenaX3DModelExporter.FaceEntry[] entries;
            ArenaX3DModelExporter.EdgeEntry[] edges;
            ArenaX3DModelExporter.LightEntry[] lights;
            uint[] indices32;
            UInt16[] indices16;
            this.BuildMeshArrays(out recordOffsets, out entryOffsets, out edgeOffsets, out lightOffsets, out records, out entries, out edges, out lights, out indices32, out indices16);
            ArenaX3DModelExporter.ExtendedHeader header = default(ArenaX3DModelExporter.ExtendedHeader);
            // The four group counts are cast to UInt16 and keep only the low 16 bits; for example,
            // 65,537 groups would be recorded as 1.
            header.Major = (UInt16)recordOffsets.Length;
            header.Minor = (UInt16)entryOffsets.Length;
            header.Patch = (UInt16)edgeOffsets.Length;
            header.Build = (UInt16)lightOffsets.Length;
            header.Size = (uint)indices32.Length;
            header.Offset = (uint)indices16.Length;
            WriteStruct<ArenaX3DModelExporter.ExtendedHeader>(writer, header);
            // The order is offsets for records, entries, edges and lights, then those arrays, then
            // 32-bit and 16-bit indices; the header counts give each array's length.
            WriteArray<uint>(writer, recordOffsets);
            WriteArray<uint>(writer, entryOffsets);
            WriteArray<uint>(writer, edgeOffsets);
            WriteArray<uint>(writer, lightOffsets);
            WriteArray<ArenaX3DModelExporter.FaceRecord2>(writer, records);
            WriteArray<ArenaX3DModelExporter.FaceEntry>(writer, entries);
            WriteArray<ArenaX3DModelExporter.EdgeEntry>(writer, edges);
            WriteArray<ArenaX3DModelExporter.LightEntry>(writer, lights);
            WriteArray<uint>(writer, indices32);
            WriteArray<UInt16>(writer, indices16);
        }

        /// <summary>
        /// Tries ExportLinkRecord first and falls back to ExportGeometryRecord only when it returns
        /// null; if both do, a default ExportResult is returned.
        /// </summary>
        private ArenaX3DModelExporter.ExportResult ResolveIndexWidth(global::ExportItem item)
        {
            ArenaX3DModelExporter.ExportResult? result;
            result = this.ExportLinkRecord(item);
            if (!result.HasValue)
            {
                result = this.ExportGeometryRecord(item);
                if (!result.HasValue)
                {
                    result = default(ArenaX3DModelExporter.ExportResult);
                }
            }
            return result.Value;
        }

        /// <summary>
        /// Returns a header followed by the bytes the item's export writes, taken from the start of
        /// MaterialBuffer.
        /// </summary>
        private byte[] SerializeMesh(global::ExportItem item)
        {
            // A zeroed header is written first as a placeholder, so the payload starts right after
            // it.
            ArenaX3DModelExporter.ChunkHeader header = default(ArenaX3DModelExporter.ChunkHeader);
            this.MaterialWriter.Seek(0, SeekOrigin.Begin);
            WriteStruct<ArenaX3DModelExporter.ChunkHeader>(this.MaterialWriter, header);
            this.MaterialWriter.Flush();
            // The payload length is the growth of MaterialBuffer.Position across
            // ResolveIndexWidth; the flushes before and after make the writer's bytes count.
            long position = this.MaterialBuffer.Position;
            ArenaX3DModelExporter.ExportResult format = this.ResolveIndexWidth(item);
            this.MaterialWriter.Flush();
            long position2 = this.MaterialBuffer.Position;
            long length = position2 - position;
            if (length > 4294967295L)
            {
                ThrowFormatError("The size of the output data is invalid.", (object)item);
            }
            // The header is rewritten in place at offset 0 with the real payload length, the
            // result kind and item.Access.
            header.Count = (uint)length;
            header.Wrap = format;
            header.Range = item.Access;
            this.MaterialWriter.Seek(0, SeekOrigin.Begin);
            WriteStruct<ArenaX3DModelExporter.ChunkHeader>(this.MaterialWriter, header);
            this.MaterialWriter.Flush();
            byte[] array = this.MaterialBuffer.GetBuffer();
            // The copy covers header plus payload; with a 16-byte header and a 100-byte payload,
            // 116 bytes are returned.
            length += (uint)Marshal.SizeOf(header);
            byte[] array2 = new byte[length];
            Array.Copy((Array)array, (Array)array2, length);
            return array2;
        }

        /// <summary>
        /// Like SerializeMesh but without a header: the payload's position is recorded in
        /// chunk.Count and the running offset is advanced past it.
        /// </summary>
        private void WriteMeshChunk(global::ExportItem item, out ArenaX3DModelExporter.MeshChunk chunk, out byte[] data, ref uint offset)
        {
            // Rewinding to 0 makes this item's bytes start at the head of the buffer, where the
            // copy below reads them.
            this.MaterialWriter.Seek(0, SeekOrigin.Begin);
            this.MaterialWriter.Flush();
            long position = this.MaterialBuffer.Position;
            ArenaX3DModelExporter.ExportResult format = this.ResolveIndexWidth(item);
            this.MaterialWriter.Flush();
            long position2 = this.MaterialBuffer.Position;
            long length = position2 - position;
            if (length > 4294967295L)
            {
                ThrowFormatError("Unreachable.", (object)item);
            }
            chunk = default(ArenaX3DModelExporter.MeshChunk);
            chunk.Mode = format;
            chunk.Range = item.Access;
            // chunk.Count takes the offset before this payload; starting at 0, payloads of 40 and
            // 24 bytes get Counts 0 and 40 and leave offset at 64.
            chunk.Count = offset;
            offset += (uint)length;
            byte[] array = this.MaterialBuffer.GetBuffer();
            data = new byte[length];
            Array.Copy((Array)array, (Array)data, length);
        }

        /// <summary>
        /// Packs color, ambient, diffuse, specular and emissive as four-component vectors plus
        /// shininess as a single value into one struct, and writes it to MaterialWriter.
        /// </summary>
        private void WriteAppearance(global::AppearanceSource source)
        {
            ArenaX3DModelExporter.AffineTransform appearance = default(ArenaX3DModelExporter.AffineTransform);
            appearance.M11 = ToVector4F(source.Color);
            appearance.M12 = ToVector4F(source.Ambient);
            appearance.M21 = ToVector4F(source.Diffuse);
            appearance.M22 = ToVector4F(source.Specular);
            appearance.Dx = ToVector4F(source.Emissive);
            appearance.Dy = ToSingle(source.Shininess);
            WriteStruct<ArenaX3DModelExporter.AffineTransform>(this.MaterialWriter, appearance);
        }
        #endregion
    }
}
