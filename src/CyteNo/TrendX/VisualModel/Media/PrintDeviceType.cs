namespace CyteNo.TrendX.VisualModel.Media
{
	/// <summary>
	/// 印刷に使う出力の方法を示します。
	/// </summary>
	public enum PrintDeviceType
	{
		/// <summary>GDI で印刷します。</summary>
		Gdi,

		/// <summary>XPS で印刷します。</summary>
		Xps,
	}
}
