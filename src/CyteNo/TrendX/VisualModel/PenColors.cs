namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 標準のペンの色（番号 0 から <see cref="Count"/> - 1 まで、あらかじめ決まっている色）を表します。
	/// </summary>
	public static class PenColors
	{
		/// <summary>黒 (ARGB)。</summary>
		public const uint Black = 0xff000000;

		static readonly uint[] values =
		{
			Black, 0xffff0000, 0xff008000, 0xff0000ff, 0xffffa500, 0xffff00ff, 0xff00a0a0, 0xff808080,
		};

		/// <summary>標準の色の数を取得します。</summary>
		public static uint Count
		{
			get { return (uint)values.Length; }
		}

		/// <summary>番号の標準の色 (ARGB) を取得します。</summary>
		/// <param name="key">0 から <see cref="Count"/> - 1 までの番号。</param>
		public static uint GetValue(uint key)
		{
			return values[key];
		}
	}
}
