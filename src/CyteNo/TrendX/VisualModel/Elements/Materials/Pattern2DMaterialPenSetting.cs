namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	/// <summary>
	/// 模様の種類が一つのペンのどの設定 (太さ、線種、色) を使うかを表します。
	/// </summary>
	public sealed class Pattern2DMaterialPenSetting
	{
		/// <summary>太さ、線種、色のどれを使うかを指定して初期化します。</summary>
		public Pattern2DMaterialPenSetting(bool thicknessIsEnabled, bool dashStyleIsEnabled, bool colorIsEnabled)
		{
			this.ThicknessIsEnabled = thicknessIsEnabled;
			this.DashStyleIsEnabled = dashStyleIsEnabled;
			this.ColorIsEnabled = colorIsEnabled;
		}

		/// <summary>ペンの太さを使うかどうかを取得します。</summary>
		public bool ThicknessIsEnabled { get; private set; }

		/// <summary>ペンの線種を使うかどうかを取得します。</summary>
		public bool DashStyleIsEnabled { get; private set; }

		/// <summary>ペンの色を使うかどうかを取得します。</summary>
		public bool ColorIsEnabled { get; private set; }
	}
}
