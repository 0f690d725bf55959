namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 色の表現の種類を示します。
	/// </summary>
	public enum ColorRepresentationKey
	{
		/// <summary>
		/// 形、色、太さなどが一様に見えます。
		/// </summary>
		Uniform,

		/// <summary>
		/// 形、色、太さなどがロックされた状態に見えます。
		/// </summary>
		Locked,

		/// <summary>
		/// 形、色、太さなどが画層に依存して見えます。
		/// </summary>
		Layer,

		/// <summary>
		/// 形、色、太さなどがユーザー 0 に依存して見えます。
		/// </summary>
		UserLayer0,

		/// <summary>
		/// 形、色、太さなどがユーザー 1 に依存して見えます。
		/// </summary>
		UserLayer1,

		/// <summary>
		/// 線の太さだけがユーザー 0 に依存して見えます。
		/// </summary>
		PenThickness,

		/// <summary>
		/// 線のダッシュ型だけがユーザー 0 に依存して見えます。
		/// </summary>
		PenDashStyle,

		/// <summary>
		/// 色だけがユーザー 0 に依存して見えます。
		/// </summary>
		PenColor,
	}
}
