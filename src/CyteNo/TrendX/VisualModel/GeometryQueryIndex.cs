namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Collections.Tree;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 要素の範囲を、座標軸に垂直な面 (<see cref="GeometryQueryPartition"/>) で二つずつに分けて持つ木です。
	/// 検索は範囲と重ならない枝を飛ばし、範囲に収まる枝はまとめて取り、ほかの枝では範囲を面で分けて進みます。
	/// </summary>
	internal sealed class GeometryQueryIndex
	{
		private const int LeafSize = 8;

		private readonly Branch root;
		private readonly List<TreeItemNode<Element>> unbounded;

		/// <summary>要素と、その範囲 (範囲のない要素は null) から木を作ります。</summary>
		public GeometryQueryIndex(IEnumerable<KeyValuePair<TreeItemNode<Element>, GeometryQueryBounds?>> entries)
		{
			var bounded = new List<Entry>();
			this.unbounded = new List<TreeItemNode<Element>>();
			foreach (KeyValuePair<TreeItemNode<Element>, GeometryQueryBounds?> entry in entries) {
				if (entry.Value.HasValue)
					bounded.Add(new Entry(entry.Key, entry.Value.Value));
				else
					this.unbounded.Add(entry.Key);
			}
			this.root = bounded.Count != 0 ? Build(bounded) : null;
		}

		/// <summary>範囲と重なるかもしれない要素を集めます。範囲のない要素はいつも含まれます。</summary>
		public HashSet<TreeItemNode<Element>> Query(GeometryQueryRange range)
		{
			var results = new HashSet<TreeItemNode<Element>>(this.unbounded);
			Visit(this.root, range, results);
			return results;
		}

		private static Branch Build(List<Entry> entries)
		{
			var branch = new Branch { Bounds = entries.Aggregate(GeometryQueryBounds.Empty, (b, e) => GeometryQueryBounds.Unite(b, e.Bounds)) };
			if (entries.Count > LeafSize) {
				Vector3 size = branch.Bounds.Size;
				int axis = size.X >= size.Y && size.X >= size.Z ? 0 : size.Y >= size.Z ? 1 : 2;
				double[] centers = entries.Select(e => Coordinate(e.Bounds.Origin, axis) + Coordinate(e.Bounds.Size, axis) / 2.0).OrderBy(c => c).ToArray();
				var partition = new GeometryQueryPartition(axis, centers[centers.Length / 2]);
				List<Entry> back = entries.Where(e => Coordinate(e.Bounds.End, axis) < partition.Position).ToList();
				List<Entry> front = entries.Where(e => Coordinate(e.Bounds.Origin, axis) > partition.Position).ToList();
				if (back.Count != 0 && front.Count != 0) {
					branch.Partition = partition;
					branch.Back = Build(back);
					branch.Front = Build(front);
					entries = entries.Where(e => Coordinate(e.Bounds.End, axis) >= partition.Position && Coordinate(e.Bounds.Origin, axis) <= partition.Position).ToList();
				}
			}
			branch.Entries = entries;
			return branch;
		}

		private static double Coordinate(Vector3 point, int axis)
		{
			return axis == 0 ? point.X : axis == 1 ? point.Y : point.Z;
		}

		private static void Visit(Branch branch, GeometryQueryRange range, HashSet<TreeItemNode<Element>> results)
		{
			if (branch == null || range == null || range.IsApartFrom(branch.Bounds))
				return;
			if (range.Encloses(branch.Bounds)) {
				AddAll(branch, results);
				return;
			}
			foreach (Entry entry in branch.Entries) {
				if (!range.IsApartFrom(entry.Bounds))
					results.Add(entry.Node);
			}
			if (branch.Back == null)
				return;
			GeometryQueryRange back, front;
			range.Split(branch.Partition, out back, out front);
			Visit(branch.Back, back, results);
			Visit(branch.Front, front, results);
		}

		private static void AddAll(Branch branch, HashSet<TreeItemNode<Element>> results)
		{
			for (; branch != null; branch = branch.Front) {
				foreach (Entry entry in branch.Entries)
					results.Add(entry.Node);
				AddAll(branch.Back, results);
			}
		}

		private sealed class Branch
		{
			public GeometryQueryBounds Bounds;
			public GeometryQueryPartition Partition;
			public Branch Back;
			public Branch Front;
			public List<Entry> Entries;
		}

		private struct Entry
		{
			public readonly TreeItemNode<Element> Node;
			public readonly GeometryQueryBounds Bounds;

			public Entry(TreeItemNode<Element> node, GeometryQueryBounds bounds)
			{
				this.Node = node;
				this.Bounds = bounds;
			}
		}
	}
}
