namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 日本産業規格の用紙の大きさを表します。Free は用紙の大きさを数値で決めます。
	/// </summary>
	public enum StandardSheetSize
	{
		/// <summary>大きさを数値 (<see cref="Sheet.FreeSize"/>) で決めます。</summary>
		Free = 0,
		/// <summary>A0 (841 × 1189 mm)。</summary>
		A0 = 100,
		/// <summary>A1 (594 × 841 mm)。</summary>
		A1 = 101,
		/// <summary>A2 (420 × 594 mm)。</summary>
		A2 = 102,
		/// <summary>A3 (297 × 420 mm)。</summary>
		A3 = 103,
		/// <summary>A4 (210 × 297 mm)。</summary>
		A4 = 104,
		/// <summary>A5 (148 × 210 mm)。</summary>
		A5 = 105,
		/// <summary>B0 (1030 × 1456 mm)。</summary>
		B0 = 200,
		/// <summary>B1 (728 × 1030 mm)。</summary>
		B1 = 201,
		/// <summary>B2 (515 × 728 mm)。</summary>
		B2 = 202,
		/// <summary>B3 (364 × 515 mm)。</summary>
		B3 = 203,
		/// <summary>B4 (257 × 364 mm)。</summary>
		B4 = 204,
		/// <summary>B5 (182 × 257 mm)。</summary>
		B5 = 205,
	}
}
