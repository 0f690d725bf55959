using System;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 相対位置の修正で入力できる値を示します。
	/// </summary>
	[Flags]
	public enum CorrectionRelativeStyle
	{
		/// <summary>入力できる値はありません。</summary>
		None = 0,

		/// <summary>X 方向の距離。</summary>
		X = 1,

		/// <summary>Y 方向の距離。</summary>
		Y = 2,

		/// <summary>角度。</summary>
		Angle = 4,

		/// <summary>長さ。</summary>
		Length = 8,

		/// <summary>すべての値。</summary>
		All = X | Y | Angle | Length,
	}
}
