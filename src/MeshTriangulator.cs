/*
 * Converts an indexed triangle list into a single triangle strip. Each index triple becomes a
 * Triangle, and degenerate triples are dropped. Neighbours are linked by matching each edge with
 * the reverse-direction edge of another triangle; above 100 triangles this matching runs inside a
 * coarse spatial grid. EdgeWalker then measures, from every triangle edge, how many triangles a
 * zigzag walk covers, and the cells are consumed longest first, each walk marking its triangles so
 * later strips skip them. The strips are stitched into one index array with repeated indices
 * between them.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;

internal sealed class MeshTriangulator
{
	readonly Vector3[] vertices;
	readonly uint[] triangles;
	readonly Rect3D bounds;

	public MeshTriangulator(Vector3[] vertices, uint[] triangles, Rect3D bounds)
	{
		// Only array shapes are checked; indices are not range-checked, so an index past the
		// vertex array fails later, when ConstructTris reads vertices inside its parallel query.
		if (vertices == null || vertices.Length == 0 || triangles == null || triangles.Length == 0 || triangles.Length % 3 != 0)
			throw new ArgumentException();

		this.vertices = vertices;
		this.triangles = triangles;
		this.bounds = bounds;
	}

	/// <summary>
	/// Returns null when every triple is degenerate. The stages must run in this order: BuildCells
	/// needs the adjacency links made by ConstructTris, and WalkStrips consumes the cells.
	/// </summary>
	public uint[] Triangulate()
	{
		var tris = ConstructTris();

		if (tris.Count == 0)
			return null;

		var cells = BuildCells(tris);
		var strips = WalkStrips(tris, cells);

		return JoinStrips(strips);
	}

	List<Triangle> ConstructTris()
	{
		// The PLINQ query does not preserve input order, so list positions need not follow the
		// order of the triples.
		var tris = ParallelEnumerable.Range(0, triangles.Length / 3)
			.Select(idx =>
			{
				var v1 = triangles[3 * idx];
				var v2 = triangles[3 * idx + 1];
				var v3 = triangles[3 * idx + 2];

				var vec1 = vertices[v1];
				var vec2 = vertices[v2];
				var vec3 = vertices[v3];

				return Triangle.Create(vec1, vec2, vec3, v1, v2, v3);
			})
			.Where(tri => tri != null)
			.ToList();

		// Index is assigned after degenerate triples are filtered out, so it runs densely from 0
		// to Count - 1 and serves as the bit position in EdgeWalker's visited set.
		for (int idx = 0; idx < tris.Count; idx++)
			tris[idx].Index = idx;

		if (tris.Count > 100)
		{
			UnifyInBoxes(tris);
		}
		else
		{
			Unify(tris);
		}

		return tris;
	}

	void Unify(List<Triangle> tris)
	{
		// Working on a copy lets triangles be nulled out without changing the caller's list.
		var array = tris.ToArray();

		for (int idx = 0; idx < array.Length; idx++)
		{
			var tri = array[idx];
			if (tri == null)
				continue;

			for (int otherIdx = 0; otherIdx < array.Length; otherIdx++)
			{
				var other = array[otherIdx];
				// Each TryConnect call links at most one edge pair, so the inner loop keeps going
				// to find neighbours for the remaining edges.
				if (other == null || !Triangle.TryConnect(tri, other))
					continue;

				// A triangle whose three edges are all linked takes no further part in matching.
				if (tri.IsInterior)
					array[idx] = null;
				if (other.IsInterior)
					array[otherIdx] = null;
			}
		}
	}

	void UnifyInBoxes(List<Triangle> tris)
	{
		var origin = bounds.Origin;
		var size = bounds.Size;
		var maxSize = System.Math.Max(System.Math.Max(size.X, size.Y), size.Z);
		// The longest side is split into 25 units. For example, size (10, 5, 2) gives unitDim 0.4
		// and a 25 × 13 × 5 grid, since 5 / 0.4 = 12.5 rounds up to 13.
		var unitDim = maxSize / 25;

		// When RealType.IsTiny reports the unit as tiny, the grid division is skipped and all
		// pairs are matched directly.
		if (RealType.IsTiny(unitDim))
		{
			Unify(tris);
			return;
		}

		var boxDimX = (int)System.Math.Max(System.Math.Ceiling(size.X / unitDim), 1);
		var boxDimY = (int)System.Math.Max(System.Math.Ceiling(size.Y / unitDim), 1);
		var boxDimZ = (int)System.Math.Max(System.Math.Ceiling(size.Z / unitDim), 1);

		var boxes = new List<Triangle>[boxDimX, boxDimY, boxDimZ];

		var baseCapacity = tris.Count / boxes.Length;

		foreach (Triangle tri in tris)
		{
			// Truncation picks the box. The clamps below pull a vertex lying exactly on the far
			// bound, whose coordinate equals the box count, back into the last box.
			var v1 = (tri.VertexA - origin) / unitDim;
			var v2 = (tri.VertexB - origin) / unitDim;
			var v3 = (tri.VertexC - origin) / unitDim;

			var box1_x = (int)v1.X;
			var box1_y = (int)v1.Y;
			var box1_z = (int)v1.Z;
			var box2_x = (int)v2.X;
			var box2_y = (int)v2.Y;
			var box2_z = (int)v2.Z;
			var box3_x = (int)v3.X;
			var box3_y = (int)v3.Y;
			var box3_z = (int)v3.Z;

			if (box1_x >= boxDimX)
				box1_x = boxDimX - 1;
			if (box1_y >= boxDimY)
				box1_y = boxDimY - 1;
			if (box1_z >= boxDimZ)
				box1_z = boxDimZ - 1;
			if (box2_x >= boxDimX)
				box2_x = boxDimX - 1;
			if (box2_y >= boxDimY)
				box2_y = boxDimY - 1;
			if (box2_z >= boxDimZ)
				box2_z = boxDimZ - 1;
			if (box3_x >= boxDimX)
				box3_x = boxDimX - 1;
			if (box3_y >= boxDimY)
				box3_y = boxDimY - 1;
			if (box3_z >= boxDimZ)
				box3_z = boxDimZ - 1;

			var box1 = boxes[box1_x, box1_y, box1_z];
			var box2 = boxes[box2_x, box2_y, box2_z];
			var box3 = boxes[box3_x, box3_y, box3_z];

			if (box1 == null)
				boxes[box1_x, box1_y, box1_z] = box1 = new List<Triangle>(baseCapacity);
			if (box2 == null)
				boxes[box2_x, box2_y, box2_z] = box2 = new List<Triangle>(baseCapacity);
			if (box3 == null)
				boxes[box3_x, box3_y, box3_z] = box3 = new List<Triangle>(baseCapacity);

			// A triangle goes into the box of each corner, so two triangles sharing an edge always
			// meet in a box holding a shared vertex. Adding the same triangle to one box more than
			// once is harmless, because TryConnect refuses to connect a triangle to itself.
			box1.Add(tri);
			box2.Add(tri);
			box3.Add(tri);
		}

		// OfType flattens the three-dimensional array and skips boxes that never received a
		// triangle.
		foreach (var box in boxes.OfType<List<Triangle>>().Where(list => list != null))
			Unify(box);
	}

	static uint[] JoinStrips(List<uint[]> strips)
	{
		var result = new List<uint>();

		foreach (var strip in strips)
		{
			if (result.Count != 0)
			{
				var last = result[result.Count - 1];

				// Between strips, the previous last index and the new first index are added,
				// forming zero-area bridging triangles. An odd-length result first repeats its
				// last index so the new strip starts at an even position, e.g. [0,1,2] then
				// [5,6,7] gives [0,1,2,2,2,5,5,6,7].
				if (result.Count % 2 != 0)
					result.Add(last);

				result.Add(last);
				result.Add(strip[0]);
			}

			result.AddRange(strip);
		}

		return result.ToArray();
	}

	/// <summary>
	/// Counts the triangles covered by a walk from this edge, including the starting one, so the
	/// count is at least 1. Clearing the visited bits makes each measurement independent.
	/// </summary>
	static GridCell MeasureCell(EdgeWalker walker, Triangle tri, int edgeIdx)
	{
		var length = 0;

		walker.Start(tri, edgeIdx, true);

		do
		{
			length++;
		}
		while (walker.Advance());

		return new GridCell(tri, edgeIdx, length);
	}

	static List<GridCell> BuildCells(List<Triangle> tris)
	{
		var cells = new List<GridCell>(3 * tris.Count);

		// Ranges of 100 triangles run in parallel, each with its own EdgeWalker, because a
		// walker's position and visited bits are mutable.
		var partitions = Partitioner.Create(0, tris.Count, 100);

		var edgeIndices = new int[] { 0, 1, 2 };

		var spinLock = new SpinLock(false);

		Parallel.ForEach(partitions, (range, loopState) =>
		{
			var walker = new EdgeWalker(tris);

			var pending = tris.GetRange(range.Item1, range.Item2 - range.Item1)
				.Where(tri => tri != null)
				.SelectMany(tri => edgeIndices.Select(edgeIdx => MeasureCell(walker, tri, edgeIdx)));

			// The shared list is appended only under the spin lock, since List<T> does not support
			// concurrent writers.
			LockUtility.Lock(ref spinLock, () => cells.AddRange(pending));
		});

		// Sorting by measured length puts the longest walk first for the greedy loop in
		// WalkStrips.
		return cells.OrderByDescending(cell => cell.GridY).ToList();
	}

	static uint[] WalkStrip(List<Triangle> tris, EdgeWalker walker, List<GridCell> cells, GridCell cell)
	{
		// A strip over n triangles holds n + 2 indices: the two vertices of the starting edge plus
		// one opposite vertex per triangle.
		var strip = new List<uint>(2 + cell.GridY);

		// Visited bits are not cleared here, so triangles claimed by earlier strips stop this
		// walk.
		walker.Start(cell.Triangle, cell.GridX, false);

		var edge = walker.CurrentHalfEdge;
		strip.Add(edge.FromVertex);
		strip.Add(edge.ToVertex);

		do
		{
			strip.Add(walker.OppositeVertex);
		}
		while (walker.Advance());

		// The first cell's triangle is always marked by Start, so this removal shrinks cells on
		// every call and ends the loop in WalkStrips.
		cells.RemoveAll(other => walker.IsVisited(other.Triangle));
		tris.RemoveAll(tri => walker.IsVisited(tri));

		return strip.ToArray();
	}

	static List<uint[]> WalkStrips(List<Triangle> tris, List<GridCell> cells)
	{
		var strips = new List<uint[]>(cells.Count);

		var walker = new EdgeWalker(tris);

		while (cells.Count != 0)
		{
			var first = cells[0];
			var strip = WalkStrip(tris, walker, cells, first);

			strips.Add(strip);
		}

		return strips;
	}

	private sealed class HalfEdge
	{
		public readonly uint FromVertex;
		public readonly uint ToVertex;
		public readonly Triangle Owner;
		public readonly int EdgeIndex;

		internal HalfEdge(uint fromVertex, uint toVertex, Triangle owner, int edgeIndex)
		{
			FromVertex = fromVertex;
			ToVertex = toVertex;
			Owner = owner;
			EdgeIndex = edgeIndex;
		}

		/// <summary>
		/// Stays null for an edge without a linked neighbour, which ends a walk there.
		/// </summary>
		internal Triangle AdjacentTriangle { get; private set; }

		internal int EdgeSlot { get; private set; }

		internal static bool TryLink(HalfEdge e1, HalfEdge e2)
		{
			// If the two vertices on each end belong to the other edge.
			if (e1.FromVertex == e2.ToVertex && e1.ToVertex == e2.FromVertex)
			{
				// Each side records the neighbour and the neighbour's edge slot, so EdgeWalker can
				// cross over and continue from the matching edge.
				e1.AdjacentTriangle = e2.Owner;
				e2.AdjacentTriangle = e1.Owner;
				e1.EdgeSlot = e2.EdgeIndex;
				e2.EdgeSlot = e1.EdgeIndex;
				return true;
			}
			return false;
		}
	}

	private sealed class Triangle
	{
		public readonly Vector3 VertexA;
		public readonly Vector3 VertexB;
		public readonly Vector3 VertexC;
		public readonly HalfEdge EdgeAB;
		public readonly HalfEdge EdgeBC;
		public readonly HalfEdge EdgeCA;
		public int Index;
		/// <summary>
		/// Counts linked edges, from 0 to 3.
		/// </summary>
		internal int NeighborCount;

		private Triangle(Vector3 vertexA, Vector3 vertexB, Vector3 vertexC, uint indexA, uint indexB, uint indexC)
		{
			VertexA = vertexA;
			VertexB = vertexB;
			VertexC = vertexC;
			EdgeAB = new HalfEdge(indexA, indexB, this, 0);
			EdgeBC = new HalfEdge(indexB, indexC, this, 1);
			EdgeCA = new HalfEdge(indexC, indexA, this, 2);
		}

		public static Triangle Create(Vector3 vertexA, Vector3 vertexB, Vector3 vertexC, uint indexA, uint indexB, uint indexC)
		{
			// Degenerate triangles, where two corners share the same vertex, are dropped.
			if (indexA == indexB || indexB == indexC || indexC == indexA)
				return null;

			return new Triangle(vertexA, vertexB, vertexC, indexA, indexB, indexC);
		}

		public bool IsInterior
		{
			get { return NeighborCount >= 3; }
		}

		/// <summary>
		/// Slots 0, 1 and 2 name AB, BC and CA, and the next and previous getters step around that
		/// cycle. Any other value is treated as 0.
		/// </summary>
		internal HalfEdge GetEdge(int edgeIdx)
		{
			switch (edgeIdx)
			{
				case 1:
					return EdgeBC;
				case 2:
					return EdgeCA;
				default:
					return EdgeAB;
			}
		}

		internal HalfEdge GetNextEdge(int edgeIdx)
		{
			switch (edgeIdx)
			{
				case 1:
					return EdgeCA;
				case 2:
					return EdgeAB;
				default:
					return EdgeBC;
			}
		}

		internal HalfEdge GetPreviousEdge(int edgeIdx)
		{
			switch (edgeIdx)
			{
				case 1:
					return EdgeAB;
				case 2:
					return EdgeBC;
				default:
					return EdgeCA;
			}
		}

		public static bool TryConnect(Triangle first, Triangle second)
		{
			if (first == second)
				return false;

			var firstEdges = new[] { first.EdgeAB, first.EdgeBC, first.EdgeCA };
			var secondEdges = new[] { second.EdgeAB, second.EdgeBC, second.EdgeCA };

			// Edges already linked are skipped on both sides, so each edge gets at most one
			// neighbour.
			foreach (var edge in firstEdges)
			{
				if (edge.AdjacentTriangle != null)
					continue;

				foreach (var otherEdge in secondEdges)
				{
					if (otherEdge.AdjacentTriangle != null)
						continue;

					if (HalfEdge.TryLink(edge, otherEdge))
					{
						first.NeighborCount++;
						second.NeighborCount++;
						return true;
					}
				}
			}

			return false;
		}
	}

	private sealed class GridCell
	{
		public readonly Triangle Triangle;
		/// <summary>
		/// Holds the edge slot the walk starts from.
		/// </summary>
		public readonly int GridX;
		/// <summary>
		/// Holds the triangle count measured by MeasureCell.
		/// </summary>
		public readonly int GridY;

		public GridCell(Triangle triangle, int gridX, int gridY)
		{
			Triangle = triangle;
			GridX = gridX;
			GridY = gridY;
		}
	}

	private sealed class EdgeWalker
	{
		/// <summary>
		/// Indexed by Triangle.Index and sized to the triangle count given at construction.
		/// </summary>
		readonly BitArray visited;
		Triangle stp;
		int trisIdx;
		bool expandForward;

		public EdgeWalker(List<Triangle> tris)
		{
			visited = new BitArray(tris.Count);
		}

		public HalfEdge CurrentHalfEdge
		{
			get { return stp.GetEdge(trisIdx); }
		}

		HalfEdge Adjacency
		{
			// Alternating between the next and previous edge at each step makes the walk zigzag,
			// which is the order a triangle strip needs.
			get { return expandForward ? stp.GetPreviousEdge(trisIdx) : stp.GetNextEdge(trisIdx); }
		}

		public uint StartVertex
		{
			get { return CurrentHalfEdge.FromVertex; }
		}

		public uint EndVertex
		{
			get { return CurrentHalfEdge.ToVertex; }
		}

		public uint OppositeVertex
		{
			// Both branches yield the vertex off the current edge. For slot 0, the next edge BC
			// ends at C, and the previous edge CA starts at C.
			get { return expandForward ? Adjacency.FromVertex : Adjacency.ToVertex; }
		}

		public bool IsVisited(Triangle tri)
		{
			// A null triangle counts as visited, so a walk stops at an unlinked edge.
			return tri == null ? true : visited[tri.Index];
		}

		void MarkVisited()
		{
			visited[stp.Index] = true;
		}

		public void Start(Triangle tri, int idx, bool clear)
		{
			if (clear)
				visited.SetAll(false);

			stp = tri;
			trisIdx = idx;
			expandForward = false;
			MarkVisited();
		}

		/// <summary>
		/// Crosses the adjacency edge, takes the neighbour's matching slot as the new current edge
		/// and flips direction. It returns false without marking when the neighbour is missing or
		/// already visited.
		/// </summary>
		public bool Advance()
		{
			var adj = Adjacency;

			stp = adj.AdjacentTriangle;
			trisIdx = adj.EdgeSlot;
			expandForward = !expandForward;

			if (IsVisited(stp))
			{
				return false;
			}

			MarkVisited();
			return true;
		}
	}
}
