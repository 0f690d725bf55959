namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// グリッドの目盛りの描き方を表します。
	/// </summary>
	public enum GridGraduationType
	{
		/// <summary>線で描きます。</summary>
		None,
		/// <summary>点で描きます。</summary>
		Dot,
		/// <summary>X 軸に平行な線だけを描きます。</summary>
		XAxis,
		/// <summary>Y 軸に平行な線だけを描きます。</summary>
		YAxis,
		/// <summary>描きません。</summary>
		Hidden,
	}
}
