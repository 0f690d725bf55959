namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// コマンドの入力位置を指定する方法の UI を表します。<see cref="PositionUISelectComboBox"/> が名前で並べます。
	/// </summary>
	public class CommandPositionUI
	{
		/// <summary>方法の名前を取得または設定します。</summary>
		public string Name { get; set; }
	}
}
