/*
 * Packs per-point vertex records for face sets and line objects into shared chunk lists for
 * export. BuildPointEntries, BuildTriangleEntries and BuildMaterialEntries each pair a helper
 * object with the source geometry. Each maps every point index to one record. The AddFaceChunks
 * overloads and AddMaterialChunks choose a chunk through CountMatchingPrefix and append the
 * records to it. Each one reports back both the chunk index and the offset where the new records
 * begin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.VisualModel.Elements.Standard3D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Collections.Extended;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
	public sealed partial class ArenaX3DModelExporter
	{
		#region Vertex enumeration

		/// <summary>
		/// Produces one EdgeEntry per mesh point, built by EdgeFactory.CreateEdge from the point's
		/// index. The sequence is deferred, so no entry is created until the caller enumerates it.
		/// </summary>
		private IEnumerable<EdgeEntry> BuildPointEntries(FaceSet faceSet)
		{
			var factory = new EdgeFactory();
			// source and owner are assigned before returning because the deferred Select reads
			// them only when it is enumerated.
			factory.source = faceSet;
			factory.owner = this;
			return Enumerable.Range(0, factory.source.Mesh.Points.Length)
			                 .Select<int, EdgeEntry>(factory.CreateEdge);
		}

		private IEnumerable<LightEntry> BuildTriangleEntries(FaceSet faceSet)
		{
			var context = new TriangleContext();
			context.source = faceSet;
			context.owner = this;
			StrippedMesh3D mesh = context.source.Mesh;
			return Enumerable.Range(0, mesh.Points.Length)
			                 .Select<int, LightEntry>(context.CreateTriangle);
		}

		/// <summary>
		/// Uses the same pattern for a LineObject, giving one FaceRecord2 for each index from 0 to
		/// coil.Lines.Points.Length - 1.
		/// </summary>
		private IEnumerable<FaceRecord2> BuildMaterialEntries(LineObject coil)
		{
			var entry = new MaterialEntry();
			entry.source = coil;
			entry.owner = this;
			return Enumerable.Range(0, entry.source.Lines.Points.Length)
			                 .Select<int, FaceRecord2>(entry.CreatePolygon);
		}

		#endregion

		#region Chunk assignment

		/// <summary>
		/// The overloads differ only in element type and in the sequence used to fill the chosen
		/// chunk.
		/// </summary>
		private void AddFaceChunks(VertexType vertexType, FaceSet faceSet, List<List<FaceRecord2>> vertices,
			out ushort index, out uint subItemIndex)
		{
			// CountMatchingPrefix picks a chunk from the vertex type, the new point count and the
			// current size of each chunk.
			index = CountMatchingPrefix(vertexType, faceSet.Mesh.Points.Length,
				vertices.Select(_ => _.Count));
			// An index at or past the end appends one new empty chunk, which then receives the
			// records.
			if (index >= vertices.Count)
			{
				vertices.Add(new List<FaceRecord2>());
			}
			var combinedVertices = vertices[index];
			// This is read before AddRange, so it is the offset of the first appended record. With
			// 10 records already in the chunk it is 10, and N new points occupy offsets 10 to
			// 10+N-1.
			subItemIndex = (uint) combinedVertices.Count;
			combinedVertices.AddRange(EnumeratePointVertices(faceSet));
		}

		private void AddFaceChunks(VertexType vertexType, FaceSet faceSet, List<List<FaceEntry>> vertices,
			out ushort index, out uint subItemIndex)
		{
			index = CountMatchingPrefix(vertexType, faceSet.Mesh.Points.Length,
				vertices.Select(_ => _.Count));
			if (index >= vertices.Count)
			{
				vertices.Add(new List<FaceEntry>());
			}
			var combinedVertices = vertices[index];
			subItemIndex = (uint) combinedVertices.Count;
			combinedVertices.AddRange(EnumerateNormalVertices(faceSet));
		}

		private void AddFaceChunks(VertexType vertexType, FaceSet faceSet, List<List<EdgeEntry>> vertices,
			out ushort index, out uint subItemIndex)
		{
			index = CountMatchingPrefix(vertexType, faceSet.Mesh.Points.Length,
				vertices.Select(_ => _.Count));
			if (index >= vertices.Count)
			{
				vertices.Add(new List<EdgeEntry>());
			}
			var combinedVertices = vertices[index];
			subItemIndex = (uint) combinedVertices.Count;
			// AddRange enumerates the deferred sequence, so the EdgeFactory runs here.
			combinedVertices.AddRange(BuildPointEntries(faceSet));
		}

		private void AddFaceChunks(VertexType vertexType, FaceSet faceSet, List<List<LightEntry>> vertices,
			out ushort index, out uint subItemIndex)
		{
			index = CountMatchingPrefix(vertexType, faceSet.Mesh.Points.Length,
				vertices.Select(_ => _.Count));
			if (index >= vertices.Count)
			{
				vertices.Add(new List<LightEntry>());
			}
			var combinedVertices = vertices[index];
			subItemIndex = (uint) combinedVertices.Count;
			combinedVertices.AddRange(BuildTriangleEntries(faceSet));
		}

		/// <summary>
		/// Places and fills the chunk in the same way, but the size and records come from
		/// coil.Lines points rather than a mesh.
		/// </summary>
		private void AddMaterialChunks(VertexType vertexType, LineObject coil, List<List<FaceRecord2>> vertices,
			out ushort index, out uint subItemIndex)
		{
			index = CountMatchingPrefix(vertexType, coil.Lines.Points.Length,
				vertices.Select(_ => _.Count));
			if (index >= vertices.Count)
			{
				vertices.Add(new List<FaceRecord2>());
			}
			var combinedVertices = vertices[index];
			subItemIndex = (uint) combinedVertices.Count;
			combinedVertices.AddRange(BuildMaterialEntries(coil));
		}

		#endregion
	}
}
