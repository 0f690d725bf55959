namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 標準のペンの線種（番号 0 から <see cref="Count"/> - 1 まで、あらかじめ決まっている線と間の長さ（ミリメートル）の並び）を表します。
	/// </summary>
	public static class PenDashStyles
	{
		static readonly double[][] values =
		{
			null,
			new[] { 3.0, 1.0 },
			new[] { 0.5, 0.5 },
			new[] { 3.0, 1.0, 0.5, 1.0 },
			new[] { 3.0, 1.0, 0.5, 1.0, 0.5, 1.0 },
		};

		/// <summary>実線（線と間の並びを持ちません）を取得します。</summary>
		public static double[] Solid
		{
			get { return null; }
		}

		/// <summary>標準の線種の数を取得します。</summary>
		public static uint Count
		{
			get { return (uint)values.Length; }
		}

		/// <summary>番号の標準の線種を、新しい配列で取得します。実線は <see langword="null"/>。</summary>
		/// <param name="key">0 から <see cref="Count"/> - 1 までの番号。</param>
		public static double[] GetValue(uint key)
		{
			double[] value = values[key];
			return value != null ? (double[])value.Clone() : null;
		}
	}
}
