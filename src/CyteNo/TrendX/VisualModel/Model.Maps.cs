namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.Math.Geometry3D;

	/// <summary>
	/// モデルのキーで引く設定 (<see cref="MapBase{T}"/>) です。
	/// </summary>
	public partial class Model
	{
		/// <summary>レイヤーの設定を取得します。</summary>
		public LayerMap LayerMap { get; private set; }

		/// <summary>ユーザーレイヤー 0 の設定を取得します。</summary>
		public LayerMap UserLayer0Map { get; private set; }

		/// <summary>ユーザーレイヤー 1 の設定を取得します。</summary>
		public LayerMap UserLayer1Map { get; private set; }

		/// <summary>ペンの色の番号ごとの色を取得します。</summary>
		public PenColorMap PenColorMap { get; private set; }

		/// <summary>ペンの線種の番号ごとの点線の定義を取得します。</summary>
		public PenDashStyleMap PenDashStyleMap { get; private set; }

		/// <summary>ペンの太さの番号ごとの太さを取得します。</summary>
		public PenThicknessMap PenThicknessMap { get; private set; }

		/// <summary>図形の設定を取得します。</summary>
		public FigureMap FigureMap { get; private set; }

		/// <summary>セクションを取得します。</summary>
		public SectionMap SectionMap { get; private set; }

		/// <summary>根のセクション (ビューが初めに表示するもの) の番号を取得または設定します。</summary>
		public uint RootSectionKey { get; set; }

		/// <summary>根のセクションを取得します。ない場合は null。</summary>
		public Section RootSection
		{
			get { return this.SectionMap[this.RootSectionKey]; }
		}

		/// <summary>レイヤーセットの一覧を取得します。</summary>
		public LayerSets LayerSets { get; private set; }

		/// <summary>モデルの画像の一覧を取得します。</summary>
		public Elements.Materials.ImageMap ImageMap { get; private set; }

		/// <summary>部品を取得します。部品の要素は部品のブロックにあります。</summary>
		public PartMap PartMap { get; private set; }

		/// <summary>記号を取得します。記号の要素は記号のブロックにあります。</summary>
		public SymbolMap SymbolMap { get; private set; }

		/// <summary>
		/// セクションの座標の範囲が、ワールドに置いたとき有効な範囲 (<see cref="EffectiveArea"/>) に収まるかどうかを返します。
		/// </summary>
		/// <param name="sectionKey">範囲のセクションの番号。null なら根のセクション。</param>
		/// <param name="bounds">セクションの座標の範囲。</param>
		public bool BoundsAreInEffectiveArea(uint? sectionKey, Rect2D bounds)
		{
			Section section = this.SectionMap[sectionKey ?? this.RootSectionKey];
			Rect3D world = bounds;
			if (section != null)
				world = world.GetTransformedBounds(section.CoordinateSystem.LocalToWorldMatrix);
			Rect3D area = this.EffectiveArea;
			Vector3 end = world.Origin + world.Size, areaEnd = area.Origin + area.Size;
			return area.Origin.X <= world.Origin.X && area.Origin.Y <= world.Origin.Y && area.Origin.Z <= world.Origin.Z
				&& end.X <= areaEnd.X && end.Y <= areaEnd.Y && end.Z <= areaEnd.Z;
		}

		private void InitializeMaps()
		{
			this.SectionMap = new SectionMap(this);
			this.LayerMap = new LayerMap(this, ElementUniform.Layer);
			this.UserLayer0Map = new LayerMap(this, ElementUniform.UserLayer0);
			this.UserLayer1Map = new LayerMap(this, ElementUniform.UserLayer1);
			this.PenColorMap = new PenColorMap(this);
			this.PenDashStyleMap = new PenDashStyleMap(this);
			this.PenThicknessMap = new PenThicknessMap(this);
			this.FigureMap = new FigureMap(this);
			this.LayerSets = new LayerSets(this);
			this.ImageMap = new Elements.Materials.ImageMap(this);
			this.PartMap = new PartMap(this);
			this.SymbolMap = new SymbolMap(this);
		}

		/// <summary>レイヤーの設定が条件 (表示、検索) に合うかどうかを返します。設定のないレイヤーは合います。</summary>
		internal bool AcceptsLayer(uint layer, ElementIteratorFilter filter)
		{
			LayerItem item;
			if (!this.LayerMap.TryGetValue(layer, out item))
				return true;
			if ((filter & ElementIteratorFilter.LayerVisible) != 0 && !item.IsVisible)
				return false;
			return (filter & ElementIteratorFilter.Editable) == 0 || item.IsSearchable;
		}
	}
}
