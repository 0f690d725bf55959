namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドが入力位置を求める対象を表します。
	/// </summary>
	public enum InputTarget
	{
		/// <summary>モデル（断面）の座標。</summary>
		Model,
		/// <summary>シートの座標。</summary>
		Sheet,
		/// <summary>スクリーンの座標。</summary>
		Screen,
		/// <summary>スクリーンに平行な平面上の座標。</summary>
		ScreenPlane,
		/// <summary>角度を制限した座標。</summary>
		RestrictAngle,
		/// <summary>方位（コンパス）。</summary>
		Compass,
	}
}
