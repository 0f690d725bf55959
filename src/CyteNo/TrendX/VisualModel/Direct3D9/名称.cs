namespace CyteNo.TrendX.VisualModel.Direct3D9
{
	/// <summary>
	/// Direct3D 9 のグリッドのエフェクトのパラメーターとテクニックの名前です。
	/// </summary>
	internal static class 名称
	{
		/// <summary>線の色のパラメーターです。</summary>
		internal const string 色 = "Color";

		/// <summary>目盛りごとのワールド行列のパラメーターです。</summary>
		internal const string 適用ワールド分類 = "GraduationWorld";

		/// <summary>描画全体に適用するワールド行列のパラメーターです。</summary>
		internal const string ワールド = "World";

		/// <summary>通常の描画のテクニックです。</summary>
		internal const string 通常 = "Default";
	}
}
