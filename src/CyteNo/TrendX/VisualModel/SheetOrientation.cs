namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 用紙の向きを表します。
	/// </summary>
	public enum SheetOrientation
	{
		/// <summary>縦向きです。</summary>
		Portrait,
		/// <summary>横向きです。</summary>
		Landscape,
		/// <summary>上を上にして置きます。印刷では横長のページになります。</summary>
		Up = Landscape,
		/// <summary>右を上にして置きます。印刷では縦長のページになります。</summary>
		Right = Portrait,
	}
}
