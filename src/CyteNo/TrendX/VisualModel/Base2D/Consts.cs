namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 026 の文書に書く名前 (XML の属性の名前) です。
	/// </summary>
	internal static class Consts
	{
		/// <summary><see cref="Base2D.Symbol2DCommandParameter"/> の属性の名前です。</summary>
		internal static class Symbol2DCommandParameter
		{
			internal const string symbolKey = "symbolKey";
			internal const string penColorIsEnabled = "penColorIsEnabled";
			internal const string scale = "scale";
			internal const string angle = "angle";
		}
	}
}
