namespace CyteNo.TrendX.VisualModel
{
	using System.Linq;

	/// <summary>
	/// レイヤー番号ごとのレイヤーの設定です。モデルはレイヤー、ユーザーレイヤー 0、1 に一つずつ持ちます。
	/// 変更はモデルの元に戻す記録に残ります。
	/// </summary>
	public sealed class LayerMap : MapBase<LayerItem>
	{
		private readonly Model model;
		private readonly ElementUniform kind;

		/// <summary>モデルの、指定した種類のレイヤーの空の設定を初期化します。</summary>
		/// <param name="model">設定の属するモデル。</param>
		/// <param name="kind">設定するレイヤーの種類 (Layer、UserLayer0、UserLayer1)。</param>
		internal LayerMap(Model model, ElementUniform kind)
			: base(model.UndoEngine)
		{
			this.model = model;
			this.kind = kind;
		}

		/// <summary>描く順 (<see cref="LayerItem.RenderOrder"/>) を持つレイヤーがあるかどうかを取得します。</summary>
		public bool HasRenderOrder
		{
			get { return this.Any(pair => pair.Value.RenderOrder != 0); }
		}

		/// <summary>
		/// モデルの要素をレイヤーの設定に合わせます。表示されないレイヤーと検索できないレイヤーの要素の
		/// 選択を外します。
		/// </summary>
		public void RegulateModel()
		{
			var iterator = new ElementIterator(this.model.ElementBlocks.Main);
			iterator.Filter = ElementIteratorFilter.Selected;
			while (iterator.SeekNext()) {
				uint layer = this.kind == ElementUniform.UserLayer0 ? iterator.ActualUserLayer0
					: this.kind == ElementUniform.UserLayer1 ? iterator.ActualUserLayer1 : iterator.ActualLayer;
				LayerItem item;
				if (this.TryGetValue(layer, out item) && (!item.IsVisible || !item.IsSearchable))
					iterator.Select(false);
			}
		}
	}
}
