namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 入力位置の修正の結果を示します。
	/// </summary>
	public enum CorrectionResult
	{
		/// <summary>修正した位置で入力します。</summary>
		Ok,

		/// <summary>修正を取り消します。</summary>
		Cancel,

		/// <summary>この入力を飛ばします。</summary>
		Ignore,
	}
}
