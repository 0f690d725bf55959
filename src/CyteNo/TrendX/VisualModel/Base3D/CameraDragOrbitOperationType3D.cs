namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// マウスのドラッグでカメラを回転させるときの回転の中心を表します。
	/// </summary>
	public enum CameraDragOrbitOperationType3D
	{
		/// <summary>カメラの基準点（ホーム領域やズームで決まる点）を中心に回転します。</summary>
		ReferencePoint,
		/// <summary>ドラッグを始めた位置にある要素の点を中心に回転します。</summary>
		CentersDragStartPoint,
	}
}
