using System;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 整列の種類を表現する右詰め、左詰めなどを示します。
	/// </summary>
	[Flags]
	public enum Alignment : byte
	{
		#region 種類

		/// <summary>
		/// 横方向が左整列を示します。
		/// </summary>
		Left = 0x00,

		/// <summary>
		/// 横方向が中央整列を示します。
		/// </summary>
		HorizontalCenter = 0x01,

		/// <summary>
		/// 横方向が右整列を示します。
		/// </summary>
		Right = 0x02,

		/// <summary>
		/// 横方向のビットマスクです。
		/// </summary>
		HorizontalMask = HorizontalCenter | Right,


		/// <summary>
		/// 縦方向が下整列を示します。
		/// </summary>
		Bottom = 0x00,

		/// <summary>
		/// 縦方向が中央整列を示します。
		/// </summary>
		VerticalCenter = 0x04,

		/// <summary>
		/// 縦方向が上整列を示します。
		/// </summary>
		Top = 0x08,

		/// <summary>
		/// 縦方向のビットマスクです。
		/// </summary>
		VerticalMask = VerticalCenter | Top,

		#endregion


		#region 組み合わせ

		/// <summary>
		/// 横が左整列、縦が下整列を示します。
		/// </summary>
		BottomLeft = Left | Bottom,

		/// <summary>
		/// 横が中央整列、縦が下整列を示します。
		/// </summary>
		BottomCenter = HorizontalCenter | Bottom,

		/// <summary>
		/// 横が右整列、縦が下整列を示します。
		/// </summary>
		BottomRight = Right | Bottom,

		/// <summary>
		/// 横が左整列、縦が中央整列を示します。
		/// </summary>
		CenterLeft = Left | VerticalCenter,

		/// <summary>
		/// 横中央整列、縦中央整列を示します。
		/// </summary>
		Center = HorizontalCenter | VerticalCenter,

		/// <summary>
		/// 横が右整列、縦が中央整列を示します。
		/// </summary>
		CenterRight = Right | VerticalCenter,

		/// <summary>
		/// 横が左整列、縦が上整列を示します。
		/// </summary>
		TopLeft = Left | Top,

		/// <summary>
		/// 横が中央整列、縦が上整列を示します。
		/// </summary>
		TopCenter = HorizontalCenter | Top,

		/// <summary>
		/// 横が右整列、縦が上整列を示します。
		/// </summary>
		TopRight = Right | Top,

		#endregion
	}
}
