namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// レイヤー番号ごとのレイヤーの設定です。
	/// </summary>
	public sealed class LayerMap : MapBase<LayerItem>
	{
		/// <summary>変更を指定したエンジンに記録する空の設定を初期化します。</summary>
		public LayerMap(SimpleUndoEngine undoEngine)
			: base(undoEngine)
		{
		}
	}
}
