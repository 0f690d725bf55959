namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 方位の変換方式を示します。
	/// </summary>
	public enum DirectionTransformMethod
	{
		/// <summary>
		/// 方位変換を行いません。
		/// </summary>
		Normal,

		/// <summary>
		/// 拡大方位変換を行います。
		/// </summary>
		Adjust,

		/// <summary>
		/// 拡大率に依らない方位変換を行います。
		/// </summary>
		Fix,
	}
}
