namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 円弧要素のトラッカー、寸法、情報の名前です。
	/// </summary>
	internal static class Loc
	{
		/// <summary>端点のトラッカーの延長線の名前。</summary>
		public const string Arc2D_EndTrackerExtensionLabel = "半径";

		/// <summary>開始角の寸法の名前。</summary>
		public const string ArcElementStartDimensionLabel = "開始角";

		/// <summary>中心角の寸法の名前。</summary>
		public const string ArcElementArcDimensionLabel = "中心角";

		/// <summary>要素の名前。</summary>
		public const string Arc2DElementName = "円弧";

		/// <summary>中心の項目名。</summary>
		public const string Arc2DPropertyNameCenter = "中心";

		/// <summary>半径の項目名。</summary>
		public const string Arc2DPropertyNameRadius = "半径";

		/// <summary>開始角の項目名。</summary>
		public const string Arc2DPropertyNameStartAngle = "開始角";

		/// <summary>中心角の項目名。</summary>
		public const string Arc2DPropertyNameSizeAngle = "中心角";
	}
}
