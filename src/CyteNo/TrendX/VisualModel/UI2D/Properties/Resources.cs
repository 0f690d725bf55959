namespace CyteNo.TrendX.VisualModel.UI2D.Properties
{
	/// <summary>
	/// 043 の UI の文字列です。
	/// </summary>
	internal static class Resources
	{
		public const string EditingFigure = "図形の変更";
		public const string EmptyTextElementName = "文字列の変更";
	}
}
