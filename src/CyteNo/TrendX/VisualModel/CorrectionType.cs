namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 入力位置を数値で修正する方法を示します。
	/// </summary>
	public enum CorrectionType
	{
		/// <summary>位置の座標を直接入力します。</summary>
		Direct,

		/// <summary>直前の入力位置からの相対位置を入力します。</summary>
		Relative,

		/// <summary>基点からの相対位置を入力します。</summary>
		Basepoint,
	}
}
