namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 標準のペンの太さ（番号 0 から <see cref="Count"/> - 1 まで、製図の線の太さの系列 (ミリメートル)）を表します。
	/// </summary>
	public static class PenThicknesses
	{
		/// <summary>0.13 ミリメートル。</summary>
		public const double Thickness013 = 0.13;

		static readonly double[] values = { Thickness013, 0.18, 0.25, 0.35, 0.5, 0.7, 1.0, 1.4, 2.0 };

		/// <summary>標準の太さの数を取得します。</summary>
		public static uint Count
		{
			get { return (uint)values.Length; }
		}

		/// <summary>番号の標準の太さ (ミリメートル) を取得します。</summary>
		/// <param name="key">0 から <see cref="Count"/> - 1 までの番号。</param>
		public static double GetValue(uint key)
		{
			return values[key];
		}
	}
}
