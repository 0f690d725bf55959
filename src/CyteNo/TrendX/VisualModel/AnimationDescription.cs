namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// アニメーションの説明（識別子、長さ、最初の時刻）を表します。
	/// </summary>
	public class AnimationDescription
	{
		/// <summary>アニメーションの識別子を取得または設定します。</summary>
		public string Id { get; set; }

		/// <summary>アニメーションの長さ（秒）を取得または設定します。</summary>
		public double Duration { get; set; }

		/// <summary>アニメーションの最初の時刻（秒）を取得または設定します。</summary>
		public double InitialTime { get; set; }
	}
}
