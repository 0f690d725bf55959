namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// <see cref="GetBoundsElementOperation"/> が集める外接矩形の種類を表します。
	/// </summary>
	[Flags]
	public enum ElementBoundsType
	{
		/// <summary>要素の標準の外接矩形です。</summary>
		Default = 0,
		/// <summary>要素の形状の外接矩形です。</summary>
		Element = 0x1,
		/// <summary>描画に必要な範囲の外接矩形です。</summary>
		DrawBounds = 0x2,
		/// <summary>描画の設定を含めた外接矩形です。</summary>
		RenderOption = 0x4,
		/// <summary>透明な部分や選択の矩形を含めた外接矩形です。</summary>
		TransparentOrSelectRect = 0x10,
	}
}
