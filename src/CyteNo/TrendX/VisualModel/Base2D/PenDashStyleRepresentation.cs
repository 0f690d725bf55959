namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// ペンのダッシュ型の表現を示します。
	/// </summary>
	public enum PenDashStyleRepresentation
	{
		/// <summary>
		/// ユーザーの指定した値で表現されます。
		/// </summary>
		Solid,

		/// <summary>
		/// 図形の編集の際の値で表現されます。
		/// </summary>
		Edit,

		/// <summary>
		/// 未設計の図形で表現されます。
		/// </summary>
		Rough,

		/// <summary>
		/// 印刷の際の値で表現されます。
		/// </summary>
		Print,
	}
}
