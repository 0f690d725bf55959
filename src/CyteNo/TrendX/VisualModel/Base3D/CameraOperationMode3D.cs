namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// 3D カメラをマウスとキーで操作するときの操作の方式を表します。
	/// </summary>
	public enum CameraOperationMode3D
	{
		/// <summary>対象のまわりを回って観察します（矢印キーとドラッグで回転、Shift キーで移動）。</summary>
		Observation,
		/// <summary>画面の上で移動と拡大縮小だけをします（平行投影のカメラ）。</summary>
		Screen,
		/// <summary>視点を歩かせます（矢印キーで前後左右、Shift キーで向きを変えます。透視投影のカメラ）。</summary>
		Walkthrough,
	}
}
