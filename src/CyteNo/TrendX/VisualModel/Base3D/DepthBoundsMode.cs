namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// 3D ビューの奥行きの範囲を何から求めるかを表します。
	/// </summary>
	public enum DepthBoundsMode
	{
		/// <summary>モデルの有効領域から求めます。</summary>
		Model,
		/// <summary>ホーム領域から求めます。</summary>
		Home,
		/// <summary>表示している断面の要素の範囲から求めます。</summary>
		Section,
	}
}
