namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using CyteNo.TrendX.Collections.Tree;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry3D;

	/// <summary>
	/// 形状の検索です。検索の間、本体のブロックをそのセクションで走査する <see cref="ElementIterator"/> は、
	/// 外接矩形が検索する範囲と重ならない最上位の要素 (とその子孫) を飛ばします。
	/// </summary>
	public partial class Model
	{
		private readonly Dictionary<KeyValuePair<Section, bool>, KeyValuePair<int, GeometryQueryIndex>> geometryQueryIndices = new Dictionary<KeyValuePair<Section, bool>, KeyValuePair<int, GeometryQueryIndex>>();
		private TreeWatcher geometryWatcher;
		private int geometryVersion;
		private bool hasGeometryQuery;
		private GeometryQueryState geometryQuery;

		/// <summary>
		/// 形状の検索を始めます。<paramref name="state"/> が同じセクションと範囲の、要素が変わる前の検索の状態なら、
		/// その結果をそのまま使います。
		/// </summary>
		/// <param name="section">検索するセクション。null なら根のセクション。</param>
		/// <param name="range">探す範囲 (二次元ではセクション、三次元ではワールドの座標)。</param>
		/// <param name="state">前の検索の <see cref="EndGeometryQuery"/> で受け取った状態か、既定値。</param>
		public void BeginGeometryQuery(Section section, GeometryQueryRange range, GeometryQueryState state)
		{
			if (range == null)
				throw new ArgumentNullException("range");
			if (this.hasGeometryQuery)
				throw new InvalidOperationException("A geometry query is already in progress.");
			section = section ?? this.RootSection;
			int version = this.GetGeometryVersion();
			if (state.Results == null || state.Section != section || state.Range != range || state.Version != version)
				state = new GeometryQueryState(section, range, version, this.GetGeometryQueryIndex(section, range is Base3D.Frustum3DGeometryQueryRange, version).Query(range));
			this.geometryQuery = state;
			this.hasGeometryQuery = true;
		}

		/// <summary>形状の検索を終え、その状態を返します。</summary>
		public void EndGeometryQuery(ref GeometryQueryState state)
		{
			if (!this.hasGeometryQuery)
				throw new InvalidOperationException("No geometry query is in progress.");
			state = this.geometryQuery;
			this.geometryQuery = default(GeometryQueryState);
			this.hasGeometryQuery = false;
		}

		/// <summary>要素のデータが変わったことを形状の検索に伝えます。</summary>
		internal void NotifyElementsChanged()
		{
			this.geometryVersion++;
		}

		/// <summary>
		/// 形状の検索の間、指定した節の要素が、検索の範囲の外にあるため走査で飛ばされるかどうかを返します。
		/// </summary>
		internal bool IsOutOfGeometryQuery(ElementBlock block, Section section, TreeItemNode<Element> node)
		{
			if (!this.hasGeometryQuery || block != this.elementBlocks.Main || (section ?? this.RootSection) != this.geometryQuery.Section)
				return false;
			while (node.Parent != null && node.Parent.Depth != 0)
				node = node.Parent;
			return !this.geometryQuery.Results.Contains(node);
		}

		private int GetGeometryVersion()
		{
			if (this.geometryWatcher == null) {
				this.geometryWatcher = new TreeWatcher();
				Tree<Element> tree = this.elementBlocks.Main.Tree;
				tree.AddWatcher(this.geometryWatcher);
				if (tree.UndoEngine != null)
					tree.UndoEngine.Undone += (sender, e) => this.geometryVersion++;
			}
			if (this.geometryWatcher.IsChanged) {
				this.geometryWatcher.IsChanged = false;
				this.geometryVersion++;
			}
			return this.geometryVersion;
		}

		// 範囲の座標 (三次元のビューではワールド、二次元ではセクション) の外接矩形の木を返します。要素は二次元の外接矩形を
		// セクションの座標で、三次元のものをワールドの座標で渡すので、範囲の座標に直して入れます。
		private GeometryQueryIndex GetGeometryQueryIndex(Section section, bool inWorld, int version)
		{
			var cacheKey = new KeyValuePair<Section, bool>(section, inWorld);
			KeyValuePair<int, GeometryQueryIndex> cached;
			if (section != null && this.geometryQueryIndices.TryGetValue(cacheKey, out cached) && cached.Key == version)
				return cached.Value;
			MatrixPair4? sectionMatrix = section != null ? section.CoordinateSystem.Matrix : (MatrixPair4?)null;
			var entries = new List<KeyValuePair<TreeItemNode<Element>, GeometryQueryBounds?>>();
			var iterator = new ElementIterator(this.elementBlocks.Main) { Section = section, OperationUnit = ElementOperationUnit.Block };
			while (iterator.SeekNext()) {
				var operation = new GetBoundsElementOperation(this, null, ElementBoundsType.DrawBounds);
				iterator.Operate(operation);
				Rect3D? bounds = operation.ResultDrawBounds;
				if (bounds.HasValue && sectionMatrix.HasValue && operation.HasOnly2DBounds == inWorld)
					bounds = bounds.Value.GetTransformedBounds(inWorld ? sectionMatrix.Value.LocalToWorld : sectionMatrix.Value.WorldToLocal);
				entries.Add(new KeyValuePair<TreeItemNode<Element>, GeometryQueryBounds?>(iterator.Node,
					bounds.HasValue && !bounds.Value.IsEmpty ? new GeometryQueryBounds(bounds.Value.Origin, bounds.Value.Size) : (GeometryQueryBounds?)null));
				iterator.SeekLastDescendant();
			}
			var index = new GeometryQueryIndex(entries);
			if (section != null)
				this.geometryQueryIndices[cacheKey] = new KeyValuePair<int, GeometryQueryIndex>(version, index);
			return index;
		}
	}
}
