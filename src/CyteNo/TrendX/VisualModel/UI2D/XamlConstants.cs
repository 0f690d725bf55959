namespace CyteNo.TrendX.VisualModel.UI2D
{
	using System.Globalization;

	/// <summary>
	/// 2D のマテリアルのページが示す文字列です。
	/// </summary>
	internal static class XamlConstants
	{
		/// <summary>線をこれ以上加えられないときの文字列 ({0} は線の最大の数)。</summary>
		public static readonly FormatText LineLimitExceeded = new FormatText("線は {0} 本まで加えられます。");

		/// <summary>値を埋めて示す文字列です。</summary>
		internal sealed class FormatText
		{
			private readonly string format;

			public FormatText(string format)
			{
				this.format = format;
			}

			/// <summary>書式の {0}, {1}, ... を値で埋めた文字列を返します。</summary>
			public string Resolve(params object[] args)
			{
				return string.Format(CultureInfo.CurrentCulture, this.format, args);
			}
		}
	}
}
