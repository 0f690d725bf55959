namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// <see cref="SR"/> が返すレイヤーセットの設定の文字列を示します。
	/// </summary>
	internal enum SRID
	{
		/// <summary>レイヤーセットの設定の編集の名前。</summary>
		LayerSetSettingEdit,

		/// <summary>新しいレイヤーセットの名前の書式（{0} は番号）。</summary>
		LayerSetNameFormat,
	}
}
