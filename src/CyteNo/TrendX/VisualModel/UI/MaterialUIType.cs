namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// マテリアルの設定 UI が、2 次元の要素（枠の表示を設定します）と 3 次元の要素（質感を設定します）のどちらのためのものかを示します。
	/// </summary>
	/// <remarks>ダイアログやページによって別の名前で呼ばれるため、同じ値に複数の名前があります。</remarks>
	public enum MaterialUIType
	{
		/// <summary>2 次元の要素のマテリアル。</summary>
		Material2D,

		/// <summary>3 次元の要素のマテリアル。</summary>
		Material3D,

		/// <summary>2 次元の要素（のまとまり）のマテリアル。<see cref="Material2D"/> と同じです。</summary>
		Group2D = Material2D,

		/// <summary><see cref="Material2D"/> と同じです（2 次元のマテリアル コレクション）。</summary>
		Elevation = Material2D,

		/// <summary><see cref="Material2D"/> と同じです（枠を表示する設定のページ）。</summary>
		Detailed = Material2D,

		/// <summary><see cref="Material2D"/> と同じです。</summary>
		Standard = Material2D,

		/// <summary><see cref="Material2D"/> と同じです。</summary>
		Light = Material2D,

		/// <summary><see cref="Material2D"/> と同じです。</summary>
		World = Material2D,

		/// <summary><see cref="Material2D"/> と同じです。</summary>
		Model = Material2D,

		/// <summary>3 次元のマテリアル コレクション。<see cref="Material3D"/> と同じです。</summary>
		ThreeDimension = Material3D,

		/// <summary><see cref="Material3D"/> と同じです。</summary>
		IsoLineOfLevel = Material3D,

		/// <summary><see cref="Material3D"/> と同じです（質感を設定するページ）。</summary>
		Simple = Material3D,

		/// <summary><see cref="Material3D"/> と同じです。</summary>
		Feel = Material3D,

		/// <summary><see cref="Material3D"/> と同じです。</summary>
		Computer = Material3D,

		/// <summary><see cref="Material3D"/> と同じです。</summary>
		Sheet = Material3D,

		/// <summary><see cref="Material3D"/> と同じです。</summary>
		Shape = Material3D,
	}
}
