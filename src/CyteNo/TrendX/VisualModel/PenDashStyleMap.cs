namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ペンの線種の番号ごとの点線の定義です。変更はモデルの元に戻す記録に残ります。
	/// </summary>
	public sealed class PenDashStyleMap : MapBase<PenDashStyleItem>
	{
		internal PenDashStyleMap(Model model)
			: base(model.UndoEngine)
		{
		}

		/// <summary>番号の点線の定義を返します。番号に定義がなければ null (実線)。</summary>
		public double[] GetDashStyle(uint key)
		{
			PenDashStyleItem item;
			return this.TryGetValue(key, out item) ? item.DashStyle : null;
		}

		/// <summary>番号の点線の定義を返します。</summary>
		/// <param name="key">要素のペンの線種の番号。レイヤーのペンで描く要素ではレイヤーの番号。</param>
		/// <param name="onLayerPen">要素がレイヤーのペンで描かれるとき true。番号の引き方は変わりません。</param>
		public double[] GetDashStyle(uint key, bool onLayerPen)
		{
			return this.GetDashStyle(key);
		}
	}
}
