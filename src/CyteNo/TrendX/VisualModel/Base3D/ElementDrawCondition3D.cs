using System;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// 3D 要素を描画する条件を表します。
	/// </summary>
	[Flags]
	public enum ElementDrawCondition3D
	{
		/// <summary>条件なし。</summary>
		None = 0,
		/// <summary>不透明な部分を描画します。</summary>
		Opacity = 0x1,
		/// <summary>透明な部分を描画します。</summary>
		Transparency = 0x2,
		/// <summary>軽量に描画します。</summary>
		Lightweight = 0x4,
	}
}
