using System;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 線分の端部の形状を示します。
	/// </summary>
	public enum TerminalType : byte
	{
		/// <summary>
		/// 何もないことを示します。
		/// </summary>
		None,

		/// <summary>
		/// [<see cref="OpenLeftArrow"/>] を参照してください。
		/// </summary>
		[Obsolete("OpenLeftArrow")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		LeftOpenArrow = OpenLeftArrow,

		/// <summary>
		/// [<see cref="OpenRightArrow"/>] を参照してください。
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete("OpenRightArrow")]
		RightOpenArrow = OpenRightArrow,

		/// <summary>
		/// 開いた形状の左矢を示します。
		/// </summary>
		OpenLeftArrow = 1,

		/// <summary>
		/// 開いた形状の右矢を示します。
		/// </summary>
		OpenRightArrow,

		/// <summary>
		/// 開いた形体の両矢を示します。
		/// </summary>
		OpenArrow,

		/// <summary>
		/// [<see cref="FrameLeftArrow"/>] を参照してください。
		/// </summary>
		[Obsolete("FrameLeftArrow")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		LeftFrameArrow = FrameLeftArrow,

		/// <summary>
		/// [<see cref="FrameRightArrow"/>] を参照してください。
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete("FrameRightArrow")]
		RightFrameArrow = FrameRightArrow,

		/// <summary>
		/// フレーム形体の左矢を示します。
		/// </summary>
		FrameLeftArrow = 4,

		/// <summary>
		/// フレーム形体の右矢を示します。
		/// </summary>
		FrameRightArrow,

		/// <summary>
		/// フレーム形体の両矢を示します。
		/// </summary>
		FrameArrow,

		/// <summary>
		/// フレーム形体の丸を示します。
		/// </summary>
		FrameCircle,

		/// <summary>
		/// フレーム形体の四角を示します。
		/// </summary>
		FrameBox,


		/// <summary>
		/// アウトライン塗り潰しの鏃を示します。
		/// </summary>
		OutlineArrow,

		/// <summary>
		/// アウトライン塗り潰しの丸を示します。
		/// </summary>
		OutlineCircle,

		/// <summary>
		/// アウトライン塗り潰しの四角を示します。
		/// </summary>
		OutlineBox,



		/// <summary>
		/// 塗り潰しの左矢を示します。
		/// </summary>
		FilledLeftArrow,

		/// <summary>
		/// 塗り潰しの右矢を示します。
		/// </summary>
		FilledRightArrow,

		/// <summary>
		/// 塗り潰しの両矢を示します。
		/// </summary>
		FilledArrow,

		/// <summary>
		/// 塗り潰しの丸を示します。
		/// </summary>
		FilledCircle,

		/// <summary>
		/// 塗り潰しの四角を示します。
		/// </summary>
		FilledBox,


		/// <summary>
		/// 左から平行処理を示します。
		/// </summary>
		LeftParallel,

		/// <summary>
		/// 右から平行処理を示します。
		/// </summary>
		RightParallel,

		/// <summary>
		/// 斜線の関係処理を示します。
		/// </summary>
		Slash,

		/// <summary>
		/// 積分過程を示します。
		/// </summary>
		Integral,
	}
}
