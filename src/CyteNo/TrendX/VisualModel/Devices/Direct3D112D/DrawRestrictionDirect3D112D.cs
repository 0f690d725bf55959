using System;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// Direct3D 11 で図形を描くときの制限を表します。組み合わせることができます。
	/// </summary>
	[Flags]
	public enum DrawRestrictionDirect3D112D
	{
		/// <summary>制限はありません。</summary>
		None = 0,
		/// <summary>デバイスの座標で扱えないほど大きく、描画しません。</summary>
		Invisible = 1,
		/// <summary>デバイスの 1 ピクセルより小さく、細部（文字や点線の模様）を描けません。</summary>
		TooSmall = 2,
	}
}
