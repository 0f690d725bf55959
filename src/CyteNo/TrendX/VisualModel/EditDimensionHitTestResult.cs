namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 編集できる寸法の表示のどの部分が指されたかを表します。寸法を編集する操作
	/// (<see cref="EditDimensionElementOperation"/>) は、値を指された部分の側で変えるために要素に渡します。
	/// </summary>
	public enum EditDimensionHitTestResult
	{
		/// <summary>どこも指されていません。</summary>
		None,
		/// <summary>寸法の値 (文字列)。</summary>
		Value,
		/// <summary>寸法の文字列。</summary>
		Text,
		/// <summary>寸法の文字列の配置。</summary>
		TextAlignment,
		/// <summary>寸法線。</summary>
		Dimension,
		/// <summary>強調された部分。</summary>
		Highlighted,
		/// <summary>矢印。</summary>
		Arrow,
		/// <summary>始点の側の矢印。</summary>
		ArrowStart,
		/// <summary>終点の側の矢印。</summary>
		ArrowEnd,
		/// <summary>始点の側の矢印。</summary>
		StartArrow,
		/// <summary>終点の側の矢印。</summary>
		EndArrow,
		/// <summary>始点。</summary>
		Start,
		/// <summary>終点。</summary>
		End,
		/// <summary>始点の位置。</summary>
		StartPoint,
		/// <summary>終点の位置。</summary>
		EndPoint,
		/// <summary>中点。</summary>
		Middle,
		/// <summary>中心。</summary>
		Center,
		/// <summary>先端。</summary>
		Head,
		/// <summary>先端の位置。</summary>
		HeadPoint,
		/// <summary>後端。</summary>
		Tail,
		/// <summary>後端の位置。</summary>
		TailPoint,
		/// <summary>正の側の縁。</summary>
		PositiveEdge,
		/// <summary>負の側の縁。</summary>
		NegativeEdge,
		/// <summary>固定する側。</summary>
		Fix,
		/// <summary>反対の側。</summary>
		Opposite,
		/// <summary>逆の向き。</summary>
		Inverse,
	}
}
