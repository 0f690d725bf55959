namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ペンの色の番号ごとの色です。変更はモデルの元に戻す記録に残ります。
	/// </summary>
	public sealed class PenColorMap : MapBase<PenColorItem>
	{
		/// <summary>番号に色がないときの色 (黒) です。</summary>
		public const uint DefaultColor = 0xff000000;

		internal PenColorMap(Model model)
			: base(model.UndoEngine)
		{
		}

		/// <summary>番号の色 (ARGB) を返します。番号に色がなければ黒。</summary>
		public uint GetColor(uint key)
		{
			PenColorItem item;
			return this.TryGetValue(key, out item) ? item.Color : DefaultColor;
		}

		/// <summary>番号の色 (ARGB) を返します。</summary>
		/// <param name="key">要素のペンの色の番号。レイヤーのペンで描く要素ではレイヤーの番号。</param>
		/// <param name="onLayerPen">要素がレイヤーのペンで描かれるとき true。番号の引き方は変わりません。</param>
		public uint GetColor(uint key, bool onLayerPen)
		{
			return this.GetColor(key);
		}
	}
}
