namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// カメラ情報で操作できる向きを表します。
	/// </summary>
	public enum CameraControlType
	{
		/// <summary>観察（向きを固定しません）。</summary>
		Observe,
		/// <summary>方位角だけを操作します。</summary>
		ControlAzimuthOnly,
		/// <summary>方位角と仰角を操作します。</summary>
		ControlAzimuthAndElevation,
	}
}
