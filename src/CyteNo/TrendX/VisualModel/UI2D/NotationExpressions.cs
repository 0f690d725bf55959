namespace CyteNo.TrendX.VisualModel.UI2D
{
	/// <summary>
	/// 2 次元のリボンバーとコンボボックスの文字列、画像の名前の拡張子、結び付ける値の名前です。
	/// </summary>
	internal static class NotationExpressions
	{
		/// <summary>レイヤと図形のリボンバーの見出しとメニューです。</summary>
		internal static class Layer2DRibbonBarExpressions
		{
			public const string PropName00 = "レイヤと図形";
			public const string PropName01 = ".png";
			public const string PropName03 = "レイヤの設定";
			public const string PropName04 = "図形の設定";
		}

		/// <summary>入力する図形のコンボボックスのツールチップです。</summary>
		internal static class InputFigureComboBoxExpressions
		{
			public const string PropName01 = "図形";
			public const string PropName02 = "入力する要素を置く図形を選びます。";
			public const string PropName07 = "図形に入れずに独立した要素として入力します。";
			public const string PropName08 = "要素を選んでその図形にします。";
		}

		/// <summary>図形の挿入の設定（<see cref="Base2D.Insert2DCommandParameter"/>）の値の名前です。</summary>
		internal static class Command2DExpressions
		{
			public const string PropName04 = "FigureIndependent";
			public const string PropName06 = "FigureKey";
		}
	}
}
