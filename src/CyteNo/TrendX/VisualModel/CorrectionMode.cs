namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 修正する入力位置が何のためのものかを示します。
	/// </summary>
	public enum CorrectionMode
	{
		/// <summary>コマンドへの入力位置。</summary>
		Position,

		/// <summary>相対位置の基点（飛ばすことはできません）。</summary>
		Basepoint,
	}
}
