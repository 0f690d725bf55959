namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 図形の座標系の数値をどの座標で表すかを表します。
	/// </summary>
	public enum FigureCoordinateSystemType
	{
		/// <summary>セクションの座標で表します。</summary>
		Absolute,
		/// <summary>根の図形の座標 (セクションの座標を根の縮尺で割ったもの) で表します。</summary>
		Relative,
	}
}
