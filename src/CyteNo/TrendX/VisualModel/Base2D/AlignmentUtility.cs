namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 配置 (<see cref="Alignment"/>) を裏返し、名前にします。
	/// </summary>
	public static class AlignmentUtility
	{
		/// <summary>左右を入れ替えた配置を返します (左と右が入れ替わり、中央はそのまま)。</summary>
		public static Alignment FlipHorizontal(Alignment alignment)
		{
			switch (alignment & Alignment.HorizontalMask) {
				case Alignment.Left:
					return (alignment & ~Alignment.HorizontalMask) | Alignment.Right;
				case Alignment.Right:
					return (alignment & ~Alignment.HorizontalMask) | Alignment.Left;
				default:
					return alignment;
			}
		}

		/// <summary>上下を入れ替えた配置を返します (上と下が入れ替わり、中央はそのまま)。</summary>
		public static Alignment FlipVertical(Alignment alignment)
		{
			switch (alignment & Alignment.VerticalMask) {
				case Alignment.Bottom:
					return (alignment & ~Alignment.VerticalMask) | Alignment.Top;
				case Alignment.Top:
					return (alignment & ~Alignment.VerticalMask) | Alignment.Bottom;
				default:
					return alignment;
			}
		}

		/// <summary>配置の名前 (左下、中央、右上など) を返します。</summary>
		public static string GetLabel(Alignment alignment)
		{
			return TextAlignmentUtility.GetLabel((TextAlignment)alignment);
		}
	}
}
