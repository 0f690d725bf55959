namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// アニメーションが始まる契機を表します。
	/// </summary>
	public enum AnimationTrigger3D
	{
		/// <summary>指示されたときに再生します。</summary>
		None = 0,
		/// <summary>常に再生します。</summary>
		Always = 1,
	}
}
