namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// トラッカーを表示するビューの種類を表します。
	/// </summary>
	[Flags]
	public enum TrackerViewType
	{
		/// <summary>表示しません。</summary>
		None = 0,
		/// <summary>二次元のビューに表示します。</summary>
		Graph2D = 0x1,
		/// <summary>三次元のビューに表示します。</summary>
		Stereo3D = 0x2,
		/// <summary>すべてのビューに表示します。</summary>
		All = Graph2D | Stereo3D,
	}
}
