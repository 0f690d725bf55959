namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 026 のデバッグ用の文書に書く見出しです。
	/// </summary>
	internal static class Strings
	{
		internal const string Symbol2DCommandParameter_NameIs = " (名前: {0})";
		internal const string Symbol2DCommandParameter_Symbol = "記号";
		internal const string Symbol2DCommandParameter_PenColorIsEnabled = "ペンの色を使う";
		internal const string Symbol2DCommandParameter_ScaleAndAngle = "倍率、角度";
	}
}
