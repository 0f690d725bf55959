namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 文字列の配置 (<see cref="TextAlignment"/>) を名前にします。
	/// </summary>
	public static class TextAlignmentUtility
	{
		/// <summary>配置の名前 (左下、中央、均等上など) を返します。横の位置、縦の位置の順です。</summary>
		public static string GetLabel(TextAlignment alignment)
		{
			if (alignment == TextAlignment.Center)
				return "中央";
			string horizontal;
			switch (alignment & TextAlignment.Justification) {
				case TextAlignment.Left:
					horizontal = "左";
					break;
				case TextAlignment.HorizontalCenter:
					horizontal = "中";
					break;
				case TextAlignment.Right:
					horizontal = "右";
					break;
				default:
					horizontal = "均等";
					break;
			}
			switch (alignment & TextAlignment.VerticalMask) {
				case TextAlignment.Bottom:
					return horizontal + "下";
				case TextAlignment.VerticalCenter:
					return horizontal + "中";
				default:
					return horizontal + "上";
			}
		}
	}
}
