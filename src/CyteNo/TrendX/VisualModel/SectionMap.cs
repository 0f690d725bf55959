namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 番号ごとのセクションです。変更はモデルの元に戻す記録に残ります。
	/// </summary>
	public sealed class SectionMap : MapBase<Section>
	{
		private readonly Model model;

		internal SectionMap(Model model)
			: base(model.UndoEngine)
		{
			this.model = model;
		}

		/// <summary>マップの属するモデルを取得します。</summary>
		public Model Model
		{
			get { return this.model; }
		}
	}
}
