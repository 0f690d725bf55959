namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ホイールによるズームの中心を表します。2D と 3D のカメラで同じ動きの名前は同じ値を持ちます。
	/// </summary>
	public enum CameraWheelOperationType
	{
		/// <summary>画面の中心でズームします。</summary>
		None = 0,
		/// <summary>画面の中心でズームします。</summary>
		Center = None,
		/// <summary>画面の中心でズームします。</summary>
		Normal = None,
		/// <summary>カーソル位置を固定してズームします。</summary>
		CurrentPosition = 1,
		/// <summary>カーソル位置を固定してズームします。</summary>
		Cursor = CurrentPosition,
		/// <summary>カーソル位置へ中心を寄せながらズームします。</summary>
		CurrentOrigin = 2,
		/// <summary>カーソル位置へ中心を寄せながらズームします。</summary>
		Deviate = CurrentOrigin,
		/// <summary>カーソル位置へ中心を寄せながらズームします。</summary>
		Perspective = CurrentOrigin,
	}
}
