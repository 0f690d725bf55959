namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 文字列の入力方式を示します。
	/// </summary>
	public enum TextInputMethod
	{
		/// <summary>
		/// 原点と方向で入力します。
		/// </summary>
		OriginDirection,

		/// <summary>
		/// 基線で入力します。
		/// </summary>
		Baseline,

		/// <summary>
		/// 矩形で入力します。
		/// </summary>
		Rect,
	}
}
