namespace CyteNo.TrendX.VisualModel
{
	using System.Linq;

	/// <summary>
	/// ペンの太さの番号ごとの太さ (印刷でのミリメートル) です。変更はモデルの元に戻す記録に残ります。
	/// </summary>
	public sealed class PenThicknessMap : MapBase<PenThicknessItem>
	{
		/// <summary>見本の描画で、1 ミリメートルに当たる画素の数 (96 dpi) です。</summary>
		private const double PreviewPixelsPerMillimeter = 96.0 / 25.4;

		internal PenThicknessMap(Model model)
			: base(model.UndoEngine)
		{
		}

		/// <summary>最も太いペンの太さを取得します。ペンがなければ 0。</summary>
		public double MaxThickness
		{
			get { return this.Count != 0 ? this.Max(pair => pair.Value.Thickness) : 0; }
		}

		/// <summary>番号の太さを返します。番号に太さがなければ 0 (最も細い線)。</summary>
		public double GetThickness(uint key)
		{
			PenThicknessItem item;
			return this.TryGetValue(key, out item) ? item.Thickness : 0;
		}

		/// <summary>番号の太さを返します。</summary>
		/// <param name="key">要素のペンの太さの番号。レイヤーのペンで描く要素ではレイヤーの番号。</param>
		/// <param name="onLayerPen">要素がレイヤーのペンで描かれるとき true。番号の引き方は変わりません。</param>
		public double GetThickness(uint key, bool onLayerPen)
		{
			return this.GetThickness(key);
		}

		/// <summary>
		/// 太さ (ミリメートル) を、見本の描画での太さ (96 dpi の画素、1 画素以上) に直します。
		/// </summary>
		public static double GetPreviewThickness(double thickness)
		{
			return System.Math.Max(1.0, thickness * PreviewPixelsPerMillimeter);
		}
	}
}
