namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// トラッカーと参照の位置との関係を表します。関係は参照の線などとして表示されます。
	/// </summary>
	public enum TrackerReferenceType
	{
		/// <summary>参照はありません。</summary>
		None,
		/// <summary>参照の点を示します。</summary>
		Point,
		/// <summary>参照の点との間に線を引きます。</summary>
		Line,
		/// <summary>参照の点からトラッカーへの半直線を引きます。</summary>
		RayPoint,
		/// <summary>参照の点からのベクトルを示します。</summary>
		Vector,
		/// <summary>基準の点を示します。</summary>
		Base,
		/// <summary>配置の枠を示します。</summary>
		Layout,
	}
}
