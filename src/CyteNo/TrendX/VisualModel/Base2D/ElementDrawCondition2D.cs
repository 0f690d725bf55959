using System;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 要素を描画するための条件を表現します。
	/// </summary>
	[Flags]
	public enum ElementDrawCondition2D
	{
		/// <summary>
		/// 条件は指定されておらず、何も描画しない要素を表現します。
		/// </summary>
		None,

		/// <summary>
		/// 図面や印刷の描画のための条件です。
		/// </summary>
		Normal,

		/// <summary>
		/// 相互対話操作の描画のための条件です。
		/// </summary>
		High
	}
}
