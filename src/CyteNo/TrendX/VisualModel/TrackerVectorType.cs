namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// トラッカーの向き (<see cref="Tracker.Vector"/>) の表し方です。
	/// </summary>
	public enum TrackerVectorType
	{
		/// <summary>要素の座標の向きで、要素とともに変換されます。</summary>
		Point,
		/// <summary>ワールドで決まった向きで、要素の行列では変換されません。</summary>
		Fix,
		/// <summary>要素の X 軸の向きです。</summary>
		X,
		/// <summary>要素の Y 軸の向きです。</summary>
		Y,
		/// <summary>要素の Z 軸の向きです。</summary>
		Z,
	}
}
