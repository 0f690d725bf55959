using System;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 文字列を描画するフォントの形式を示します。
	/// </summary>
	[Flags]
	public enum FontStyle : byte
	{
		/// <summary>
		/// フォントの形式を指定しません。
		/// </summary>
		None = 0x00,

		/// <summary>
		/// 太字のフォントを示します。
		/// </summary>
		Bold = 0x01,

		/// <summary>
		/// 斜字のフォントを示します。
		/// </summary>
		Italic = 0x02,

		/// <summary>
		/// 下線のフォントを示します。
		/// </summary>
		Underline = 0x04,

		/// <summary>
		/// 取り消し線のフォントを示します。
		/// </summary>
		Strikethrough = 0x08,

		/// <summary>
		/// フォントを縦書きにすることを示します。横書きにする場合は 
		/// このビットを指定しません。
		/// </summary>
		Vertical = 0x10,

		/// <summary>
		/// フォントの描画方向がべき等のフォントを描画することを示します。
		/// このビットを指定しない場合は、描画方向が立体全体にまたがって変形
		/// して描画します。
		/// </summary>
		Orientative = 0x20,

		/// <summary>
		/// 文字列の描画に、全角のフォントを指定することを示します。半角の
		/// フォントを指定する場合は、このビットを指定しません。
		/// </summary>
		Zenkaku = 0x40,

		/// <summary>
		/// 文字列の描画と共に、背景の描画を行うことを示します。背景の描画を
		/// 行わない場合は、このビットを指定しません。
		/// </summary>
		Background = 0x80,

		/// <summary>
		/// 論理和でのマスク値を示します。
		/// </summary>
		All = Bold | Italic | Underline | Strikethrough
			| Vertical | Orientative | Zenkaku
	}
}
