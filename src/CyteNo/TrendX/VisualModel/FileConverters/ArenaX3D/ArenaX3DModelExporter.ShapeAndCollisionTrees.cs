/*
 * Writes the geometry and shape sections of an ArenaX3D export, plus the application-info record
 * and a bitmap encoder. WriteGeometryBlock and WriteSurfaceBlock follow one pattern. Each flushes
 * and records its start position, then builds node and index lists from ExportState. It seeks past
 * a header struct, writes per-item records, edge entries for nodes, and per-group entries with
 * running offsets, then a flat index array. Finally it seeks back to fill the header and returns
 * to the end. Each shape's payload is rendered into the reusable ShapeWriter buffer first, then
 * copied after a MaterialRecord that carries its byte length.
 */
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
	using CyteNo.TrendX.VisualModel.Base3D;
	using CyteNo.TrendX.VisualModel.Elements.Materials;
	using CyteNo.TrendX.VisualModel.Elements.Standard3D;
	using CyteNo.TrendX.Framework;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	public sealed partial class ArenaX3DModelExporter
	{
		/// <summary>
		/// Picks the largest power of two not above each dimension, capped at 1024; roundUp doubles
		/// that once when the image is larger. For width 600 the loop gives 512, and roundUp makes
		/// it 1024; for width 2000 it stays 1024. A null bitmap returns null.
		/// </summary>
		private static byte[] EncodeBitmap(BitmapSource bitmap, bool roundUp = false)
		{
			int width;
			int height;
			int targetWidth;
			int targetHeight;
			int maxSize;
			int size;
			byte[] encoded;
			ScaleTransform scale;
			if (bitmap == null)
			{
				return null;
			}
			width = bitmap.PixelWidth;
			height = bitmap.PixelHeight;
			targetWidth = 1;
			targetHeight = 1;
			maxSize = 1024;
			size = 1;
			while (size <= maxSize && size <= width)
			{
				targetWidth = size;
				size <<= 1;
			}
			size = 1;
			while (size <= maxSize && size <= height)
			{
				targetHeight = size;
				size <<= 1;
			}
			if (roundUp)
			{
				if (targetWidth < maxSize && targetWidth < width)
				{
					targetWidth <<= 1;
				}
				if (targetHeight < maxSize && targetHeight < height)
				{
					targetHeight <<= 1;
				}
			}
			// Rescales only when a dimension changed; for example, 600x300 becomes 512x256 with
			// factors 512/600 and 256/300.
			if (targetWidth != width || targetHeight != height)
			{
				scale = new ScaleTransform((double)targetWidth / width, (double)targetHeight / height);
				bitmap = new TransformedBitmap(bitmap, scale);
			}
			using (MemoryStream stream = new MemoryStream())
			{
				// JPEG is tried first and PNG only if JPEG fails; if both fail, a format error is
				// thrown.
				if (!BitmapUtility.SaveAsJpeg(bitmap, stream) && !BitmapUtility.SaveAsPng(bitmap, stream))
				{
					ThrowFormatError(Module.DecodeString("", 7), null);
				}
				encoded = stream.ToArray();
			}
			return encoded;
		}

		private void WriteGeometryRange(BinaryWriter output, Geometry2 geometry)
		{
			uint length;
			uint offset;
			// The range length is the number of planes, and its start offset comes from
			// ReserveOffset for that length.
			length = (uint)geometry.Planes.Length;
			this.ReserveOffset(length, out offset);
			ByteRange range;
			range = default(ByteRange);
			range.Start = offset;
			range.Length = length;
			WriteStruct(output, range);
		}

		private void WriteFaceEntry(Node<Geometry2> node, uint start, uint end)
		{
			EdgeSegment segment;
			EdgeFlags flags;
			// Edge flags come from the line pattern, and the line thickness is stored in the
			// Length field.
			flags = GetEdgeFlags(node.LineStyle.Pattern);
			segment = default(EdgeSegment);
			segment.Line = ToBoxF3(node.Bounds.Actual);
			segment.Length = ToSingle(node.LineStyle.Thickness);
			segment.StartIndex = start;
			segment.EndIndex = end;
			segment.Flags = flags;
			WriteStruct(writer, segment);
		}

		private void WritePointEntry(ModelNodeList<Geometry2> nodes, uint offset, uint count)
		{
			EdgeRecord record;
			record = default(EdgeRecord);
			// EndIndex receives the group's index count, not an end position; WriteGeometryBlock
			// passes a running offset and a count.
			record.Edge = ToBoxF3(nodes.Bounds.Actual);
			record.StartIndex = offset;
			record.EndIndex = count;
			WriteStruct(writer, record);
		}

		private uint WriteGeometryBlock()
		{
			uint start;
			IEnumerable<Part<Geometry2>> parts;
			IEnumerable<Node<Geometry2>> nodes;
			IEnumerable<IndexGroup<ModelNodeList<Geometry2>, int[]>> groups;
			int[] indices;
			long headerPosition;
			int headerSize;
			uint offset;
			ChunkTable table;
			long endPosition;
			// Flushing before reading Position makes buffered bytes count toward the returned
			// block start.
			this.writer.Flush();
			start = (uint)this.writer.BaseStream.Position;
			parts = this.ExportState.GetGeometryParts();
			nodes = parts.OfType<Node<Geometry2>>();
			// Selectors are cached in fields and assigned only on first use.
			if (pointGroupSelector == null)
			{
				pointGroupSelector = ProjectModelIndices;
			}
			// groups is a lazy query enumerated twice, once to flatten indices and once to write
			// entries, so both passes see the groups in the same order.
			groups = parts.OfType<ModelNodeList<Geometry2>>().Select(pointGroupSelector);
			if (pointIndexSelector == null)
			{
				pointIndexSelector = ExtractModelIndices;
			}
			indices = groups.SelectMany(pointIndexSelector).ToArray();
			this.writer.Flush();
			// Space for the ChunkTable is skipped here and filled in after the counts are known.
			headerPosition = this.writer.BaseStream.Position;
			headerSize = Marshal.SizeOf(typeof(ChunkTable));
			this.writer.Seek(headerSize, SeekOrigin.Current);
			foreach (Geometry2 geometry in this.ExportState.Geometries)
			{
				this.WriteGeometryRange(this.writer, geometry);
			}
			foreach (Node<Geometry2> node in nodes)
			{
				uint startIndex = GetIndex<Geometry2>(node.StartPart);
				uint endIndex = GetIndex<Geometry2>(node.EndPart);
				this.WriteFaceEntry(node, startIndex, endIndex);
			}
			// Offsets accumulate across groups; groups of 3 and 5 indices give entries (0,3) and
			// (3,5) over an 8-element array.
			offset = 0u;
			foreach (IndexGroup<ModelNodeList<Geometry2>, int[]> group in groups)
			{
				uint count = (uint)group.Indices.Length;
				this.WritePointEntry(group.Group, offset, count);
				offset += count;
			}
			WriteArray(this.writer, indices);
			table = default(ChunkTable);
			table.Count = (uint)this.ExportState.Geometries.Length;
			table.Offset = (uint)this.ExportState.GeometryOffset;
			table.Stride = (uint)this.ExportState.GeometryStride;
			// Flags carries the total number of flattened indices.
			table.Flags = (uint)indices.Length;
			table.Extra = GetIndex<Geometry2>(this.ExportState.GeometryRoot);
			this.writer.Flush();
			endPosition = this.writer.BaseStream.Position;
			// Rewrites the header in place, then returns to the end so later blocks append after
			// this one.
			this.writer.Seek((int)headerPosition, SeekOrigin.Begin);
			WriteStruct(this.writer, table);
			this.writer.Seek((int)endPosition, SeekOrigin.Begin);
			return start;
		}

		private uint WriteApplicationInfo()
		{
			uint start;
			ApplicationInformation information;
			string name;
			string version;
			ContentFlags contents;
			DescriptionFormat description;
			Type type;
			this.writer.Flush();
			start = (uint)this.writer.BaseStream.Position;
			information = this.Model.ApplicationInformation;
			name = information.Name;
			version = information.Version;
			// A missing application name throws; the version and other strings go to
			// WriteFixedString unchecked.
			if (name == null)
			{
				throw new InvalidOperationException("ApplicationName");
			}
			contents = ContentFlags.None11;
			description = default(DescriptionFormat);
			type = description.GetType();
			// Each string is written into a fixed-size field of DescriptionFormat, identified by
			// the struct's Type and the field name.
			WriteFixedString(name, type, "ApplicationName", out description.ApplicationName);
			WriteFixedString(version, type, "ApplicationVersion", out description.ApplicationVersion);
			WriteFixedString(AuthorName, type, "Author", out description.Author);
			WriteFixedString(OrganizationName, type, "Organization", out description.Organization);
			description.Contents = contents;
			WriteStruct(writer, description);
			return start;
		}

		/// <summary>
		/// The three writers are tried in order and the first non-null code wins; None10 is used
		/// when none of them returns a code.
		/// </summary>
		private ChunkCode ResolveColorMode(ModelPart part)
		{
			ChunkCode? code;
			code = this.WriteIndexBlock(part);
			if (code != null)
			{
				return code.Value;
			}
			code = this.WriteModel(part);
			if (code != null)
			{
				return code.Value;
			}
			code = this.WriteVertexBlock(part);
			if (code != null)
			{
				return code.Value;
			}
			return ChunkCode.None10;
		}

		private void WriteShapeRecord(BinaryWriter output, ModelPart part)
		{
			ushort layerIndex;
			ChunkCode code;
			long length;
			MaterialRecord record;
			byte[] buffer;
			BoundingBox bounds;
			layerIndex = this.FindLayerIndex(part.LayerId);
			// Rewinding reuses one buffer for every shape; the length is read from Position
			// afterward, so stale bytes from a longer earlier shape are not copied.
			ShapeWriter.Seek(0, SeekOrigin.Begin);
			code = this.ResolveColorMode(part);
			ShapeWriter.Flush();
			length = ShapeBuffer.Position;
			// The payload length must fit in uint because it is stored in record.Id.
			if (length > uint.MaxValue)
			{
				ThrowFormatError(Module.DecodeString("", 2), part);
			}
			record = default(MaterialRecord);
			record.Id = (uint)length;
			// The kind is narrowed through ushort to byte, keeping only its low 8 bits.
			record.Kind = (byte)(ushort)part.Kind;
			record.Mode = code;
			record.Index = layerIndex;
			bounds = part.Bounds;
			record.Bounds = ToBoxF3(bounds.Actual);
			WriteStruct(output, record);
			ShapeWriter.Flush();
			buffer = ShapeBuffer.GetBuffer();
			// Only the first length bytes of the shape buffer follow the record.
			output.Write(buffer, 0, (int)length);
		}

		private void WriteFaceEntry(Node<ModelPart> node, uint start, uint end)
		{
			SegmentEdge segment;
			EdgeFlags flags;
			flags = GetEdgeFlags(node.LineStyle.Pattern);
			segment = default(SegmentEdge);
			segment.Line = ToBoxF3(node.Bounds.Actual);
			segment.Length = ToSingle(node.LineStyle.Thickness);
			segment.StartIndex = start;
			segment.EndIndex = end;
			segment.Flags = flags;
			WriteStruct(writer, segment);
		}

		private void WriteMaterialEntry(ModelNodeList<ModelPart> nodes, uint offset, uint firstCount, uint secondCount, uint thirdCount)
		{
			MaterialEntry2 entry;
			entry = default(MaterialEntry2);
			entry.Bounds = ToBoxF3(nodes.Bounds.Actual);
			// Vertex0 is the group's start in the flat index array, followed by the three
			// partition sizes.
			entry.Vertex0 = offset;
			entry.Vertex1 = firstCount;
			entry.Vertex2 = secondCount;
			entry.Vertex3 = thirdCount;
			WriteStruct(writer, entry);
		}

		private void WriteShapes()
		{
			ModelPart[] shapes;
			int index;
			shapes = ExportState.Parts;
			index = 0;
			// Shapes are written in ExportState.Parts order, each as a record followed by its
			// payload.
			while (index < shapes.Length)
			{
				ModelPart shape;
				shape = shapes[index];
				this.WriteShapeRecord(writer, shape);
				index++;
			}
		}

		private uint WriteSurfaceBlock()
		{
			uint start;
			Part<ModelPart>[] parts;
			IEnumerable<Node<ModelPart>> nodes;
			IEnumerable<ElementGroup<ModelNodeList<ModelPart>, IEnumerable<ModelPart>>> groups;
			IEnumerable<ElementPartition<ModelNodeList<ModelPart>, int[], int[], int[]>> partitions;
			int[] indices;
			long headerPosition;
			int headerSize;
			long shapesStart;
			long shapesLength;
			uint offset;
			ChunkLayout layout;
			long endPosition;
			this.writer.Flush();
			start = (uint)this.writer.BaseStream.Position;
			// Materialized once so nodes and groups filter the same snapshot of parts.
			parts = this.ExportState.GetShapeParts().ToArray();
			nodes = parts.OfType<Node<ModelPart>>();
			if (selectVertexGroups == null)
			{
				selectVertexGroups = ProjectElements;
			}
			groups = parts.OfType<ModelNodeList<ModelPart>>().Select(selectVertexGroups);
			if (selectVertexGroupIndices == null)
			{
				selectVertexGroupIndices = PartitionElements;
			}
			// partitions is lazy and enumerated twice, for the index array and the entries, so
			// both passes keep the same order.
			partitions = groups.Select(selectVertexGroupIndices);
			if (selectVertexIndices == null)
			{
				selectVertexIndices = ConcatPartitions;
			}
			indices = partitions.SelectMany(selectVertexIndices).ToArray();
			this.writer.Flush();
			headerPosition = this.writer.BaseStream.Position;
			headerSize = Marshal.SizeOf(typeof(ChunkLayout));
			this.writer.Seek(headerSize, SeekOrigin.Current);
			this.writer.Flush();
			// The byte span of all shape records is measured so the header can store it in Length.
			shapesStart = this.writer.BaseStream.Position;
			this.WriteShapes();
			this.writer.Flush();
			shapesLength = this.writer.BaseStream.Position - shapesStart;
			foreach (Node<ModelPart> node in nodes)
			{
				uint startIndex = GetIndex<ModelPart>(node.StartPart);
				uint endIndex = GetIndex<ModelPart>(node.EndPart);
				this.WriteFaceEntry(node, startIndex, endIndex);
			}
			offset = 0u;
			foreach (ElementPartition<ModelNodeList<ModelPart>, int[], int[], int[]> partition in partitions)
			{
				uint firstCount = (uint)partition.Visible.Length;
				uint secondCount = (uint)partition.Selected.Length;
				uint thirdCount = (uint)partition.Unselected.Length;
				this.WriteMaterialEntry(partition.Group, offset, firstCount, secondCount, thirdCount);
				// Offsets advance by all three partition sizes; visible 2, selected 1 and
				// unselected 4 move the next offset by 7.
				offset += firstCount + secondCount + thirdCount;
			}
			WriteArray(writer, indices);
			layout = default(ChunkLayout);
			// Start holds the part count and Offset holds the flattened index count, despite their
			// names.
			layout.Start = (uint)this.ExportState.Parts.Length;
			layout.Length = (uint)shapesLength;
			layout.Count = (uint)this.ExportState.ShapeCount;
			layout.Stride = (uint)this.ExportState.ShapeStride;
			layout.Offset = (uint)indices.Length;
			layout.Size = GetIndex<ModelPart>(this.ExportState.ShapeRoot);
			this.writer.Flush();
			endPosition = this.writer.BaseStream.Position;
			// As in the geometry block, the header is patched in place and the stream returns to
			// the end.
			this.writer.Seek((int)headerPosition, SeekOrigin.Begin);
			WriteStruct(writer, layout);
			this.writer.Seek((int)endPosition, SeekOrigin.Begin);
			return start;
		}
	}
}
