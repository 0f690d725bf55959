namespace CyteNo.TrendX.VisualModel
{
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

		partial void InitializeMaps()
		{
			this.LayerMap = new LayerMap(this, ElementUniform.Layer);
			this.UserLayer0Map = new LayerMap(this, ElementUniform.UserLayer0);
			this.UserLayer1Map = new LayerMap(this, ElementUniform.UserLayer1);
		}

		partial void FilterLayer(uint layer, ElementIteratorFilter filter, ref bool accepted)
		{
			LayerItem item;
			if (!this.LayerMap.TryGetValue(layer, out item))
				return;
			if ((filter & ElementIteratorFilter.LayerVisible) != 0 && !item.IsVisible)
				accepted = false;
			if ((filter & ElementIteratorFilter.Editable) != 0 && !item.IsSearchable)
				accepted = false;
		}
	}
}
