/*
 * Cleans an indexed triangle mesh in place: IsValid rejects missing or empty vertex or index
 * arrays, merges matching vertices, drops repeated-index triangles for meshes from CreateClosed,
 * then removes vertices no triangle references. Merging only rewrites Indices, so the final
 * compaction is what shrinks Vertices, Normals and TexCoords. Meshes above STITCH_VERTEX_MINIMUM
 * vertices are merged per cell of a grid built from bounds, in parallel; smaller ones use an
 * all-pairs scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;

internal sealed class MeshData
{
	#region [Private Constants]
	/// <summary>
	/// Above this many vertices, merging switches from the all-pairs scan to the grid-based
	/// parallel pass.
	/// </summary>
	private const int STITCH_VERTEX_MINIMUM = 300;
	#endregion
	

	#region [Public Fields]
	public Vector3[] Vertices;
	public Vector3[] Normals;
	public Vector2[] TexCoords;
	/// <summary>
	/// Read three at a time as triangles; a value not below Vertices.Length makes
	/// RemoveUnusedVertices throw when indexing its map.
	/// </summary>
	public uint[] Indices;
	#endregion
	

	#region [Private Fields]
	/// <summary>
	/// Origin and Size set the merge grid; a box whose longest side is tiny forces the serial scan.
	/// </summary>
	private readonly Rect3D bounds;
	/// <summary>
	/// True only for meshes from CreateClosed; it gates RemoveEmptyTriangles and is unrelated to
	/// whether Normals is null.
	/// </summary>
	private readonly bool hasNormals;
	#endregion
	

	#region [Constructors]
	private MeshData(Vector3[] positions, Vector3[] normals, Vector2[] texCoords, uint[] triangleIdxs, Rect3D bounds, bool hasNormals)
	{
		this.Vertices = positions;
		this.Normals = normals;
		this.TexCoords = texCoords;
		this.Indices = triangleIdxs;
		this.bounds = bounds;
		this.hasNormals = hasNormals;
	}
	#endregion


	#region [Public Static Methods]
	public static MeshData CreateClosed(Vector3[] positions, Vector3[] normals, Vector2[] texCoords, uint[] triangleIdxs, Rect3D bounds)
	{ return new MeshData(positions, normals, texCoords, triangleIdxs, bounds, true); }

	public static MeshData CreateOpen(Vector3[] positions, Vector3[] normals, Vector2[] texCoords, uint[] triangleIdxs, Rect3D bounds)
	{ return new MeshData(positions, normals, texCoords, triangleIdxs, bounds, false); }
	#endregion


	#region [Public Methods]
	/// <summary>
	/// A true result means the arrays have been changed, not merely checked; the order lets
	/// triangles collapsed by merging be dropped before their vertices are freed.
	/// </summary>
	public bool IsValid()
	{
		if(this.Vertices == null)
		{ return false; }
		if(this.Vertices.Length == 0)
		{ return false; }
		if(this.Indices == null)
		{ return false; }
		if(this.Indices.Length == 0)
		{ return false; }
		if(this.StitchDuplicateVertices() == false)
		{ return false; }
		if(this.hasNormals == true)
		{ if(this.RemoveEmptyTriangles() == false) { return false; } }
		if(this.RemoveUnusedVertices() == false)
		{ return false; }
		return true;
	}
	#endregion
	

	#region [Private Methods]
	private bool RemoveEmptyTriangles()
	{
		Func<bool> removeEmptyTriangles = () =>
		{
			var tmpTriangleIdxs = new List<uint>((int)this.Indices.Length);

			// Stopping when fewer than three indices remain discards a trailing partial triangle
			// whenever the list is rebuilt.
			for(int i = 0; i + 2 < this.Indices.Length; i += 3)
			{
				uint i0 = this.Indices[i + 0];
				uint i1 = this.Indices[i + 1];
				uint i2 = this.Indices[i + 2];
				// A triangle such as (4, 4, 7) has no area and is skipped.
				if(i0 == i1) { continue; }
				if(i0 == i2) { continue; }
				if(i1 == i2) { continue; }

				tmpTriangleIdxs.Add(i0);
				tmpTriangleIdxs.Add(i1);
				tmpTriangleIdxs.Add(i2);
			}
			// False makes IsValid fail when every triangle was degenerate; an unchanged count
			// keeps the original array.
			if(tmpTriangleIdxs.Count == 0)
			{ return false; }
			if(tmpTriangleIdxs.Count == this.Indices.Length)
			{ return true; }
			this.Indices = tmpTriangleIdxs.ToArray();
			return true;
		};
		return removeEmptyTriangles();
	}

	/// <summary>
	/// Matches when positions, and normals and texture coordinates where present, differ by a tiny
	/// vector; records index mapped to currIndex, or to currIndex's existing target, creating the
	/// map on first use. Add throws on a repeated key, so callers stop at the first match.
	/// </summary>
	private bool StitchDuplicateVertices(uint index, uint currIndex, ref Dictionary<uint, uint> indexMap)
	{
		Vector2 texDeltaVector;
		uint oldVertexIdx;
		Vector3 posDeltaVector;
		Vector3 normalDeltaVector;

		uint idx0 = index;
		uint idx1 = currIndex;
		posDeltaVector = this.Vertices[idx1] - this.Vertices[idx0];
		if(posDeltaVector.IsTiny == false)
		{ return false; }
		if(this.Normals != null)
		{
			normalDeltaVector = this.Normals[idx1] - this.Normals[idx0];
			if(normalDeltaVector.IsTiny == false)
			{ return false; }
		}
		if(this.TexCoords != null)
		{
			texDeltaVector = this.TexCoords[idx1] - this.TexCoords[idx0];
			if(texDeltaVector.IsTiny == false)
			{ return false; }
		}
		if(indexMap == null)
		{ indexMap = new Dictionary<uint, uint>(); }
		if(indexMap.TryGetValue(idx1, out oldVertexIdx) == true)
		{ idx1 = oldVertexIdx; }
		indexMap.Add(idx0, idx1);
		return true;
	}
	
	/// <summary>
	/// Mappings are applied one after another, so with 2 -&gt; 1 and 1 -&gt; 0, index 2 ends at 0
	/// only if 2 -&gt; 1 is applied first.
	/// </summary>
	private void _StitchDuplicateVertices(Dictionary<uint, uint> indexMap)
	{
		if(indexMap == null) { return; }
		foreach(var kvp in indexMap)
		{
			uint oldIdx = kvp.Key;
			uint newIdx = kvp.Value;
			for(int tmpIdx = 0; tmpIdx < this.Indices.Length; tmpIdx++)
			{
				if(this.Indices[tmpIdx] != oldIdx)
				{ continue; }
				this.Indices[tmpIdx] = newIdx;
			}
		}
	}

	private void StitchDuplicateVertices2()
	{
		Dictionary<uint, uint> indexMap = null;
		// Each vertex is compared with lower indices, nearest first, and mapped to the first
		// match; index 0 is never a key, so one copy of each group survives.
		for(int i = this.Vertices.Length - 1; i >= 1; i--)
		{
			for(int j = i - 1; j >= 0; j--)
			{
				if(false == this.StitchDuplicateVertices((uint)i, (uint)j, ref indexMap))
				{ continue; }
				break;
			}
		}
		this._StitchDuplicateVertices(indexMap);
	}

	private void StitchDuplicateVerticesParallel()
	{
		Vector3 origin = this.bounds.Origin;
		Vector3 size = this.bounds.Size;
		double maxSize = Math.Max(Math.Max(size.X, size.Y), size.Z);
		// The longest side is split into 25 cells; size (10, 5, 0) gives cellSize 0.4 and a 25 x
		// 13 x 1 grid, Max keeping empty axes at one cell.
		double cellSize = maxSize / 25d;
		if(RealType.IsTiny(cellSize))
		{
			this.StitchDuplicateVertices2();
			return;
		}

		int cells0Length = (int)Math.Max(Math.Ceiling(size.X / cellSize), 1d);
		int cells1Length = (int)Math.Max(Math.Ceiling(size.Y / cellSize), 1d);
		int cells2Length = (int)Math.Max(Math.Ceiling(size.Z / cellSize), 1d);
		var cells = new List<uint>[cells0Length, cells1Length, cells2Length];
		int cellCapacity = this.Vertices.Length / cells.Length;

		uint vertexIdx = 0;
		foreach(var point in this.Vertices)
		{
			Vector3 d = point - origin;
			int ix = (int)(d.X / cellSize);
			int iy = (int)(d.Y / cellSize);
			int iz = (int)(d.Z / cellSize);
			// A point on the far face, X = 10 above, gives index 25 and is clamped into the last
			// cell.
			if(ix > cells0Length - 1) { ix = cells0Length - 1; }
			if(iy > cells1Length - 1) { iy = cells1Length - 1; }
			if(iz > cells2Length - 1) { iz = cells2Length - 1; }

			if(cells[ix, iy, iz] == null)
			{ cells[ix, iy, iz] = new List<uint>(cellCapacity); }
			cells[ix, iy, iz].Add(vertexIdx);
			vertexIdx++;
		}

		var cellLists = cells.OfType<List<uint>>().Where(_ => _ != null);
		// Only vertices sharing a cell are compared, so equal vertices on opposite sides of a cell
		// boundary stay separate; each cell's map names only its own vertices.
		Parallel.ForEach(
			cellLists,
			(List<uint> idxs) =>
			{
				Dictionary<uint, uint> indexMap = null;
				for(int i = idxs.Count - 1; i >= 1; i--)
				{
					for(int j = i - 1; j >= 0; j--)
					{
						uint idx0 = idxs[i];
						uint idx1 = idxs[j];
						if(false == this.StitchDuplicateVertices(idx0, idx1, ref indexMap))
						{ continue; }
						break;
					}
				}
				this._StitchDuplicateVertices(indexMap);
			});
	}
	
	private bool StitchDuplicateVertices()
	{
		if(this.Vertices.Length > STITCH_VERTEX_MINIMUM)
		{ this.StitchDuplicateVerticesParallel(); }
		else
		{ this.StitchDuplicateVertices2(); }
		return true;
	}

	private bool RemoveUnusedVertices()
	{
		// Marks referenced vertices, then turns marks into compact indices in original order: four
		// vertices with 0, 2 and 3 used give [0, Max, 1, 2] and usedCount 3.
		var vertexMap = new uint[this.Vertices.Length];
		for(int i = 0; i < this.Indices.Length; i++)
		{
			uint idx = this.Indices[i];
			vertexMap[idx] = 1u;
		}

		uint usedCount = 0;
		for(int i = 0; i < vertexMap.Length; i++)
		{
			if(vertexMap[i] != 0u)
			{ vertexMap[i] = usedCount++; }
			else
			{ vertexMap[i] = uint.MaxValue; }
		}
		if(usedCount == vertexMap.Length)
		{ return true; }

		Vector3[] tmpPositions = new Vector3[usedCount];
		Vector3[] tmpNormals = null;
		Vector2[] tmpTexCoords = null;
		if(this.Normals != null)
		{ tmpNormals = new Vector3[usedCount]; }
		if(this.TexCoords != null)
		{ tmpTexCoords = new Vector2[usedCount]; }

		uint newIdx = 0;
		for(int i = 0; i < this.Vertices.Length; i++)
		{
			if(vertexMap[i] == uint.MaxValue)
			{ continue; }
			tmpPositions[newIdx] = this.Vertices[i];
			if(this.Normals != null)
			{ tmpNormals[newIdx] = this.Normals[i]; }
			if(this.TexCoords != null)
			{ tmpTexCoords[newIdx] = this.TexCoords[i]; }
			newIdx++;
		}
		this.Vertices = tmpPositions;
		this.Normals = tmpNormals;
		this.TexCoords = tmpTexCoords;

		// Every index was marked in the first pass, so each is rewritten to its compacted
		// position.
		for(int k = 0; k < this.Indices.Length; k++)
		{
			uint oldIdx = this.Indices[k];
			if(vertexMap[oldIdx] == uint.MaxValue)
			{ continue; }
			this.Indices[k] = vertexMap[oldIdx];
		}
		return true;
	}
	#endregion
}
