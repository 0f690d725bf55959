namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 入力の際にレイヤーを選ぶ目的を表します。
	/// </summary>
	public enum LayerPurpose
	{
		/// <summary>新しい要素を置くレイヤーを選びます。</summary>
		Input,
		/// <summary>選択した要素のレイヤーを変えます。</summary>
		Edit,
	}
}
