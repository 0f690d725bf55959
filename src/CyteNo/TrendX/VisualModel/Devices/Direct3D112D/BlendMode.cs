namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// Direct3D 11 で描画するときの色の合成方法を表します。
	/// </summary>
	public enum BlendMode
	{
		/// <summary>合成の状態を設定していません。次に指定された方法を必ず設定し直します。</summary>
		None,
		/// <summary>合成せず、描画する色で置き換えます。</summary>
		Disabled,
		/// <summary>乗算済みでないアルファで合成します。</summary>
		StraightAlpha,
		/// <summary>乗算済みのアルファで合成します。</summary>
		PremultipliedAlpha,
		/// <summary>アルファで合成します（<see cref="StraightAlpha"/> と同じです）。</summary>
		Blend = StraightAlpha,
	}
}
