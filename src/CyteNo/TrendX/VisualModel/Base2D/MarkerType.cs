namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// マーカの形を示します。
	/// </summary>
	public enum MarkerType : byte
	{
		/// <summary>
		/// 点を示します。
		/// </summary>
		Dot,

		/// <summary>
		/// サイズを持つ十字のプラスを示します。
		/// </summary>
		Plus,

		/// <summary>
		/// サイズを持つ斜め十字のクロスを示します。
		/// </summary>
		Cross,

		/// <summary>
		/// 通し線を伴った十字の米字を示します。
		/// </summary>
		Asterisk,

		/// <summary>
		/// 円を示します。
		/// </summary>
		Circle,

		/// <summary>
		/// 逆三角形を示します。
		/// </summary>
		Triangle,

		/// <summary>
		/// 四角形を示します。
		/// </summary>
		Box,
	}
}
