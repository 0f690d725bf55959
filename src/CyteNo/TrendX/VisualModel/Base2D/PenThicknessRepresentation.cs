namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// ペンの太さの表現を示します。
	/// </summary>
	public enum PenThicknessRepresentation
	{
		/// <summary>
		/// ユーザーの指定した値で表現されます。
		/// </summary>
		Uniform,

		/// <summary>
		/// 図形の編集の際の値で表現されます。
		/// </summary>
		Edit,

		/// <summary>
		/// 印刷の際の値で表現されます。
		/// </summary>
		Print,
	}
}
