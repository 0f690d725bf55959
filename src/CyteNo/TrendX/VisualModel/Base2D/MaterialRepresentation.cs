namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 画層の図形の表現を表現します。
	/// </summary>
	public enum MaterialRepresentation
	{
		/// <summary>
		/// まったく要素を表現しません。
		/// </summary>
		None,

		/// <summary>
		/// 図形の編集の際の色になることを示します。
		/// </summary>
		Edit,

		/// <summary>
		/// 印刷の際の図形になることを示します。
		/// </summary>
		Print,
	}
}
