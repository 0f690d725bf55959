namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// マテリアルの原点や大きさを測る単位を表します。
	/// </summary>
	public enum MaterialUnits
	{
		/// <summary>実寸 (図面の長さ。テクスチャの大きさではピクセル) で測ります。</summary>
		World,

		/// <summary>要素の範囲の大きさに対する比率で測ります。原点は範囲の中心からの比率です。</summary>
		Relative,
	}
}
