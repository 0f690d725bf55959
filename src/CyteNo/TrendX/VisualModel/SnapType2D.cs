namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 二次元のビューに固有のスナップの種類を表します。
	/// </summary>
	[Flags]
	public enum SnapType2D
	{
		/// <summary>二次元に固有のスナップをしません。</summary>
		None = 0,
		/// <summary>入力する点のあるグリッドの範囲 (<see cref="GridArea"/>) のグリッドにスナップします。</summary>
		GridArea = 0x1,
	}
}
