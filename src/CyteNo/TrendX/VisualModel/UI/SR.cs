namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// レイヤーセットの設定のダイアログの文字列です。
	/// </summary>
	internal static class SR
	{
		/// <summary>指定した文字列を取得します。</summary>
		public static string Get(SRID id)
		{
			switch (id) {
				case SRID.LayerSetSettingEdit:
					return "レイヤーセットの設定";
				case SRID.LayerSetNameFormat:
					return "レイヤーセット{0}";
			}
			return string.Empty;
		}
	}
}
